/*
 * Status and code for a charging details request, together with the matching receipts.
 */
using System;
using System.Linq;
using System.ServiceModel;

namespace com.selvenex.services.mppa.businessLayer.Models.Models
{
    public class StatusGetChargingDetails
    {
        [System.ComponentModel.DataAnnotations.RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public String Status { get; set; }

        [System.ComponentModel.DataAnnotations.RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public String Code { get; set; }

        /// <summary>
        /// Typed as IQueryable, so it holds a query that is evaluated when enumerated rather than a
        /// stored list.
        /// </summary>
        public IQueryable<businessLayer.Models.ReceiptModel> receipts { get; set; }
    }
}
