/*
 * Holds a full registration request by email: names, card number and PAN, password with
 * confirmation, mobile application id, mandator short name and free-form additional info, all
 * without validation attributes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class RegisterCustomerWithPasswordByEmailModel
    {
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string CardNumber { get; set; }
        public string PAN { get; set; }
        public string Password { get; set; }
        public string ConfirmPassword { get; set; }
        public string MobileApplicationId { get; set; }
        public string MandatorShortName { get; set; }
        /// <summary>
        /// Nullable, so a request can leave it unset, which is distinct from false.
        /// </summary>
        public bool? IsPSP { get; set; }
        public string AdditionalInfo { get; set; }
    }
}
