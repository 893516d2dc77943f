/*
 * Marks a station as a user's favorite; UserId with StationGuid is the key, while UserGuid is not
 * part of it.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.datamodel
{
    public partial class FavoriteStation
    {
        public Guid StationGuid { get; set; }
        public string UserGuid { get; set; }
        public string UserId { get; set; }
    }
}
