/*
 * Combines a station's address and contact data, terminals, charging points, mandator, map
 * position and charging-related lists into one model. Its string limits are DataAnnotations, which
 * take effect only when a validator or model binder reads them. Most text fields share a pattern
 * that rejects angle-bracket pairs, while Email has its own pattern.
 */
using com.selvenex.services.mppa.datamodel;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class MixedStationModel
    {
        /// <summary>
        /// [Key] marks this string Guid as the model's key, whereas the short station models use a
        /// System.Guid value.
        /// </summary>
        [Key]
        public string Guid { get; set; }

        /// <summary>
        /// The pattern's negative lookahead fails at any '&lt;' that is followed later by '&gt;',
        /// so "a&lt;b&gt;c" and "1 &lt; 2 &gt; 0" fail while "a&lt;b" and "a&gt;b&lt;c" pass. Any
        /// line break also fails, because '.' cannot match it and the attribute requires the whole
        /// value to match. A null or empty value passes.
        /// </summary>
        [MaxLength(20, ErrorMessage = "Station Card Acceptor ID is too long.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string CardAcceptorID { get; set; }

        [MaxLength(50, ErrorMessage = "Station VAT Number is too long.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string VatNumber { get; set; }

        /// <summary>
        /// Required rejects null, empty and whitespace-only names, and it is the only Required
        /// field in this class.
        /// </summary>
        [Required(ErrorMessage = "Station Name is required")]
        [MaxLength(100, ErrorMessage = "Station Name is too long.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Name { get; set; }

        [MaxLength(100, ErrorMessage = "Station Street1 is too long.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Street1 { get; set; }

        [MaxLength(50, ErrorMessage = "Station Street2 is too long.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Street2 { get; set; }

        [MaxLength(50, ErrorMessage = "Station Town is too long.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Town { get; set; }

        [MaxLength(50, ErrorMessage = "Station Country is too long.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Country { get; set; }

        [MaxLength(12, ErrorMessage = "Station Post Code is too long.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string PostCode { get; set; }

        [MaxLength(20, ErrorMessage = "Station Phone is too long.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Phone { get; set; }

        [MaxLength(20, ErrorMessage = "Station Fax is too long.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Fax { get; set; }

        [MaxLength(50, ErrorMessage = "Station Email is too long.")]
        [RegularExpression(@"^[a-zA-Z0-9.!#$%&’*+/=?^_`{|}~-]+@[a-zA-Z0-9-]+(?:\.[a-zA-Z0-9-]{2,})*$", ErrorMessage = "The email must be correct.")]
        public string Email { get; set; }

        public List<TerminalModel> Terminals { get; set; }

        public List<ChargingPointModel> ChargingPoints { get; set; }

        /// <summary>
        /// The non-nullable Guid and the bool fields take their defaults when unset, so an absent
        /// value cannot be told apart from one sent as the default.
        /// </summary>
        public Guid MandatorGuid { get; set; }

        public string MandatorName { get; set; }

        public bool MandatorIsActive { get; set; }

        public decimal? GPSLat { get; set; }

        public decimal? GPSLong { get; set; }

        public bool? AboveSite { get; set; }

        [MaxLength(20, ErrorMessage = "TerminalID is too long.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string TerminalID { get; set; }

        public bool IsFavorite { get; set; }

        public string HouseNumber { get; set; }

        public string Status { get; set; }

        public string PlugType { get; set; }

        public string[] Connectors { get; set; }

        public string[] Payment { get; set; }

        public string[] Access { get; set; }

        public string OpeningHours { get; set; }

        public string Type { get; set; }

        public string Protocol { get; set; }
        public string StationType { get; set; }

        public string AuthToken { get; set; }

        public bool HasTransactions { get; set; }

        public bool? IsActive { get; set; }

        public string ProviderName { get; set; }

        public string ProviderLogo { get; set; }
        public string ChargingStationID { get; set; }

        /// <summary>
        /// Camel-case names, unlike the other properties, so name-sensitive serializers emit them
        /// exactly as written.
        /// </summary>
        public List<ArticleStationMapping> articleStations { get; set; }
        public List<ServiceStationMapping> serviceStations { get; set; }
    }
}
