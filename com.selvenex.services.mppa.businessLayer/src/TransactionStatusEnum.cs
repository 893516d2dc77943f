namespace com.selvenex.services.mppa.businessLayer.Models
{
    /// <summary>
    /// Steps of a pump transaction; callers compare the stored status text with these names.
    /// </summary>
    public enum TransactionStatusEnum
    {
        WAITING_FOR_RESERVEPUMP_RESPONSE,
        PUMP_RESERVED,
        INDOOR_RESERVED,
        WAITING_FOR_MOBILEAUTH_RESPONSE,
        STARTED,
        TRIGGER_PULLED,
        COMPLETED,
        RECEIPT_RECEIVED,
        ABORTED
    }
}
