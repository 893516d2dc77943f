/*
 * A message with a header, text and type, bounded by an optional StartDate and EndDate. The
 * mandator and user are held as strings, not guids.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.datamodel
{
    public partial class Notification
    {
        public DateTime? EndDate { get; set; }
        public Guid Guid { get; set; }
        public string HeaderText { get; set; }
        public string MandatorGuid { get; set; }
        public string MessageText { get; set; }
        public string MessageType { get; set; }
        public DateTime? StartDate { get; set; }
        public string UserGuid { get; set; }
        public string UserName { get; set; }
    }
}
