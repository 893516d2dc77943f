/*
 * Identifies one EVSE on a station, with the station given as GUID text, for a remote start.
 */
using System.Web;

namespace com.selvenex.services.mppa.businessLayer.Models.Models
{
    public class AuthorizeRemoteStartModel
    {
        public string StationGuid { get; set; }
        public string EvseId { get; set; }
    }
}
