/*
 * Describes a station with address, contact data, GPS position, pumps and mandator, validated
 * through DataAnnotations when a validator runs. It applies the same length limits and
 * angle-bracket pattern as MixedStationModel, but requires VATNumber as well as Name and puts no
 * length cap on Email.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class StationModelForMobile
    {
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public Guid Guid { get; set; }

        [MaxLength(20, ErrorMessage = "Station Card Acceptor ID is too long.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string CardAcceptorID { get; set; }

        /// <summary>
        /// Required here, unlike VatNumber in MixedStationModel, so a station without this number
        /// fails validation, and a whitespace-only value counts as missing.
        /// </summary>
        [Required(ErrorMessage = "Station VAT Number is required")]
        [MaxLength(50, ErrorMessage = "Station VAT Number is too long.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string VATNumber { get; set; }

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

        [RegularExpression(@"^[a-zA-Z0-9.!#$%&’*+/=?^_`{|}~-]+@[a-zA-Z0-9-]+(?:\.[a-zA-Z0-9-]{2,})*$", ErrorMessage = "The email must be correct.")]
        public string Email { get; set; }

        public decimal? GPSLat { get; set; }

        public decimal? GPSLong { get; set; }
        
        /// <summary>
        /// Holds full PumpModel entries, where the short station models hold PumpShortModel lists.
        /// The property carries no attributes, so a null list passes validation.
        /// </summary>
        public List<PumpModel> Pumps { get; set; }

        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public Guid MandatorGuid { get; set; }

    }
}
