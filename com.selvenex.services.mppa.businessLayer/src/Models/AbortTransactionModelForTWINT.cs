/*
 * Holds the identifiers needed to abort one TWINT pump transaction: card acceptor, workstation,
 * pump number and transaction GUID as text.
 */
namespace com.selvenex.services.mppa.businessLayer.Models.Models
{
    public class AbortTransactionModelForTWINT
    {
        public string CardAcceptorId { get; set; }
        public string WorkstationId { get; set; }
        public int PumpNumber { get; set; }
        public string TransactionGuid { get; set; }
    }
}
