/*
 * Holds a short station view with address, favorite flag, pumps, map position, mandator name and
 * logo, and PreAuthAmount with Currency. It shares its validation rules with
 * MixedStationShortModel but has no Type, charging point or mandator currency fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using com.selvenex.services.mppa.datamodel;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class StationShortModel
    {
        public Guid Guid { get; set; }

        [MaxLength(20, ErrorMessage = "Station Card Acceptor ID is too long.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string CardAcceptorID { get; set; }

        [Required(ErrorMessage = "Station Name is required")]
        [MaxLength(100, ErrorMessage = "Station Name is too long.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Name { get; set; }

        [MaxLength(100, ErrorMessage = "Station Street1 is too long.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Street1 { get; set; }

        [MaxLength(50, ErrorMessage = "Station Town is too long.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Town { get; set; }

        [MaxLength(12, ErrorMessage = "Station Post Code is too long.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string PostCode { get; set; }
        /// <summary>
        /// Boolean is the same type as bool, so this defaults to false when not set.
        /// </summary>
        public Boolean IsFavorite { get; set; }

        public List<PumpShortModel> Pumps { get; set; }

        /// <summary>
        /// These are nullable decimals, so a station without coordinates keeps null rather than
        /// zero, and callers must check both for null before use.
        /// </summary>
        public decimal? GPSLat { get; set; }

        public decimal? GPSLong { get; set; }

        public string EnviromentInUse { get; set; }

        public string MandatorName { get; set; }

        public string Protocol { get; set; }
        public string MandatorLogo { get; set; }

        /// <summary>
        /// A whole-number amount, while Currency is a free string with no format check.
        /// </summary>
        public int PreAuthAmount { get; set; }

        public string Currency { get; set; }
    }
}
