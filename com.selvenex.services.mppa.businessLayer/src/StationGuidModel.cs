/*
 * Wraps a station GUID string, capped at 40 characters, and rejects angle-bracket pairs such as
 * "<x>".
 */
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class StationGuidModel 
    {
        [MaxLength(40, ErrorMessage = "Station Guid is too long.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string StationGuid { get; set; }

    }
}
