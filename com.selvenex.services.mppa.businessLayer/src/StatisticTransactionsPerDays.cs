/*
 * One count bucket per day, with the day number and its weekday name as text.
 */
using System;


namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class StatisticTransactionsPerDays
    {
        public int Day { get; set; }
        public string DayOfWeek { get; set; }
        public int Count { get; set; }
    }
}
