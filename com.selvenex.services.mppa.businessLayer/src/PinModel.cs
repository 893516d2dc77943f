/*
 * Carries a PIN with mileage and a product id. Only PIN is pattern-checked, and mileage is a plain
 * int.
 */
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class PinModel
    {
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string PIN { get; set; }
        public int Mileage { get; set; }
        public string ProductGuid { get; set; }
    }
}
