// Stands in for Microsoft.AspNet.Identity.EntityFramework's IdentityUser and UserStore<TUser> (package
// Microsoft.AspNet.Identity.EntityFramework): a user row of the AspNetUsers table, read and updated
// with parameterized SQL through the DbContext given (or, as Identity does by default, one on the
// connection string "DefaultConnection").
using System;
using System.Data.Entity;
using System.Linq;

namespace Microsoft.AspNet.Identity.EntityFramework
{
    public class IdentityUser
    {
        public string Id { get; set; }
        public string UserName { get; set; }
        public string PasswordHash { get; set; }
        public int AccessFailedCount { get; set; }
        public DateTime? LockoutEndDateUtc { get; set; }
    }

    public class UserStore<TUser> where TUser : IdentityUser
    {
        private readonly DbContext _context;

        public UserStore() : this(new IdentityDbContext())
        {
        }

        public UserStore(DbContext context)
        {
            _context = context;
        }

        /// <summary>The user whose name matches, letter case aside, or null.</summary>
        public TUser FindByName(string userName)
        {
            return _context.Database.SqlQuery<TUser>(
                "SELECT \"Id\", \"UserName\", \"PasswordHash\", \"AccessFailedCount\", \"LockoutEndDateUtc\" " +
                "FROM \"AspNetUsers\" WHERE lower(\"UserName\") = lower({0})", userName).FirstOrDefault();
        }

        /// <summary>Writes the lockout fields, the only ones this stand-in changes.</summary>
        public void UpdateLockout(TUser user)
        {
            _context.Database.ExecuteSqlCommand(
                "UPDATE \"AspNetUsers\" SET \"AccessFailedCount\" = {0}, \"LockoutEndDateUtc\" = {1} WHERE \"Id\" = {2}",
                user.AccessFailedCount, user.LockoutEndDateUtc, user.Id);
        }
    }

    internal class IdentityDbContext : DbContext
    {
        static IdentityDbContext()
        {
            Database.SetInitializer<IdentityDbContext>(null);
        }

        public IdentityDbContext() : base("name=DefaultConnection")
        {
        }
    }
}
