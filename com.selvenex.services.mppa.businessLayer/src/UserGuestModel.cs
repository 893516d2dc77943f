/*
 * Guest login that holds a user name, a password and an active flag, with no validation
 * attributes.
 */
namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class UserGuestModel
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public bool IsActive { get; set; }
    }
}
