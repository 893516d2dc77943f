/*
 * Request to start an order at a pump: amount, card acceptor, pump number and workstation, each
 * marked Required.
 */
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace com.selvenex.services.mppa.businessLayer.Models.Models
{
    public class StartOrderModel
    {
        /// <summary>
        /// Required never fails on a decimal or an int, so 0 passes for Amount and PumpNo; only the
        /// two string fields can fail validation.
        /// </summary>
        [Required(ErrorMessage = "Amount is required")]
        public decimal Amount { get; set; }
        [Required(ErrorMessage = "CardAcceptorId is required")]
        public string CardAcceptorId { get; set; }
        [Required(ErrorMessage = "PumpNo is required")]
        public int PumpNo { get; set; }
        [Required(ErrorMessage = "WorkstationId is required")]
        public string WorkstationId { get; set; }
    }
}
