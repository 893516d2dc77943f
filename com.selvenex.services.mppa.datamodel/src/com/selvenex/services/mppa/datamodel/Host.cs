/*
 * Holds connection settings for one host, keyed by Guid.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.datamodel
{
    public partial class Host
    {
        public int BatchNumber { get; set; }
        public string CertificateThumbprint { get; set; }
        /// <summary>
        /// The attempt counts, the timeouts and Port are nullable, so a missing value reads as
        /// null; BatchNumber is not nullable and defaults to 0 on a new object.
        /// </summary>
        public int? ConnectionAttempts { get; set; }
        public int? ConnectionTimeOut { get; set; }
        public Guid Guid { get; set; }
        public string IP { get; set; }
        public string MerchantID { get; set; }
        public string Name { get; set; }
        public int? Port { get; set; }
        public int? RequestAttempts { get; set; }
        public int? RequestResponseTimeOut { get; set; }
        public string TerminalID { get; set; }
    }
}
