/*
 * Describes a pump reservation: pump number, station identifiers and payment options. A reduced
 * TWINT variant holds only the pump and two identifiers. The workstation, card acceptor and
 * station name fields are capped at 40 characters and reject angle-bracket pairs.
 */
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class ReservePumpModel
    {
        public int PumpNumber { get; set; }

        [MaxLength(40, ErrorMessage = "Workstation ID is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string WorkstationID { get; set; }

        [MaxLength(40, ErrorMessage = "Card Acceptor ID is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string CardAcceptorID { get; set; }
        [MaxLength(40, ErrorMessage = "Station Name is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string StationName { get; set; }

        public bool isOnlinePayment { get; set; }

        /// <summary>
        /// Amount kept as text with no attributes, so its format is not checked here.
        /// </summary>
        public string PreAuthAmount { get; set; }

        /// <summary>
        /// These two identifiers, like PumpNumber and isOnlinePayment, carry no validation
        /// attributes.
        /// </summary>
        public string CeWpPOIID  { get; set; }
        public string CeWProviderId  { get; set; }
    }

    public class ReservePumpModelForTWINT
    {
        public int PumpNumber { get; set; }

        [MaxLength(40, ErrorMessage = "Workstation ID is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string WorkstationID { get; set; }

        [MaxLength(40, ErrorMessage = "Card Acceptor ID is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string CardAcceptorID { get; set; }
    }


}
