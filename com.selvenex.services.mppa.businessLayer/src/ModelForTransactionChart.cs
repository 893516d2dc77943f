/*
 * Filter for transaction charts. It holds a mandator guid kept as a string, an optional start and
 * end time, lists of stations, customers and products, and environment, filter type, customer and
 * PSP options.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class ModelForTransactionChart
    {
        public string MandatorGuid { get; set; }
        public DateTime? StartDateTime { get; set; }
        public DateTime? EndDateTime { get; set; }
        public List<StationReportModel> Stations { get; set; }
        public List<CustomerReportModel> Customers { get; set; }
        public List<ProductReportModel> Products { get; set; }
        public string Environment { get; set; }
        public string FilterType { get; set; }
        public string ExternalCustomer { get; set; }
        public string Customer { get; set; }

        /// <summary>
        /// Nullable, which gives three states: true, false or unset.
        /// </summary>
        public bool? IsPSP { get; set; }
    }
}
