/*
 * Stores a card alias keyed by Guid, with a UserId Guid and an IsDefault flag. It keeps only a
 * masked number, and its expiry is two plain ints with no range check, so any int is accepted.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class CardAliasModel
    {
        [Key]
        public Guid Guid { get; set; }
        public string AliasId { get; set; }
        public int Lifetime { get; set; }
        public string PaymentMethod { get; set; }
        public string Name { get; set; }
        public string DisplayText { get; set; }
        public string MaskedNumber { get; set; }
        public int ExpYear { get; set; }
        public int ExpMonth { get; set; }
        public string HolderName { get; set; }
        public string CountryCode { get; set; }
        public Guid UserId { get; set; }
        public bool IsDefault { get; set; }
    }
}
