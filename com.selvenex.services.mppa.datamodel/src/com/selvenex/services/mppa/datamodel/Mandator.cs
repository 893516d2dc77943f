/*
 * Holds one mandator row keyed by Guid, which every card must reference through MandatorGuid. It
 * gathers display data, mail templates, mail server settings, address data and settings for
 * external services.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.datamodel
{
    public partial class Mandator
    {
        /// <summary>
        /// The import flags are nullable, so null, false and true are three distinct states.
        /// </summary>
        public bool? IsImport { get; set; }
        public string APIpasswordBlik { get; set; }
        public string APIusernameBlik { get; set; }
        public decimal? Amount { get; set; }
        public string AssignUsersTimer { get; set; }
        public string ContactEmail { get; set; }
        public string CurrencyCode { get; set; }
        public Guid Guid { get; set; }
        public bool IsActive { get; set; }
        public bool? IsStationsImport { get; set; }
        public string MandatorCurrency { get; set; }
        public string MandatorLogo { get; set; }
        public string MerchantLogo { get; set; }
        public string MobileApplicationId { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// NumberOfDecimals is a string, so it needs parsing before use as a number.
        /// </summary>
        public string NumberOfDecimals { get; set; }
        public string RegisterUserEmailBody { get; set; }
        public string RegisterUserEmailSubject { get; set; }
        public string RegistrationInProcessEmailBody { get; set; }
        public string RegistrationInProcessEmailSubject { get; set; }
        public int? ReserveStationDistance { get; set; }
        public string ShortName { get; set; }
        public string SmtpHost { get; set; }
        public string SmtpPassword { get; set; }
        /// <summary>
        /// SmtpPort is not nullable, unlike HBInterval and ReserveStationDistance, so a row with a
        /// null in that column cannot be loaded into it.
        /// </summary>
        public int SmtpPort { get; set; }
        public string SmtpSender { get; set; }
        public string SmtpUsername { get; set; }
        public decimal? TaxPercentage { get; set; }
        public string ThirdPartyCurrency { get; set; }
        public string Currency { get; set; }
        public string Description { get; set; }
        public string Street { get; set; }
        public string City { get; set; }
        public string ZipCode { get; set; }
        public string Email { get; set; }
        public int? HBInterval { get; set; }
        /// <summary>
        /// CountryGuid is a required value, but no relationship ties it to a Country row in this
        /// model, so the model does not check it against Countries.
        /// </summary>
        public Guid CountryGuid { get; set; }
        public string ChangePasswordEmailBody { get; set; }
        public string ChangePasswordEmailSubject { get; set; }
        public string APIurl { get; set; }
        public string CustomerId { get; set; }
        public string APIusername { get; set; }
        public string APIpassword { get; set; }
        public string RegistrationUsername { get; set; }
        public string ApplicationName { get; set; }
        public decimal? DecreasingAmount { get; set; }
        public string HubjectContractId { get; set; }
        public string SupportEmails { get; set; }
        public string ElectricalOperatorIds { get; set; }
        public string TwintServiceAgentID { get; set; }
        public bool IsPaymentPage { get; set; }
        public string CardImportServerPath { get; set; }
    }
}
