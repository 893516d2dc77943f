/*
 * Status result with a code and a transaction match code. Status and Code reject '<...>' text,
 * while TransactionMatchCode is unvalidated.
 */
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class StatusReserveIndoorModel
    {
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Status { get; set; }
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Code { get; set; }
        public string TransactionMatchCode { get; set; }

    }

  
}
