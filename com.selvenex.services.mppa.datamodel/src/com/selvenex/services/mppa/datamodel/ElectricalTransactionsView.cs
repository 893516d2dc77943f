/*
 * Reads one row of the ElectricalTransactionsView view. The model handles it like a table keyed by
 * Guid, so each row needs a distinct Guid, or rows sharing one load as a single object.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.datamodel
{
    public partial class ElectricalTransactionsView
    {
        public string Article { get; set; }
        public Guid? ChargingPointGuid { get; set; }
        public string Customer { get; set; }
        public string ExternalCustomer { get; set; }
        public Guid Guid { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Quantity and start time are nullable, so a row may lack either.
        /// </summary>
        public decimal? Quantity { get; set; }
        public DateTime? StartDateTime { get; set; }
        public Guid? StationGuid { get; set; }
        public string Status { get; set; }
        public string UserId { get; set; }
        public string UserMandator { get; set; }
    }
}
