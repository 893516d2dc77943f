/*
 * Carries a pump number and three station identifiers for a pump reservation; when data-annotation
 * validation runs, each string is capped at 40 characters and rejected if it holds a tag-like
 * substring between angle brackets.
 */
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models.Models
{
    //To model Reserve Pump
    public class ReservePumpModel
    {
        /// <summary>
        /// No range attribute, so zero and negative pump numbers pass validation; an unset value
        /// stays 0.
        /// </summary>
        int pumpNumber;
        /// <summary>
        /// Null strings pass both MaxLength and RegularExpression, since those attributes treat
        /// null as valid.
        /// </summary>
        string workstationID;
        string cardAcceptorID;
        string stationName;
        //Input pump number
        public int PumpNumber { get { return this.pumpNumber; } set { this.pumpNumber = value; } }

        /// <summary>
        /// Workstation ID of pump reservation
        /// </summary>
        [MaxLength(40, ErrorMessage = "Workstation ID is too long.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string WorkstationID { get { return this.workstationID; } set { this.workstationID = value; } }

        /// <summary>
        /// Card Acceptor ID of pump reservation
        /// </summary>
        [MaxLength(40, ErrorMessage = "Card Acceptor ID is too long.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string CardAcceptorID { get { return this.cardAcceptorID; } set { this.cardAcceptorID = value; } }

        /// <summary>
        /// Station Name
        /// </summary>
        [MaxLength(40, ErrorMessage = "Station Name is too long.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string StationName { get { return this.stationName; } set { this.stationName = value; } }
    }
}
