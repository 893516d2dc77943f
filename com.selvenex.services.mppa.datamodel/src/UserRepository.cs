/*
 * Repository over the AspNetUsers set of the shared context, forwarding add, remove and query
 * calls without saving. Users are keyed by string, so Find compares Id with the Guid's string
 * form; per-user bulk removal throws.
 */
using com.selvenex.services.mppa.datamodel.Interfaces;
using System;
using System.Linq;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    public class UserRepository : IRepository<AspNetUser>
    {
        MPPAEntities _db;

        public UserRepository(MPPAEntities db)
        {
            _db = db;
        }

        public AspNetUser Add(AspNetUser entity)
        {
            var ret = _db.AspNetUsers.Add(entity);
            return ret;
        }

        public AspNetUser Delete(AspNetUser entity)
        {
            var ret = _db.AspNetUsers.Remove(entity);
            return ret;
        }

        /// <summary>
        /// Compares Id with the hyphenated 36-character form of the Guid, so a user stored under an
        /// Id in another format is not found and null comes back.
        /// </summary>
        public AspNetUser Find(Guid id)
        {
            var ret = _db.AspNetUsers.Where(x => x.Id == id.ToString()).FirstOrDefault();
            return ret;
        }

        public IQueryable<AspNetUser> GetAll()
        {
            var ret = _db.AspNetUsers;
            return ret;
        }

        /// <summary>
        /// Removing all of a user's users is not supported and throws.
        /// </summary>
        public void DeleteAll(Guid UserId)
        {
            throw new NotSupportedException();
        }
    }
}
