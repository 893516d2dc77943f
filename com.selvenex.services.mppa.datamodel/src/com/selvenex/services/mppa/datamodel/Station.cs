/*
 * A station under a mandator, with its address, contact data, card acceptor, merchant and terminal
 * ids, GPS position, provider and protocol details, and a TWINT QR code. Its five collections
 * gather the article mappings, charging points, favourites, service mappings and terminals that
 * refer to it. Terminal.Station points back from the other side.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.datamodel
{
    public partial class Station
    {
        public Station()
        {
            // The constructor fills all five collections with empty HashSets, so code can add to
            // them on a new Station without null checks.
            this.ArticleStationMappings = new HashSet<ArticleStationMapping>();
            this.ChargingPoints = new HashSet<ChargingPoint>();
            this.FavoriteStations = new HashSet<FavoriteStation>();
            this.ServiceStationMappings = new HashSet<ServiceStationMapping>();
            this.Terminals = new HashSet<Terminal>();
        }

        public bool AboveSite { get; set; }
        public string CardAcceptorID { get; set; }
        public string ChargingStationID { get; set; }
        public string Email { get; set; }
        public string Fax { get; set; }
        /// <summary>
        /// GPSLat and GPSLong are nullable decimals, so a station may have no position at all.
        /// </summary>
        public decimal? GPSLat { get; set; }
        public decimal? GPSLong { get; set; }
        public Guid Guid { get; set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// MandatorGuid is required, while StationGuid below is nullable.
        /// </summary>
        public Guid MandatorGuid { get; set; }
        public string MerchantID { get; set; }
        public string Name { get; set; }
        public string Phone { get; set; }
        public string PopId { get; set; }
        public string PostCode { get; set; }
        public string Protocol { get; set; }
        public string ProviderLogo { get; set; }
        public string ProviderName { get; set; }
        public Guid? StationGuid { get; set; }
        public string StationType { get; set; }
        public string Street1 { get; set; }
        public string Street2 { get; set; }
        public string TerminalID { get; set; }
        public string Town { get; set; }
        public string TwintStationQRCode { get; set; }
        /// <summary>
        /// AboveSite, IsActive and UpdateSiteInfo are plain bools that default to false on a new
        /// Station.
        /// </summary>
        public bool UpdateSiteInfo { get; set; }
        public string VatNumber { get; set; }
        public string Country { get; set; }

        public virtual ICollection<ArticleStationMapping> ArticleStationMappings { get; set; }
        public virtual ICollection<ChargingPoint> ChargingPoints { get; set; }
        public virtual ICollection<FavoriteStation> FavoriteStations { get; set; }
        public virtual ICollection<ServiceStationMapping> ServiceStationMappings { get; set; }
        public virtual ICollection<Terminal> Terminals { get; set; }
    }
}
