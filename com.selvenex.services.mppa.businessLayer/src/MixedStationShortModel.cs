/*
 * Holds a shortened mixed-station view with address, pumps, charging points, map position,
 * mandator details, PreAuthAmount and currency fields. Its validated fields use the same limits
 * and angle-bracket pattern as MixedStationModel, with Name as the only required field.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class MixedStationShortModel
    {
        /// <summary>
        /// A System.Guid here, while MixedStationModel keeps its Guid as a string key, so copying
        /// between the two needs a parse or a ToString.
        /// </summary>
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
        public bool IsFavorite { get; set; }

        public List<PumpShortModel> Pumps { get; set; }

        public decimal? GPSLat { get; set; }

        public decimal? GPSLong { get; set; }

        public string Type{ get; set; }

        public string EnviromentInUse { get; set; }

        public string MandatorName { get; set; }

        public List<ChargingPointModel> ChargingPoints { get; set; }

        public string Protocol { get; set; }

        public string MandatorLogo { get; set; }

        /// <summary>
        /// An int, so it holds whole numbers only, and this model does not fix its unit. Currency
        /// and MandatorCurrency are separate strings that nothing here keeps in step.
        /// </summary>
        public int PreAuthAmount { get; set; }

        public string Currency { get; set; }

        public String CeWpPOIID { get; set; }

        public String CeWProviderId { get; set; }

        public string MandatorCurrency { get; set; }
    }
}
