/*
 * Holds a release time and an expiry time as plain strings, with no format enforced.
 */
namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class TimeIntervals
    {
        public string ReleaseTime { get; set; }

        public string ExpiryTime { get; set; }
    }
}
