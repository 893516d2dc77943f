using Microsoft.AspNet.Identity.EntityFramework;

namespace MPPAWebServices.Models
{
    /// <summary>
    /// A user of the application (a row of AspNetUsers).
    /// </summary>
    public class ApplicationUser : IdentityUser
    {
    }
}
