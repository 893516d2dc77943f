/*
 * Names a site and the calling mobile application; both are required, so a null, empty or
 * whitespace-only string fails validation.
 */
namespace com.selvenex.services.mppa.businessLayer.Models.Models
{
    public class SiteInformationModel
    {
        [System.ComponentModel.DataAnnotations.Required(ErrorMessage = "MobileApplicationId is required")]
        public string MobileApplicationId { get; set; }

        [System.ComponentModel.DataAnnotations.Required(ErrorMessage = "SiteId is required")]
        public string SiteId { get; set; }
    }
}
