/*
 * Pairs a station guid with its name, and ModelForTransactionChart lists these as station filters.
 */
using System;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class StationReportModel
    {
        public Guid StationGuid { get; set; }
        public String StationName { get; set; }
    }
}
