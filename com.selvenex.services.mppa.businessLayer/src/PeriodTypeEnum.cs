/*
 * Period choices from lastWeek (0) to lastYear (3), growing in length.
 */
namespace com.selvenex.services.mppa.businessLayer.Models
{
    public enum PeriodTypeEnum
    {
        lastWeek,
        lastMonth, 
        lastQuarter,
        lastYear
    }
}
