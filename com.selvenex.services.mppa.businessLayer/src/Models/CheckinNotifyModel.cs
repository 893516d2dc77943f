/*
 * Describes a check-in notification: a required pairing id, an optional merchant alias, customer
 * relation and code, a list of loyalty entries that each need a program and a reference, and
 * coupon data that needs coupon ids and has a discount flag. The Required attributes take effect
 * only when DataAnnotations validation runs on the object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace com.selvenex.services.mppa.businessLayer.Models.Models
{
    public class CheckinNotifyModel
    {
        [Required(ErrorMessage = "pairingUuid is required")]
        public String pairingUuid { get; set; }

        public String merchantAliasId { get; set; }

        public String customerRelationUuid { get; set; }

        public String code { get; set; }

        public List<Loyalty> loyalty { get; set; }

        public CouponAndCashbackInformationData couponAndCashbackInformationData { get; set; }



    }

    public class Loyalty
    {
        [Required(ErrorMessage = "program is required")]
        public String program { get; set; }

        [Required(ErrorMessage = "reference is required")]
        public String reference { get; set; }

        public String extendedReferenceDescription { get; set; }
    }

    public class CouponAndCashbackInformationData
    {
        /// <summary>
        /// On a list, Required fails only when the list is null; an empty list passes.
        /// </summary>
        [Required(ErrorMessage = "couponIds is required")]
        public List<String> couponIds { get; set; }

        /// <summary>
        /// This flag is false when the request leaves it out.
        /// </summary>
        public Boolean calculateDiscount { get; set; }

    }
}
