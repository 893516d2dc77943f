/*
 * Represents a stored user: lockout counters, password-reset code and expiry, profile and card
 * fields, a mandator link, and navigation collections to roles, cards, favourite stations,
 * payments, sessions and transactions grouped by status.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.datamodel
{
    public partial class AspNetUser
    {
        /// <summary>
        /// Every collection starts as an empty HashSet, so related rows can be added to a new user
        /// without null checks.
        /// </summary>
        public AspNetUser()
        {
            this.AspNetRoles = new HashSet<AspNetRole>();
            this.AspNetUsers_Cards = new HashSet<AspNetUsers_Cards>();
            this.FavoriteStations = new HashSet<FavoriteStation>();
            this.PaymentTransactions = new HashSet<PaymentTransaction>();
            this.Sessions = new HashSet<Session>();
            this.TransactionActiveStatus = new HashSet<TransactionActiveStatu>();
            this.TransactionCompletedStatus = new HashSet<TransactionCompletedStatu>();
            this.TransactionNotFinalizedStatus = new HashSet<TransactionNotFinalizedStatu>();
            this.Transactions = new HashSet<Transaction>();
        }

        /// <summary>
        /// AccessFailedCount, LastAccessFailedDateUtc, LockoutEndDateUtc and
        /// NumberOfSecondsLockedOut together hold the lockout state; nothing in this class updates
        /// them.
        /// </summary>
        public int AccessFailedCount { get; set; }
        public string AdditionalInfo { get; set; }
        public bool AllowNotifications { get; set; }
        public bool AutomaticLinking { get; set; }
        public string CardNumber { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string ForgotPasswordCode { get; set; }
        /// <summary>
        /// Nullable, so no reset expiry is stored until one is assigned.
        /// </summary>
        public DateTime? ForgotPasswordExpiration { get; set; }
        public bool HasMobileAccess { get; set; }
        public string Id { get; set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// Nullable here but a plain bool in UserLoginModel, so copying between the two needs a
        /// rule for the null case.
        /// </summary>
        public bool? IsPSP { get; set; }
        public DateTime? LastAccessFailedDateUtc { get; set; }
        /// <summary>
        /// Non-nullable, so a new instance starts at DateTime.MinValue until a login time is
        /// assigned.
        /// </summary>
        public DateTime LastLogin { get; set; }
        public string LastName { get; set; }
        public DateTime? LastNewsCheck { get; set; }
        public DateTime? LockoutEndDateUtc { get; set; }
        public Guid MandatorGuid { get; set; }
        /// <summary>
        /// A stored count kept separately from the AspNetUsers_Cards collection; nothing here keeps
        /// the two in step.
        /// </summary>
        public int NumberOfCards { get; set; }
        public int? NumberOfSecondsLockedOut { get; set; }
        public string PasswordHash { get; set; }
        /// <summary>
        /// A plain bool here but nullable in UserRegisterModel, so mapping back needs a default for
        /// null.
        /// </summary>
        public bool PendingRegistration { get; set; }
        public string PhoneNumber { get; set; }
        public DateTime? RegistrationTime { get; set; }
        public string SecurityStamp { get; set; }
        public string UserName { get; set; }

        public virtual ICollection<AspNetRole> AspNetRoles { get; set; }
        public virtual ICollection<AspNetUsers_Cards> AspNetUsers_Cards { get; set; }
        public virtual ICollection<FavoriteStation> FavoriteStations { get; set; }
        public virtual ICollection<PaymentTransaction> PaymentTransactions { get; set; }
        public virtual ICollection<Session> Sessions { get; set; }
        public virtual ICollection<TransactionActiveStatu> TransactionActiveStatus { get; set; }
        public virtual ICollection<TransactionCompletedStatu> TransactionCompletedStatus { get; set; }
        public virtual ICollection<TransactionNotFinalizedStatu> TransactionNotFinalizedStatus { get; set; }
        public virtual ICollection<Transaction> Transactions { get; set; }
    }
}
