/*
 * Reports whether an order started and returns the pairing id.
 */
using System.Web;

namespace com.selvenex.services.mppa.businessLayer.Models.Models
{
    public class StartOrderResponseModel
    {
        public bool Success { get; set; }
        public string PairingId { get; set; }
    }
}
