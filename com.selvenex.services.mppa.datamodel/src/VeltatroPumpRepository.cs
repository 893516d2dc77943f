/*
 * Wraps the VeltatroPumps set of a caller-supplied context with staged add and remove, key lookup
 * and a deferred listing. Bulk deletion by Guid throws NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.selvenex.services.mppa.datamodel.Interfaces;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    internal partial class VeltatroPumpRepository : IRepository<VeltatroPump>
    {
        /// <summary>
        /// Internal, so usable only inside this assembly. Changes are staged on the shared context
        /// until the caller saves.
        /// </summary>
        private MPPAEntities _db;
        public VeltatroPumpRepository(MPPAEntities db)
        {
            _db = db;
        }

        public IQueryable<VeltatroPump> GetAll()
        {
            return _db.VeltatroPumps;
        }

        public VeltatroPump Add(VeltatroPump entity)
        {
            return _db.VeltatroPumps.Add(entity);
        }

        public VeltatroPump Delete(VeltatroPump entity)
        {
            return _db.VeltatroPumps.Remove(entity);
        }

        /// <summary>
        /// Uses the set's key lookup, so a pump added to the context but not yet saved is found
        /// before any database query. Null comes back for an unknown key.
        /// </summary>
        public VeltatroPump Find(Guid guid)
        {
            return _db.VeltatroPumps.Find(guid);
        }

        public void DeleteAll(Guid UserId)
        {
            throw new NotSupportedException();
        }
    }
}
