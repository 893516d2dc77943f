/*
 * Returns, as plain text, the URL a client follows to check in.
 */
using System.Web;

namespace com.selvenex.services.mppa.businessLayer.Models.Models
{
    public class CheckinResponse
    {
        public string checkInUrl { get; set; }
    }
}
