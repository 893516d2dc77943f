/*
 * A session holding a token, user, device IMEI, host name and AID. It has required creation and
 * expiry times, a flag for website origin and an optional PSP flag.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.datamodel
{
    public partial class Session
    {
        public string AID { get; set; }
        public bool ComesFromWebsite { get; set; }
        public DateTime CreationTime { get; set; }
        public string DeviceIMEI { get; set; }
        public DateTime ExpirationTime { get; set; }
        public Guid Guid { get; set; }
        public string HostName { get; set; }
        public bool? IsPSP { get; set; }
        public string Token { get; set; }
        public string UserGuid { get; set; }
    }
}
