/*
 * Holds pump and product shapes for different consumers. PumpModel and PumpShortModel carry
 * validated identifier and workstation fields with full ProductModel lists, and the Veltatro pair
 * holds a state and a mode per pump number. The third-party models flatten product data to typed
 * prices and a string additional code, ProductForGettingStationsModel pairs a product code with
 * mandator guids, and TwintPumpModel joins a pump with its QR code and merchant details.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using com.selvenex.services.mppa.businessLayer.Models.Models;

namespace com.selvenex.services.mppa.businessLayer.Models
{

    public class PumpModel
    {
        public Guid Guid { get; set; }
        public int PumpNumber { get; set; }

        /// <summary>
        /// A null or empty value passes; any other value must be at most 50 characters and contain
        /// no '&lt;...&gt;' pair.
        /// </summary>
        [MaxLength(50, ErrorMessage = "Pump Identifier is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string PumpIdentifier { get; set; }
        public Guid TerminalGuid { get; set; }
        public List<ProductModel> Products { get; set; }

        /// <summary>
        /// Capped at 40 characters here, while TerminalModel.WorkstationID allows only 20.
        /// </summary>
        [MaxLength(40, ErrorMessage = "Workstation ID is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string WorkstationId { get; set; }

        public string TwintPumpQRCode { get; set; }
    }

    public class PumpShortModel
    {
        /// <summary>
        /// Key marks Guid as the identifier for tools that read DataAnnotations. PumpModel has the
        /// same fields but no key.
        /// </summary>
        [Key]
        public Guid Guid { get; set; }
        public int PumpNumber { get; set; }

        [MaxLength(50, ErrorMessage = "Pump Identifier is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string PumpIdentifier { get; set; }
        public Guid TerminalGuid { get; set; }

        [MaxLength(40, ErrorMessage = "Workstation ID is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string WorkstationId { get; set; }
        public List<ProductModel> Products { get; set; }
        public string TwintPumpQRCode { get; set; }
    }

    /// <summary>
    /// PumpNo is a plain int here, defaulting to 0, but it is nullable in VeltatroPumpModel.
    /// </summary>
    public class VeltatroPumpShortModel
    {
        [Key]
        public Guid Guid { get; set; }
        public int PumpNo { get; set; }
        public string State { get; set; }
        public string Mode { get; set; }

    }
    public class VeltatroPumpModel
    {
        public Guid Guid { get; set; }
        public int? PumpNo { get; set; }
        public string State { get; set; }
        public string Mode { get; set; }
    }

    public class PumpModelForThirdParty
    {
        public int PumpNumber { get; set; }
        public string PumpIdentifier { get; set; }
        public List<ProductModelForThirdParty> Products { get; set; }
    }

    public class ProductModelForThirdParty
    {
        public string ProductCode { get; set; }
        /// <summary>
        /// Unlike ProductModel, UnitPrice here is a nullable decimal and AdditionalProductCode is a
        /// string, so mapping between the two needs a conversion in each direction.
        /// </summary>
        public decimal? UnitPrice { get; set; }
        public decimal? TaxPercentage { get; set; }
        public string UnitMeasure { get; set; }
        public string Currency { get; set; }
        public string AdditionalProductCode { get; set; }
        public string AdditionalProductText { get; set; }
        public int? Sequence { get; set; }
    }

    public class ProductForGettingStationsModel {
        public string ProductCode { get; set; }
        /// <summary>
        /// A null or empty list passes, because no attribute constrains it.
        /// </summary>
        public List<Guid> mandatorGuids { get; set; }
    }

    public class TwintPumpModel
    {

        public Guid Guid { get; set; }
        public int PumpNumber { get; set; }
        public string PumpIdentifier { get; set; }
        public Guid TerminalGuid { get; set; }
        public string WorkstationID { get; set; }
        /// <summary>
        /// TwintPumpModel has no validation attributes, unlike PumpModel, so its strings are
        /// unchecked.
        /// </summary>
        public string TwintPumpQRCode { get; set; }
        public string CardAcceptorID { get; set; }
        public string Name { get; set; }
        public string Town { get; set; }
        public string MerchantLogo { get; set; }
    }
}
