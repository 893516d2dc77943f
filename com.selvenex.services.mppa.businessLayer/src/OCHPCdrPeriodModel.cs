/*
 * Holds one priced period keyed by Guid, with a CdrGuid link, its time span, billing item,
 * currency, unit price and cost.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class OCHPCdrPeriodModel
    {
        [Key]
        public Guid Guid { get; set; }
        public Guid CdrGuid { get; set; }
        public DateTime StartDateTime { get; set; }
        public DateTime EndDateTime { get; set; }
        public string BillingItem { get; set; }
        public double BillingValueField { get; set; }
        public string Currency { get; set; }
        public double ItemPrice { get; set; }
        public double PeriodCost { get; set; }
        /// <summary>
        /// PeriodCostSpecified is a separate bool kept beside PeriodCost.
        /// </summary>
        public bool PeriodCostSpecified { get; set; }
    }
}
