/*
 * Carries an email address and a mobile application id as plain data, with no validation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class RegisterCustomerByEmailModel
    {
        public string Email { get; set; }
        public string MobileApplicationId { get; set; }
    }
}
