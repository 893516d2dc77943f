/*
 * Plain data holder for one user as the business layer lists it: identity, name and contact
 * fields, the mandator Guid, role and flags, a card number, a price count and an optional
 * registration time. It has no logic and no validation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class ActiveUserModel
    {
        public string Id { get; set; }
        public string UserName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
        public Guid MandatorGuid { get; set; }
        public bool IsActive { get; set; }
        public string RoleName { get; set; }
        public bool IsGlobalAdmin { get; set; }
        public bool? IsPSP { get; set; }
        public string CardNumber { get; set; }
        public bool HasMobileAccess { get; set; }
        public int CountPrices { get; set; }
        public DateTime? RegistrationTime { get; set; }
    }
}
