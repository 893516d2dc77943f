/*
 * One count bucket identified by hour and day, all three values plain ints.
 */
namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class StatisticTransactionPerHours
    {
        public int Hour { get; set; }
        public int Count { get; set; }
        public int Day { get; set; }
    }
}
