using System;
using com.selvenex.services.mppa.datamodel;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.EntityFramework;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin;
using MPPAWebServices.Models;

namespace MPPAWebServices
{
    /// <summary>
    /// The user manager of the application: users of the AspNetUsers table of MPPAEntities.
    /// </summary>
    public class ApplicationUserManager : UserManager<ApplicationUser>
    {
        public ApplicationUserManager(UserStore<ApplicationUser> store)
            : base(store)
        {
        }

        public static ApplicationUserManager Create(IOwinContext context)
        {
            var manager = new ApplicationUserManager(new UserStore<ApplicationUser>(new MPPAEntities()));

            // UserClass.SetLockoutDateTime locks for 2^(failures - 3) * 10 seconds, so lockout starts at the third failure.
            manager.MaxFailedAccessAttemptsBeforeLockout = 3;
            manager.DefaultAccountLockoutTimeSpan = TimeSpan.FromMinutes(5);

            return manager;
        }
    }

    /// <summary>
    /// The sign-in manager of the application.
    /// </summary>
    public class ApplicationSignInManager : SignInManager<ApplicationUser, string>
    {
        public ApplicationSignInManager(ApplicationUserManager userManager)
            : base(userManager)
        {
        }

        public static ApplicationSignInManager Create(IOwinContext context)
        {
            return new ApplicationSignInManager(context.GetUserManager<ApplicationUserManager>());
        }
    }
}
