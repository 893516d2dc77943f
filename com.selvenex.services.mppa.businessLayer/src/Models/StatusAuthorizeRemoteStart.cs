/*
 * Result of a remote start authorization: a status, a code and an optional transaction GUID.
 */
using System;
using System.Data.Entity;
using System.ServiceModel;

namespace com.selvenex.services.mppa.businessLayer.Models.Models
{
    public class StatusAuthorizeRemoteStart
    {
        /// <summary>
        /// The pattern rejects text in which a '&lt;' is later followed by a '&gt;' on the same
        /// line, so 'a&lt;b&gt;c' fails and 'a&lt;b' passes; null or empty values pass.
        /// </summary>
        [System.ComponentModel.DataAnnotations.RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public String Status { get; set; }

        [System.ComponentModel.DataAnnotations.RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public String Code { get; set; }

        public Guid? TransactionGuid { get; set; }
    }
}
