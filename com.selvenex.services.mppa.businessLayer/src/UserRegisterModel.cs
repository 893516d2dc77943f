/*
 * Describes a registered user: identity, names, registration time, mandator details, card number
 * and PAN, display and linking flags, a list of CardListModel entries and additional info.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class UserRegisterModel
    {
        public string Id { get; set; }
        public string UserName { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public DateTime? RegistrationTime { get; set; }
        public Guid MandatorGuid { get; set; }
        public string MandatorName { get; set; }
        /// <summary>
        /// These nullable flags can be absent, unlike DisplayCardNumber and AutomaticLinking, which
        /// fall back to false.
        /// </summary>
        public bool? MandatorIsActive { get; set; }
        public bool? PendingRegistration { get; set; }
        public string CardNumber { get; set; }
        public string PAN { get; set; }
        public bool DisplayCardNumber { get; set; }
        public bool AutomaticLinking { get; set; }
        /// <summary>
        /// Never initialised here, so it stays null until a caller assigns a list.
        /// </summary>
        public List<CardListModel> CardList { get; set; }
        public string AdditionalInfo { get; set; }
    }
}
