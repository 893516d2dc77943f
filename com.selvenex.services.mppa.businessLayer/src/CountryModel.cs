/*
 * Country entry keyed by a Guid, with an unvalidated Name.
 */
using System;
using System.ComponentModel.DataAnnotations;


namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class CountryModel
    {
        [Key]
        public Guid Guid { get; set; }
        public string Name { get; set; }
    }
}
