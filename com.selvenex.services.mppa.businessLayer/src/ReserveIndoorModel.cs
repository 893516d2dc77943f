/*
 * Station reference for an indoor reservation: a station key, a card acceptor ID and a name, all
 * strings. Only StationName is validated; it is capped at 40 characters and must be free of
 * '<...>' text.
 */
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class ReserveIndoorModel
    {
        public string StationGuid { get; set; }
        public string CardAcceptorID { get; set; }
        [MaxLength(40, ErrorMessage = "Card Acceptor ID is too long.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string StationName { get; set; }
    }
}
