/*
 * Wraps the AspNetRoles set of the supplied MPPAEntities context for adding, removing, key lookup
 * and open-ended querying; bulk deletion is not offered.
 */
using com.selvenex.services.mppa.datamodel.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;


namespace com.selvenex.services.mppa.datamodel.Repositories
{
    public partial class AspNetRoleRepository : IRepository<AspNetRole>
    {
        private MPPAEntities _db;
        public AspNetRoleRepository(MPPAEntities _context)
        {
            _db = _context;
        }

        public AspNetRole Add(AspNetRole entity)
        {
            return _db.AspNetRoles.Add(entity);
        }

        public AspNetRole Delete(AspNetRole entity)
        {
            return _db.AspNetRoles.Remove(entity);
        }

        public AspNetRole Find(Guid id)
        {
            // Find takes the key value as given and returns null when no role has it.
            return _db.AspNetRoles.Find(id);
        }

        public IQueryable<AspNetRole> GetAll()
        {
            return _db.AspNetRoles;
        }

        public void DeleteAll(Guid UserId)
        {
            // Always throws NotSupportedException, so callers remove roles one at a time through
            // Delete.
            throw new NotSupportedException();
        }
    }
}
