/*
 * Holds a single role, RYD, whose numeric value is 0.
 */
namespace com.selvenex.services.mppa.businessLayer.Models
{
    public  enum RolesEnum
    {
        RYD
       
    }
}
