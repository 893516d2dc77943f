/*
 * Carries one mobile application ID string, without validation attributes.
 */
namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class MobileApplicationModel
    {
        public string MobileApplicationId { get; set; }
    }
}
