namespace com.selvenex.services.mppa.businessLayer.Models
{
    /// <summary>
    /// VELTATRO is 0 here but 1 in ProtocolTypeEnum, so casting between them by number mixes up the
    /// protocols.
    /// </summary>
    public enum StationProtocolEnum
    {
        VELTATRO,
        IFSF
    }
}
