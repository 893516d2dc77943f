/*
 * Station kinds, from StandardStation (0) to LNGStation (3).
 */
namespace com.selvenex.services.mppa.businessLayer.Models
{
    public enum StationTypeEnum
    {
        StandardStation,
        ChargingStation,
        MixtStation,
        LNGStation
    }
}
