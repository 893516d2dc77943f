/*
 * Holds report filter inputs: a mandator Guid kept as a string, user type, filter type, and
 * nullable start and end dates that may be left unset.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class ModelForUserReport
    {
        public string MandatorGuid { get; set; }
        public string TypeUser { get; set; }
        public string FilterType { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
    }
}
