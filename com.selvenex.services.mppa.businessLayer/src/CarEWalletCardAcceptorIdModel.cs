/*
 * Carries a single card acceptor ID string, with no validation attributes.
 */
namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class CarEWalletCardAcceptorIdModel
    {
        public string CardAcceptorId { get; set; }
    }
}
