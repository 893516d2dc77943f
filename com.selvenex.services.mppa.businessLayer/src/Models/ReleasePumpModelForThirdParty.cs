/*
 * Request and reply for releasing a pump to a third party. The request names the app, site, pump
 * and transaction, and nests a required payment object and an optional list of allowed products.
 * The reply returns a status, a code and the transaction GUID.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models.Models
{
    public class ReleasePumpModelForThirdParty
    {
        [Required(ErrorMessage = "MobileApplicationId is required")]
        public string MobileApplicationId { get; set; }
        [Required(ErrorMessage = "SiteId is required")]
        public string SiteId { get; set; }
        /// <summary>
        /// Required cannot fail on a non-nullable int: a value left out of the request binds as 0
        /// and passes.
        /// </summary>
        [Required(ErrorMessage = "PumpNumber is required")]
        public int PumpNumber { get; set; }
        [Required(ErrorMessage = "TransactionGuid is required")]
        public string TransactionGuid { get; set; }   
        [Required(ErrorMessage = "Payment Object is required")]
        public PaymentModelForThirdParty Payment { get; set; }
        /// <summary>
        /// Not required, so it may be null. Each entry names a product code plus an optional
        /// additional code and text.
        /// </summary>
        public List<AllowedProductsThirdParty> AllowedProducts { get; set; }
    }

    public class StatusReleasePumpModelForThirdParty
    {
        public string Status { get; set; }
        public string Code { get; set; }
        /// <summary>
        /// A nullable Guid here, while the request carries the GUID as text.
        /// </summary>
        public Guid? TransactionGuid { get; set; }
    }

    public class AllowedProductsThirdParty
    {
        public string ProductCode { get; set; }
        public string AdditionalProductCode { get; set; }
        public string AdditionalProductText { get; set; }
    }
}
