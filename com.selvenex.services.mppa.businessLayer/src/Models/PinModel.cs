/*
 * Carries a driver's PIN and a mileage reading; only the PIN has a validation attribute, which
 * rejects text holding an angle-bracketed tag.
 */
using System.Web;
using System.ComponentModel.DataAnnotations;
#pragma warning disable 1591
namespace com.selvenex.services.mppa.businessLayer.Models.Models
{
    // Model to change driver's pin
    public class PinModel
    {
        string pin;
        int mileage;
        //Pin Number
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string PIN { get { return this.pin; } set { this.pin = value; } }
        /// <summary>
        /// Mileage has no range check.
        /// </summary>
        public int Mileage { get { return this.mileage; } set { this.mileage = value; } }
    }
}
