/*
 * Stores a token for a user's device, keyed by Guid; UserGuid is a string with no configured
 * relationship.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.datamodel
{
    public partial class Device
    {
        public Guid Guid { get; set; }
        public string OS { get; set; }
        public string Token { get; set; }
        public string UserGuid { get; set; }
    }
}
