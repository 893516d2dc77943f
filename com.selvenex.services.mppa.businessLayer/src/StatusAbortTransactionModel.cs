/*
 * Status and code pair. The attributes spell out their full namespace because no using directive
 * for DataAnnotations is present.
 */
namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class StatusAbortTransactionModel
    {
        [System.ComponentModel.DataAnnotations.RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Status { get; set; }
        [System.ComponentModel.DataAnnotations.RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Code { get; set; }
    }
}
