/*
 * Carries one mobile application id; validation rejects it when it is null or empty.
 */
namespace com.selvenex.services.mppa.businessLayer.Models.Models
{
    public class MobileApplicationIdModel
    {
        [System.ComponentModel.DataAnnotations.Required(ErrorMessage = "MobileApplicationId is required")]
        public string MobileApplicationId { get; set; }
    }
}
