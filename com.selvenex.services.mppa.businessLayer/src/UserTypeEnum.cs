/*
 * User groups: registered, active, inactive and app users, numbered 0 to 3.
 */
namespace com.selvenex.services.mppa.businessLayer.Models
{
    public enum UserTypeEnum
    {
        RegisteredUsers, ActiveUsers, InactiveUsers, AppUsers
    }
}
