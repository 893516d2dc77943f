/*
 * Minimal transaction view that holds only an optional start date and a station name.
 */
using System;
namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class PartialTransaction
    {
        public DateTime? StartDate { get; set; }
        public string StationName { get; set; }
    }
}
