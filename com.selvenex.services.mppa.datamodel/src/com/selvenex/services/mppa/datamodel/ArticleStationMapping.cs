/*
 * Links an article name to a station through StationGuid, alongside its own Guid.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.datamodel
{
    public partial class ArticleStationMapping
    {
        public string ArticleName { get; set; }
        public Guid Guid { get; set; }
        public Guid StationGuid { get; set; }
    }
}
