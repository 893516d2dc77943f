/*
 * Pairs a UserId string with a Customer string as a plain settable data holder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class CustomerModel
    {
        public string UserId { get; set; }
        public string Customer { get; set; }
    }
}
