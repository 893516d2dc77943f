/*
 * Holds registration input of user name, email, PAN, password with its confirmation, and a mobile
 * application id; no attributes validate or compare these values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class RegisterCustomerPasswordModel
    {
        public string UserName { get; set; }
        public string Email { get; set; }
        public string PAN { get; set; }
        public string Password { get; set; }
        public string ConfirmPassword { get; set; }
        public string MobileApplicationId { get; set; }
    }
}
