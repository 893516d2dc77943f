/*
 * Terminal record that holds a validated workstation id and its previous value, login and logoff
 * timestamps, an optional station link, both pump model lists and connection options.
 * WorkstationIdModel carries only a previous workstation id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class TerminalModel
    {
        public Guid Guid { get; set; }

        /// <summary>
        /// Required and capped at 20 characters, so a blank id fails, as do a 21-character id and
        /// any '&lt;...&gt;' markup.
        /// </summary>
        [Required(ErrorMessage = "CardAcceptorID is required")]
        [MaxLength(20, ErrorMessage = "Workstation ID is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string WorkstationID { get; set; }

        [MaxLength(20, ErrorMessage = "Workstation ID is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string OldWorkstationID { get; set; }
        
        public string TerminalID { get; set; }
        public DateTime? LogInTimeStamp { get; set; }
        public DateTime? LogOffTimeStamp { get; set; }
        public bool IsLoggedIn { get; set; }
        /// <summary>
        /// StationGuid is nullable, so a terminal need not be tied to a station.
        /// </summary>
        public Guid? StationGuid { get; set; }
        public List<PumpModel> Pumps { get; set; }
        /// <summary>
        /// Kept separate from Pumps, because the Veltatro entries carry state and mode rather than
        /// products.
        /// </summary>
        public List<VeltatroPumpModel> VeltatroPumps { get; set; }
        public string CertificateThumbprint { get; set; }
        public bool? PetroPointAccess { get; set; }
        public bool? SendPingMessage { get; set; }
        public string EnviromentInUse { get; set; }
        public string StationName { get; set; }
        public string StationProtocol { get; set; }
    }

    public class WorkstationIdModel
    {
        public string OldWorkstationID { get; set; }
    }
}
