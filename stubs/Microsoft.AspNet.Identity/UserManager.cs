// Stands in for Microsoft.AspNet.Identity's UserManager<TUser> and its Find extension (package
// Microsoft.AspNet.Identity.Core): find a user by name and check a password against the stored hash
// in Identity's v2 format, which UserClass.HashPassword also writes (base64 of a zero byte, a 16-byte
// salt and a 32-byte PBKDF2 HMAC-SHA1 key of 1000 rounds).
using System;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Microsoft.AspNet.Identity.EntityFramework;

namespace Microsoft.AspNet.Identity
{
    public class UserManager<TUser> where TUser : IdentityUser
    {
        public UserManager(UserStore<TUser> store)
        {
            Store = store;
            DefaultAccountLockoutTimeSpan = TimeSpan.FromMinutes(5);
        }

        public UserStore<TUser> Store { get; private set; }
        public int MaxFailedAccessAttemptsBeforeLockout { get; set; }
        public TimeSpan DefaultAccountLockoutTimeSpan { get; set; }

        public Task<TUser> FindByNameAsync(string userName)
        {
            return Task.FromResult(Store.FindByName(userName));
        }

        public Task<bool> CheckPasswordAsync(TUser user, string password)
        {
            return Task.FromResult(user != null && VerifyHashedPassword(user.PasswordHash, password));
        }

        private static bool VerifyHashedPassword(string hashedPassword, string password)
        {
            if (hashedPassword == null || password == null) return false;
            byte[] stored;
            try
            {
                stored = Convert.FromBase64String(hashedPassword);
            }
            catch (FormatException)
            {
                return false;
            }
            if (stored.Length != 1 + 16 + 32 || stored[0] != 0) return false;

            byte[] salt = new byte[16];
            Buffer.BlockCopy(stored, 1, salt, 0, 16);
            byte[] key;
            using (var deriveBytes = new Rfc2898DeriveBytes(password, salt, 1000))
            {
                key = deriveBytes.GetBytes(32);
            }
            int difference = 0;
            for (int i = 0; i < 32; i++) difference |= key[i] ^ stored[1 + 16 + i];
            return difference == 0;
        }
    }

    public static class UserManagerExtensions
    {
        /// <summary>The user when the name and password match, else null.</summary>
        public static TUser Find<TUser>(this UserManager<TUser> manager, string userName, string password) where TUser : IdentityUser
        {
            TUser user = manager.FindByNameAsync(userName).Result;
            return manager.CheckPasswordAsync(user, password).Result ? user : null;
        }
    }

    public static class IdentityExtensions
    {
        /// <summary>The value of the identity's name claim.</summary>
        public static string GetUserName(this System.Security.Principal.IIdentity identity)
        {
            var claimsIdentity = identity as System.Security.Claims.ClaimsIdentity;
            return claimsIdentity == null ? null : claimsIdentity.FindFirst(claimsIdentity.NameClaimType)?.Value;
        }
    }
}
