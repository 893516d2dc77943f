/*
 * Wraps the AspNetUsers set of the supplied MPPAEntities context; users are looked up by a string
 * key built from a Guid, and bulk deletion is refused.
 */
using com.selvenex.services.mppa.datamodel.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    public partial class AspNetUserRepository : IRepository<AspNetUser>
    {
        private MPPAEntities _db;
        public AspNetUserRepository(MPPAEntities _context)
        {
            _db = _context;
        }

        public AspNetUser Add(AspNetUser entity)
        {
            return _db.AspNetUsers.Add(entity);
        }

        public AspNetUser Delete(AspNetUser entity)
        {
            return _db.AspNetUsers.Remove(entity);
        }

        public AspNetUser Find(Guid id)
        {
            // The key is the Guid's default "D" text, for example
            // 0f8fad5b-d9cb-469f-a165-70867728950e; null comes back when no user has that key.
            return _db.AspNetUsers.Find(id.ToString());
        }

        public IQueryable<AspNetUser> GetAll()
        {
            return _db.AspNetUsers;
        }

        public void DeleteAll(Guid UserId)
        {
            // Always throws NotSupportedException.
            throw new NotSupportedException();
        }
    }
}
