/*
 * Mode and state of one optional pump number on a terminal, kept apart from Pump.
 * Terminal.VeltatroPumps collects these rows.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.datamodel
{
    public partial class VeltatroPump
    {
        public Guid TerminalGuid { get; set; }
        public Guid Guid { get; set; }
        public string Mode { get; set; }
        public int? PumpNo { get; set; }
        public string State { get; set; }
    }
}
