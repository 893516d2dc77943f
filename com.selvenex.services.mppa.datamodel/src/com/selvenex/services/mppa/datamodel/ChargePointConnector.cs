/*
 * Joins a charging point to a connector; the two Guids together are the key, so each pairing
 * exists once.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.datamodel
{
    public partial class ChargePointConnector
    {
        public Guid ChargePointGuid { get; set; }
        public Guid ConnectorsGuid { get; set; }

        public virtual Connector Connector { get; set; }
    }
}
