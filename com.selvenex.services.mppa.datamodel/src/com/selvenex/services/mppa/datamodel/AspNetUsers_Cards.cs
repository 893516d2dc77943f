/*
 * Links a user to a card: each row has its own Guid key, must name an existing card through
 * CardGuid, and can mark the link as the default.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.datamodel
{
    public partial class AspNetUsers_Cards
    {
        public Guid CardGuid { get; set; }
        public Guid Guid { get; set; }
        public bool IsDefault { get; set; }
        public string UserId { get; set; }

        public virtual Card Card { get; set; }
    }
}
