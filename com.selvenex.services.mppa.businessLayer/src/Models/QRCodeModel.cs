/*
 * Carries one TWINT QR code value as a string.
 */
using System.Web;

namespace com.selvenex.services.mppa.businessLayer.Models.Models
{
    public class QRCodeModel
    {
        public string TwintQRCode { get; set; }
    }
}
