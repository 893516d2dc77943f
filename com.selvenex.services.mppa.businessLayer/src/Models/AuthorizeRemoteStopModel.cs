/*
 * Same as the remote-start request, but adds an optional transaction GUID, which stays null when
 * it is not supplied.
 */
using System;
using System.Web;

namespace com.selvenex.services.mppa.businessLayer.Models.Models
{
    public class AuthorizeRemoteStopModel
    {
        public string StationGuid { get; set; }
        public string EvseId { get; set; }
        public Guid? TransactionId { get; set; }
    }
}
