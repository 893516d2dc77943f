/*
 * Payment details a third party passes: payment method id, token, timestamp, and a decimal maximum
 * amount.
 */
using System;

namespace com.selvenex.services.mppa.businessLayer.Models.Models
{
    public class PaymentModelForThirdParty
    {
        public string PaymentMethodID { get; set; }
        public string PaymentToken { get; set; }
        public DateTime PaymentTimeStamp { get; set; }
        public decimal MaxAmount { get; set; }
    }
}
