/*
 * Report filter criteria: a mandator key, an optional date range, an optional IsPSP flag and
 * free-text fields. Nullable members let a caller leave a criterion unset, and no field carries
 * validation attributes.
 */
using System;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class FilterReportModel
    {
        public Guid MandatorGuid { get; set; }
        public DateTime? StartDateTime { get; set; }
        public DateTime? EndDateTime { get; set; }
        public bool? IsPSP { get; set; }
        public string StationName { get; set; }
        public string CustomerName { get; set; }
        public string UserId { get; set; }
        public string ProductType { get; set; }
        public string Environment { get; set; }
        public string SearchValue { get; set; }
    }
}
