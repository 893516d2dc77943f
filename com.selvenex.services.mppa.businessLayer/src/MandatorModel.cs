/*
 * Defines the data shapes for a mandator. MandatorModel covers address, contact, mail-server
 * settings, email templates, payment-API credentials and display options. Four small companions
 * cover a card-import path, a public id-name pair, import results and a bare name. Validation is
 * declarative DataAnnotations, so it takes effect only when something runs validation over the
 * object. The classes hold no logic and share no state. The earlier string fields combine
 * Required, a MaxLength cap and one of three patterns: no angle-bracket pairs, no script tag, or
 * an email shape.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class MandatorModel
    {
        [Key]
        public Guid Guid { get; set; }

        /// <summary>
        /// Required fails on null, empty or whitespace-only text. The pattern checks, before each
        /// character, that no '&lt;' with a later '&gt;' starts there. 'Main St 5' and 'a&lt;b'
        /// pass, while 'a&lt;b&gt;c' fails. A line break also fails, because . does not match a
        /// newline and the attribute needs the match to span the whole value.
        /// </summary>
        [Required(ErrorMessage = "Mandator Name is required")]
        [MaxLength(50, ErrorMessage = "Mandator Name is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Name { get; set; }

        /// <summary>
        /// Optional: MaxLength and RegularExpression both accept null or empty, so only supplied
        /// text is checked.
        /// </summary>
        [MaxLength(50, ErrorMessage = "Mandator Description is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Description { get; set; }

        [Required(ErrorMessage = "Mandator Street is required")]
        [MaxLength(50, ErrorMessage = "Mandator Street is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Street { get; set; }

        [Required(ErrorMessage = "Mandator City is required")]
        [MaxLength(50, ErrorMessage = "Mandator City is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string City { get; set; }

        /// <summary>
        /// Kept as text, so a value such as '01234' keeps its leading zero, and the pattern does
        /// not limit it to digits.
        /// </summary>
        [Required(ErrorMessage = "Mandator ZIP Code is required")]
        [MaxLength(10, ErrorMessage = "Mandator ZIP Code is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string ZipCode { get; set; }

        [Required(ErrorMessage = "Mandator Email is required")]
        [MaxLength(200, ErrorMessage = "Mandator Email is too long.")]
        [RegularExpression(@"^[a-zA-Z0-9!#$%&'*+/=?^_`{|}~-]+((\.)[a-zA-Z0-9!#$%&'*+/=?^_`{|}~-]+)*@[a-zA-Z0-9-]+(?:\.[a-zA-Z0-9-]+)*$", ErrorMessage = "The email must be correct.")]
        public string Email { get; set; }

        public int? HBInterval { get; set; }

        /// <summary>
        /// Held as text, so validation covers presence, at most 10 characters and the angle-bracket
        /// rule, not whether it is numeric.
        /// </summary>
        [Required(ErrorMessage = "Number of Decimals is required")]
        [MaxLength(10, ErrorMessage = "Number of Decimals is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string NumberOfDecimals { get; set; }

        /// <summary>
        /// Non-nullable and without Required, so an omitted value becomes the default Guid rather
        /// than failing validation.
        /// </summary>
        public Guid CountryGuid { get; set; }

        [MaxLength(50, ErrorMessage = "Country Name is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string CountryName { get; set; }

        public bool IsActive { get; set; }

        /// <summary>
        /// Body templates use another pattern, where [\s\S] matches any character including
        /// newlines. Multi-line HTML such as '&lt;p&gt;Hi&lt;/p&gt;' passes, and only text
        /// containing the exact sequence '&lt;script&gt;' fails. No MaxLength applies.
        /// </summary>
        [Required(ErrorMessage = "Change Password Email Body is required")]
        [RegularExpression(@"^((?!<script>)[\s\S])*$", ErrorMessage = "No scripts allowed!")]
        public string ChangePasswordEmailBody { get; set; }

        [Required(ErrorMessage = "Change Password Email Subject is required")]
        [MaxLength(100, ErrorMessage = "Change Password Email Subject is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string ChangePasswordEmailSubject { get; set; }

        [Required(ErrorMessage = "Register User Email Body is required")]
        [RegularExpression(@"^((?!<script>)[\s\S])*$", ErrorMessage = "No scripts allowed!")]
        public string RegisterUserEmailBody { get; set; }

        [Required(ErrorMessage = "Register User Email Subject is required")]
        [MaxLength(100, ErrorMessage = "Register User Email Subject is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string RegisterUserEmailSubject { get; set; }

        /// <summary>
        /// Same email pattern as Email, but capped at 100 characters instead of 200.
        /// </summary>
        [Required(ErrorMessage = "SMTP Sender is required")]
        [MaxLength(100, ErrorMessage = "SMTP Sender is too long.")]
        [RegularExpression(@"^[a-zA-Z0-9!#$%&'*+/=?^_`{|}~-]+((\.)[a-zA-Z0-9!#$%&'*+/=?^_`{|}~-]+)*@[a-zA-Z0-9-]+(?:\.[a-zA-Z0-9-]+)*$", ErrorMessage = "The email must be correct.")]
        public string SmtpSender { get; set; }

        [Required(ErrorMessage = "SMTP Host is required")]
        [MaxLength(100, ErrorMessage = "SMTP Host is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string SmtpHost { get; set; }

        /// <summary>
        /// Plain int with no attribute, so an omitted port is 0.
        /// </summary>
        public int SmtpPort { get; set; }

        [MaxLength(50, ErrorMessage = "SMTP Username is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string SmtpUsername { get; set; }

        [MaxLength(50, ErrorMessage = "SMTP Password is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string SmtpPassword { get; set; }

        [Required(ErrorMessage = "Registration In Process Email Body is required")]
        [RegularExpression(@"^((?!<script>)[\s\S])*$", ErrorMessage = "No scripts allowed!")]
        public string RegistrationInProcessEmailBody { get; set; }

        [Required(ErrorMessage = "Registration In Process Email Subject is required")]
        [MaxLength(100, ErrorMessage = "Registration In Process Email Subject is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string RegistrationInProcessEmailSubject { get; set; }

        /// <summary>
        /// Unlike Email, this carries no attributes, so any text or null passes.
        /// </summary>
        public string ContactEmail { get; set; }

        [Required(ErrorMessage = "Shortname is required")]
        [MaxLength(50, ErrorMessage = "Shortname is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string ShortName { get; set; }

        /// <summary>
        /// From here to the end of the class no property has validation attributes, so null and any
        /// length pass.
        /// </summary>
        public string APIurl { get; set; }
        public string CustomerId { get; set; }
        public decimal? Amount { get; set; }
        public string APIusername { get; set; }
        public string APIpassword { get; set; }
        public string CurrencyCode { get; set; }
        public string Currency { get; set; }
        public string MobileApplicationId { get; set; }
        public string RegistrationUsername { get; set; }
        /// <summary>
        /// Stays null unless assigned, since no initializer is given.
        /// </summary>
        public List<FunctionMandatorModel> Functions { get; set; }
        public string ApplicationName { get; set; }
        public string APIusernameBlik { get; set; }
        public string APIpasswordBlik { get; set; }
        public string MandatorLogo { get; set; }


        public string ThirdPartyCurrency { get; set; }
        public decimal? TaxPercentage { get; set; }
        public decimal? DecreasingAmount { get; set; }

        public string HubjectContractId { get; set; }
        public string SupportEmails { get; set; }

        public int? ReserveStationDistance { get; set; }
        public string AssignUsersTimer { get; set; }

        public string MandatorCurrency { get; set; }

        public string ElectricalOperatorIds { get; set; }

        public string MerchantLogo { get; set; }
        public string TwintServiceAgentID { get; set; }
        public bool IsPaymentPage { get; set; }

    }

    /// <summary>
    /// Only the angle-bracket pattern applies, so Name and CardImportServerPath may be null or any
    /// length, but a path containing '&lt;x&gt;' fails.
    /// </summary>
    public class MandatorPathModel
    {
        public Guid MandatorGuid { get; set; }
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Name { get; set; }
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string CardImportServerPath { get; set; }
    }

    public class MandatorShortPublic
    {
        public Guid MandatorGuid { get; set; }
        public string MandatorName { get; set; }
    }

    /// <summary>
    /// Import-run details keyed by Guid. Both counts are strings, and IsImport and ImportDate are
    /// nullable, so either may be absent.
    /// </summary>
    public class MandatorDetailsModel
    {
        [Key]
        public Guid Guid { get; set; }
        public bool? IsImport { get; set; }
        public DateTime? ImportDate { get; set; }
        public string NumberOfExceptions { get; set; }
        public string NumberOfExistingCards { get; set; }
        public string Message { get; set; }
    }

    public class MandatorName
    {
        public string Name { get; set; }
    }
}
