/*
 * Carries one station between the admin layer and its callers, with its validation rules declared
 * as data annotation attributes. A validator run over the model applies the length caps and the
 * HTML and email patterns; nothing in the class checks them when a property is set. Name is the
 * only property that must be filled, and the other annotated strings may be null. Edits rely on
 * OldCardAcceptorId and DeletedTerminals to reach the stored station and the terminals to remove,
 * while the two pairs of mapping lists keep what is sent apart from what is read back.
 */
using com.selvenex.services.mppa.datamodel;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    /// <summary>
    /// Full station record for the admin side: address, protocol, terminals and, for stations
    /// without a terminal protocol, their article and service mappings.
    /// </summary>
    public class StationModel
    {
        /// <summary>
        /// Unlike MixedStationModel, the key is a System.Guid, so an unset value is Guid.Empty
        /// rather than null.
        /// </summary>
        [Key]
        public Guid Guid { get; set; }

        /// <summary>
        /// The pattern rejects any value in which a '&lt;' is followed later by a '&gt;', so
        /// "a&lt;b&gt;c" fails while "a&lt;b" or "a&gt;b" passes; RegularExpression and MaxLength
        /// let a null or empty value through.
        /// </summary>
        [MaxLength(20, ErrorMessage = "Station Card Acceptor ID is too long.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string CardAcceptorID { get; set; }

        /// <summary>
        /// The CardAcceptorID the station had before an edit; EditStation finds the station by it.
        /// </summary>
        public string OldCardAcceptorId { get; set; }

        [MaxLength(50, ErrorMessage = "Station VAT Number is too long.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string VatNumber { get; set; }

        /// <summary>
        /// Required fails on null, empty or whitespace-only text, so this is the one field a valid
        /// model must hold.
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

        /// <summary>
        /// Coordinates are nullable, so a station without a position carries null rather than 0.
        /// </summary>
        public decimal? GPSLat { get; set; }

        public decimal? GPSLong { get; set; }

        [MaxLength(20, ErrorMessage = "TerminalID is too long.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string TerminalID { get; set; }

        public string Protocol { get; set; }

        public string StationType { get; set; }

        /// <summary>
        /// This flag and IsActive are plain bools here, so a missing value reads as false, whereas
        /// MixedStationModel keeps them nullable and can tell unset from false.
        /// </summary>
        public bool AboveSite { get; set; }

        public bool IsActive { get; set; }

        public Guid MandatorGuid { get; set; }

        public string MandatorName { get; set; }

        public bool MandatorIsActive { get; set; }

        public string Currency { get; set; }

        public string ProviderName { get; set; }

        public string ProviderLogo { get; set; }

        public bool UpdateSiteInfo { get; set; }

        public string PopId { get; set; }

        public string AuthToken { get; set; }

        public string TwintStationQRCode { get; set; }

        public string MerchantID { get; set; }

        public string MerchantLogo { get; set; }

        public bool HasTransactions { get; set; }

        public List<TerminalModel> Terminals { get; set; }

        /// <summary>
        /// Terminals named by OldWorkstationID that an edit removes.
        /// </summary>
        public List<TerminalModel> DeletedTerminals { get; set; }

        /// <summary>
        /// Articles and services sent when the station is added or edited (protocol NONE).
        /// </summary>
        public List<ArticleStationMapping> Articles { get; set; }
        public List<ServiceStationMapping> Services { get; set; }

        /// <summary>
        /// Articles and services read back for a station of protocol NONE.
        /// </summary>
        public List<ArticleStationMapping> articleStations { get; set; }
        public List<ServiceStationMapping> serviceStations { get; set; }
    }
}
