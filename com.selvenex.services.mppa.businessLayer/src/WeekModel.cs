/*
 * Holds a week number together with its start and end dates.
 */
using System;

namespace com.selvenex.services.mppa.businessLayer.Models
{
   public class WeekModel
    {
        public int WeekNumber { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
    }
}
