/*
 * Sub-categories from All (0) to QRCode (6) in declaration order.
 */
namespace com.selvenex.services.mppa.businessLayer.Models
{
    public enum SubCategoryEnum
    {
        All,Individual,PetroPoint,Ping,Messages,Charging,QRCode
    }
}
