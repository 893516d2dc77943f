/*
 * Represents a session: its Guid, creation and expiration times, owning user, token, device IMEI,
 * host name and two optional flags. A one-field TWINT session id class sits alongside.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class SessionModel
    {
        public Guid Guid { get; set; }

        public DateTime ExpirationTime { get; set; }

        [MaxLength(50, ErrorMessage = "Device IMEI is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string DeviceIMEI { get; set; }

        public DateTime CreationTime { get; set; }

        /// <summary>
        /// The user id is a string while the session's own id is a Guid. Token below has only the
        /// pattern check and no length cap.
        /// </summary>
        public string UserGuid { get; set; }
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Token { get; set; }

        public bool ComesFromWebsite { get; set; }

        [MaxLength(100, ErrorMessage = "Session HostName is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string HostName { get; set; }
        public bool? IsPSP { get; set; }
        public string AID { get; set; }

    }

    public class TWINTSessionModel
    {
        public string SessionId { get; set; }
    }
}
