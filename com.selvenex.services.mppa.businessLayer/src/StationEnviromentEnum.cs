/*
 * Station setting: Indoor (0) or Outdoor (1).
 */
namespace com.selvenex.services.mppa.businessLayer.Models
{
    public enum StationEnviromentEnum
    {
        Indoor,
        Outdoor
    }
}
