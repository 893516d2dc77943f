/*
 * Carries the input for aborting a transaction at a pump. Only WorkstationID and CardAcceptorID
 * are validated: each is capped at 40 characters and rejected when a '<' is followed later by '>'.
 */
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class AbortTransactionModel
    {
        public string UserName { get; set; }
        public int PumpNumber { get; set; }

        [MaxLength(40, ErrorMessage = "Workstation ID is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string WorkstationID { get; set; }

        [MaxLength(40, ErrorMessage = "Card Acceptor ID is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string CardAcceptorID { get; set; }
    }
}
