/*
 * Asks for a TWINT QR code export for one mandator, with a required email address.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace com.selvenex.services.mppa.businessLayer.Models.Models
{
    public class ExportTwintQRCodeModel
    {
        public Guid MandatorId;
        [Required(ErrorMessage = "Email is required")]
        public string Email;
    }
}
