/*
 * Status and code returned for a remote stop, both checked with the same pattern, which rejects
 * tag-like text such as 'a<b>c'.
 */
using System;
using System.ServiceModel;

namespace com.selvenex.services.mppa.businessLayer.Models.Models
{
    public class StatusAuthorizeRemoteStop
    {
        [System.ComponentModel.DataAnnotations.RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public String Status { get; set; }

        [System.ComponentModel.DataAnnotations.RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public String Code { get; set; }
    }
}
