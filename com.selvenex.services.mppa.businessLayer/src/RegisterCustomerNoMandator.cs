/*
 * Holds registration input of email, first and last name, password and its confirmation; it has no
 * mandator field, and nothing in it checks that the passwords match.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class RegisterCustomerNoMandator
    {
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Password { get; set; }
        public string ConfirmPassword { get; set; }
    }
}
