/*
 * Describes a payment host connection and the products and mandators under it. HostModel holds a
 * list of ProductHostModel, and each of those holds a list of MandatorPtoductModel. Only HostModel
 * has validation attributes; the nested classes have none.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class HostModel
    {

        [Key]
        public Guid Guid { get; set; }

        [Required]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Name { get; set; }

        [Required]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string IP { get; set; }

        /// <summary>
        /// Required on int? rejects a missing value, so Port, ConnectionTimeOut and
        /// RequestResponseTimeOut must be sent, while ConnectionAttempts and RequestAttempts may be
        /// null.
        /// </summary>
        [Required]
        public int? Port { get; set; }

        /// <summary>
        /// At most 8 characters, e.g. "12345678" passes and "123456789" fails; MerchantID below
        /// allows 11.
        /// </summary>
        [Required]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        [MaxLength(8, ErrorMessage = "TerminalID is too long.")]
        public string TerminalID { get; set; }

        [Required]
        [MaxLength(11, ErrorMessage = "MerchantID is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string MerchantID { get; set; }

        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string CertificateThumbprint { get; set; }

        [Required]
        public int? ConnectionTimeOut { get; set; }

        public int? ConnectionAttempts { get; set; }

        [Required]
        public int? RequestResponseTimeOut { get; set; }

        public int? RequestAttempts { get; set; }

        public List<ProductHostModel> HostProducts { get; set; }
    }

    public class MandatorPtoductModel
    {
        public Guid Guid { get; set; }
        /// <summary>
        /// Both links are nullable, so a row can exist without a product host or a mandator.
        /// </summary>
        public Guid? ProductHostGuid { get; set; }
        public Guid? MandatorGuid { get; set; }
        public string MandatorName { get; set; }
        public string MandatorCode { get; set; }
    }

    public class ProductHostModel
    {
        public Guid Guid { get; set; }

        public string Description { get; set; }

        public string HostCode { get; set; }

        public List<MandatorPtoductModel> MandatorsProduct { get; set; }
    }
}
