/*
 * Login payload with terminal identifiers and a nested AddressModel. Every string in both classes
 * has only the no-HTML pattern, with no length or required checks, so null, empty and long values
 * all pass. CardAcceptorID is a 64-bit integer and the GPS coordinates are decimals, and none of
 * these is validated.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class LoginModel
    {
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string RequestType { get; set; }
        public Int64 CardAcceptorID { get; set; }
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string WorkStationID { get; set; }
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string RequestID { get; set; }
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string TerminalID { get; set; }
        /// <summary>
        /// Validator.TryValidateObject on a LoginModel alone does not check the attributes inside
        /// Address. They apply only when the validating code also visits nested objects.
        /// </summary>
        public AddressModel Address { get; set; }

    }

    public class AddressModel
    {
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Street1 { get; set; }
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Street2 { get; set; }
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Town { get; set; }
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Country { get; set; }
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string PostCode { get; set; }
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Phone { get; set; }
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Fax { get; set; }
        /// <summary>
        /// This Email only rejects '&lt;...&gt;' text. Unlike EmailModel.Email, it is not checked
        /// as an address.
        /// </summary>
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Email { get; set; }
        /// <summary>
        /// decimal keeps coordinates exact in base ten, unlike the double coordinates in
        /// GeoLocation.
        /// </summary>
        public decimal GPSLat { get; set; }
        public decimal GPSLong { get; set; }
    }
}
