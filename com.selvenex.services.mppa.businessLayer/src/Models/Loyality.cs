/*
 * Holds a loyalty program and reference, which data-annotation validation rejects when null, empty
 * or whitespace-only.
 */
using System.ComponentModel.DataAnnotations;
namespace com.selvenex.services.mppa.businessLayer.Models.Models
{
    public class Loyality
    {
        [Required(ErrorMessage = "program is required")]
        public string program { get; set; }
        [Required(ErrorMessage = "reference is required")]
        public string reference { get; set; }
        /// <summary>
        /// Optional, since it has no attribute, so validation accepts null here.
        /// </summary>
        public string extendedReferenceDescription { get; set; }
    }
}
