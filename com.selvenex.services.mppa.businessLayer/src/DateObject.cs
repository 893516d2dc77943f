using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    /// <summary>
    /// A chart date: a day, or a week of a month, with the month as text.
    /// </summary>
    public class DateObject
    {
        public int Day { get; set; }
        public int WeekNumber { get; set; }
        public string Month { get; set; }
        public int Year { get; set; }
    }
}
