/*
 * A terminal at an optional station, with its login state and timestamps, workstation id,
 * certificate thumbprint and environment. It also collects its pumps, VeltatroPump rows and
 * transactions.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.datamodel
{
    public partial class Terminal
    {
        public Terminal()
        {
            // All three collections start empty, never null, on a new Terminal.
            this.Pumps = new HashSet<Pump>();
            this.Transactions = new HashSet<Transaction>();
            this.VeltatroPumps = new HashSet<VeltatroPump>();
        }

        public string CertificateThumbprint { get; set; }
        public string EnviromentInUse { get; set; }
        public Guid Guid { get; set; }
        /// <summary>
        /// IsLoggedIn is required, but both timestamps are nullable, so a terminal that never
        /// logged in or off has null times.
        /// </summary>
        public bool IsLoggedIn { get; set; }
        public DateTime? LogInTimeStamp { get; set; }
        public DateTime? LogOffTimeStamp { get; set; }
        public bool? PetroPointAccess { get; set; }
        public bool? SendPingMessage { get; set; }
        public Guid? StationGuid { get; set; }
        public string WorkstationID { get; set; }

        public virtual ICollection<Pump> Pumps { get; set; }
        public virtual Station Station { get; set; }
        public virtual ICollection<Transaction> Transactions { get; set; }
        public virtual ICollection<VeltatroPump> VeltatroPumps { get; set; }
    }
}
