// Stands in for Microsoft.AspNet.Identity.Owin's SignInManager<TUser, TKey>, SignInStatus and the
// IOwinContext extensions Get<T>, GetUserManager<T> and CreatePerOwinContext (package
// Microsoft.AspNet.Identity.Owin). Signing in here only decides the outcome: the bearer token is
// made by the caller. With shouldLockout, a wrong password counts in AccessFailedCount and, at
// MaxFailedAccessAttemptsBeforeLockout, locks the user until LockoutEndDateUtc.
using System;
using System.Threading.Tasks;
using Microsoft.AspNet.Identity.EntityFramework;
using Microsoft.Owin;

namespace Microsoft.AspNet.Identity.Owin
{
    public enum SignInStatus
    {
        Success,
        LockedOut,
        Failure
    }

    public class SignInManager<TUser, TKey> where TUser : IdentityUser
    {
        public SignInManager(UserManager<TUser> userManager)
        {
            UserManager = userManager;
        }

        public UserManager<TUser> UserManager { get; private set; }

        public async Task<SignInStatus> PasswordSignInAsync(string userName, string password, bool isPersistent, bool shouldLockout)
        {
            TUser user = await UserManager.FindByNameAsync(userName);
            if (user == null) return SignInStatus.Failure;
            if (user.LockoutEndDateUtc > DateTime.UtcNow) return SignInStatus.LockedOut;
            if (await UserManager.CheckPasswordAsync(user, password)) return SignInStatus.Success;
            if (shouldLockout)
            {
                user.AccessFailedCount++;
                if (user.AccessFailedCount >= UserManager.MaxFailedAccessAttemptsBeforeLockout)
                {
                    user.LockoutEndDateUtc = DateTime.UtcNow.Add(UserManager.DefaultAccountLockoutTimeSpan);
                    user.AccessFailedCount = 0;
                    UserManager.Store.UpdateLockout(user);
                    return SignInStatus.LockedOut;
                }
                UserManager.Store.UpdateLockout(user);
            }
            return SignInStatus.Failure;
        }
    }

    public static class OwinContextExtensions
    {
        public static T Get<T>(this IOwinContext context)
        {
            return context.Get<T>(typeof(T).AssemblyQualifiedName);
        }

        public static IOwinContext Set<T>(this IOwinContext context, T value)
        {
            return context.Set(typeof(T).AssemblyQualifiedName, value);
        }

        public static TManager GetUserManager<TManager>(this IOwinContext context)
        {
            return context.Get<TManager>();
        }

        /// <summary>
        /// Stands in for app.CreatePerOwinContext: each request's context gets a T made by createCallback.
        /// </summary>
        public static void CreatePerOwinContext<T>(Func<IOwinContext, T> createCallback)
        {
            OwinContext.PerRequest.Add(context => context.Set(createCallback(context)));
        }
    }
}
