/*
 * Price entry keyed by Guid that holds the product, type and value, fleet-card and station prices,
 * and activation, release and expiry dates. It also records the owning user and mandator and a
 * list of time windows stored as strings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class UniquePriceModel
    {
        [Key]
        public Guid Guid { get; set; }

        public string Name { get; set; }
        public string ProductCode { get; set; }
        public string Type { get; set; }
        public decimal Value { get; set; }
        public decimal FleetCardPrice { get; set; }
        public decimal StationPrice { get; set; }
        public string ArticleNumber { get; set; }
        public DateTime? ActivationDateTime { get; set; }
        public int Number { get; set; }
        public string Description { get; set; }
        public string UserId { get; set; }
        public Guid MandatorGuid { get; set; }
        public DateTime? ReleaseDate { get; set; }
        public DateTime? ExpiryDate { get; set; }
        /// <summary>
        /// The TimeIntervals entries store their times as strings, unlike the DateTime fields
        /// above.
        /// </summary>
        public List<TimeIntervals> TimeIntervals { get; set; }
    }
}
