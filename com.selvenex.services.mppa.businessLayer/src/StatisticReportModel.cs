/*
 * Statistics request: a mandator key, optional current, start and end dates, and a period type
 * held as free text.
 */
using System;


namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class StatisticReportModel
    {
        public Guid MandatorGuid { get; set; }
        public DateTime? CurrentDate { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public string PeriodType { get; set; }
    }
}
