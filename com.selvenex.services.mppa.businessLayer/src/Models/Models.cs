/*
 * Plain data classes for receipt lines, sessions, verification codes, start dates, contact
 * messages, aborted transactions and email addresses. Their only behaviour is validation declared
 * with DataAnnotations attributes, which runs only when a validator such as model binding checks
 * them. Most string properties share one pattern that rejects text where a "<" is later followed
 * by ">", usually together with a MaxLength cap. Properties without attributes accept any value.
 */
using System;

using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models.Models
{
    /// <summary>
    /// Receipt Data Model
    /// </summary>
    public class ReceiptModel
    {
        /// <summary>
        /// Nullable, so a receipt line can arrive without an order number.
        /// </summary>
        public Nullable<int> OrderNumber { get; set; }
        /// <summary>
        /// The pattern checks at every position that no "&lt;" is followed later by "&gt;":
        /// "&lt;b&gt;Total" fails, while "a &lt; b" and "x &gt; y" pass. Because "." skips line
        /// breaks, a value with an embedded newline also fails.
        /// </summary>
        [MaxLength(40, ErrorMessage = "Receipt Text Line is too long.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string TextLine { get; set; }
        [MaxLength(20, ErrorMessage = "Receipt Alignment is too long.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Alignment { get; set; }
        [MaxLength(30, ErrorMessage = "Receipt Char Style is too long.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string CharStyle { get; set; }
        public Guid TransactionGuid { get; set; }
    }

    /// <summary>
    /// Session Model
    /// </summary>
    public class SessionModel
    {
        public Guid Guid { get; set; }
        public DateTime ExpirationTime { get; set; }
        [MaxLength(50, ErrorMessage = "Device IMEI is too long.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string DeviceIMEI { get; set; }
        public DateTime CreationTime { get; set; }
        /// <summary>
        /// Kept as a string with no length or pattern check, unlike the Guid-typed session id.
        /// </summary>
        public string UserGuid { get; set; }
        /// <summary>
        /// Only the pattern applies here, so Token has no length limit.
        /// </summary>
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Token { get; set; }
        public bool ComesFromWebsite { get; set; }
        [MaxLength(100, ErrorMessage = "Session HostName is too long.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string HostName { get; set; }

    }

    /// <summary>
    /// Code Model
    /// </summary>
    public class CodeModel
    {
        /// <summary>
        /// Required also rejects empty and whitespace-only names.
        /// </summary>
        [Required(ErrorMessage = "User Name is required")]
        [MaxLength(100, ErrorMessage = "User Name is too long.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string UserName { get; set; }
        /// <summary>
        /// Caps Code at 6 characters with no minimum, so an empty or null code passes.
        /// </summary>
        [MaxLength(6, ErrorMessage = "Code is too long.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Code { get; set; }
    }

    /// <summary>
    /// Start Date DTO
    /// </summary>
    public class StartDateModel
    {
        /// <summary>
        /// The date stays a string, and no date format is checked.
        /// </summary>
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string StartDate { get; set; }
    }

    public class ContactModel
    {
        [MaxLength(20, ErrorMessage = "User First Name is too long.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string FirstName { get; set; }
        [MaxLength(20, ErrorMessage = "User Last Name is too long.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string LastName { get; set; }
        [MaxLength(100, ErrorMessage = "User Email is too long.")]
        [RegularExpression(@"^[a-zA-Z0-9.!#$%&’*+/=?^_`{|}~-]+@[a-zA-Z0-9-]+(?:\.[a-zA-Z0-9-]{2,})*$",
            ErrorMessage = "The email must be correct.")]
        public string Email { get; set; }
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Message { get; set; }
        public string MobileApplicationId { get; set; }
    }

    /// <summary>
    /// Abort Transaction Model
    /// </summary>
    public class AbortTransactionModel
    {
        /// <summary>
        /// Unlike CodeModel.UserName, this one has no required, length or pattern check.
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// No range check, so a missing pump number binds as 0.
        /// </summary>
        public int PumpNumber { get; set; }
        [MaxLength(40, ErrorMessage = "Workstation ID is too long.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string WorkstationID { get; set; }
        [MaxLength(40, ErrorMessage = "Card Acceptor ID is too long.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string CardAcceptorID { get; set; }
    }

    public class EmailModel
    {
        /// <summary>
        /// Same length cap and pattern as ContactModel.Email.
        /// </summary>
        [MaxLength(100, ErrorMessage = "User Email is too long.")]
        [RegularExpression(@"^[a-zA-Z0-9.!#$%&’*+/=?^_`{|}~-]+@[a-zA-Z0-9-]+(?:\.[a-zA-Z0-9-]{2,})*$",
            ErrorMessage = "The email must be correct.")]
        public string Email { get; set; }
    }
}
