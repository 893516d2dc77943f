/*
 * Carries one nullable flag, AddOrRegisterUser, that can be true, false or null.
 */
namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class TypeMethod
    {
        public bool? AddOrRegisterUser { get; set;}
    }
}
