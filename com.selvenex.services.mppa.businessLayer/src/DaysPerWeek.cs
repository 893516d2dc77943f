/*
 * Weekdays numbered from Monday as 0 to Sunday as 6.
 */
namespace com.selvenex.services.mppa.businessLayer.Models
{
    public enum DaysPerWeek
    {
        Monday,
        Tuesday,
        Wednesday,
        Thursday,
        Friday,
        Saturday,
        Sunday
    }
}
