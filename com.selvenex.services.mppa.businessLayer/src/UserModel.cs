/*
 * User account record with validated email, phone, name, mandator and role fields, followed by
 * access, lockout, registration and notification flags, a list of unique prices and a list of
 * cards. Only Email and UserName are required, so the other validated strings may be null or
 * empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{

    public class UserModel
    {
        public string Id { get; set; }
        /// <summary>
        /// The email pattern needs a local part made of letters, digits or the listed symbols in
        /// dot-separated runs, then '@' and labels of letters, digits or hyphens split by dots. For
        /// example, "a.b@c-d.e" passes and "a..b@c" and ".a@c" fail, while "a@b" passes because no
        /// dot is needed after '@'.
        /// </summary>
        [Required(ErrorMessage = "User Email is required")]
        [MaxLength(100, ErrorMessage = "User Email is too long.")]
        [RegularExpression("^[a-zA-Z0-9!#$%&'*+/=?^_`{|}~-]+((\\.)[a-zA-Z0-9!#$%&'*+/=?^_`{|}~-]+)*@[a-zA-Z0-9-]+(?:\\.[a-zA-Z0-9-]+)*$", ErrorMessage = "The email must be correct.")]
        public string Email { get; set; }

        [MaxLength(20, ErrorMessage = "User Phone Number is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string PhoneNumber { get; set; }

        [Required(ErrorMessage = "User Name is required")]
        [MaxLength(100, ErrorMessage = "User Name is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string UserName { get; set; }

        /// <summary>
        /// First and last names are capped at 20 characters, against 100 for UserName.
        /// </summary>
        [MaxLength(20, ErrorMessage = "User First Name is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string FirstName { get; set; }

        [MaxLength(20, ErrorMessage = "User Last Name is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string LastName { get; set; }
        /// <summary>
        /// CardNumber and PAN carry no attributes, so a string of any length or content passes.
        /// </summary>
        public string CardNumber { get; set; }
        public string PAN { get; set; }
        public bool IsGlobalAdmin { get; set; }

        [MaxLength(50, ErrorMessage = "Mandator Name is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string MandatorName { get; set; }

        public Guid MandatorGuid { get; set; }
        public bool IsActive { get; set; }
        public string RoleGuid { get; set; }

        [MaxLength(100, ErrorMessage = "Role Name is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string RoleName { get; set; }
        public bool HasMobileAccess { get; set; }
        public bool? PendingRegistration { get; set; }
        public DateTime? RegistrationTime { get; set; }
        public DateTime? LastLogin { get; set; }
        public bool RequestMileage { get; set; }
        public int? AccessLevel { get; set; }
        /// <summary>
        /// AccessFailedCount is non-nullable and reads zero when unset, while the lockout times and
        /// the seconds count are nullable and may be absent.
        /// </summary>
        public int AccessFailedCount { get; set; }
        public DateTime? LockoutEndDateUtc { get; set; }
        public DateTime? LastAccessFailedDateUtc { get; set; }
        public int? NumberOfSecondsLockedOut { get; set; }
        public bool? IsPSP { get; set; }
        public bool? IsCreditUser { get; set; }
        public bool? AllowNotifications { get; set; }
        public List<UniquePriceModel> Prices { get; set; }
        public bool FleetCardUsers { get; set; }
        public DateTime? LastNewsCheck { get; set; }
        public bool AutomaticLinking { get; set; }
        public List<CardListModel> CardList { get; set; }
        /// <summary>
        /// AdditionalInfo has a 50-character cap but no markup pattern.
        /// </summary>
        [MaxLength(50, ErrorMessage = "User Additional Info is too long.")]
        public string AdditionalInfo { get; set; }
    }
}
