/*
 * Repository over the RefreshAuthorizations set of the shared context. Each working method
 * forwards to that set, and changes stay pending until the context is saved elsewhere. Get and
 * GetAll return the same unenumerated set, and per-user bulk removal throws.
 */
using com.selvenex.services.mppa.datamodel.Interfaces;
using System;
using System.Linq;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    public class RefreshAuthorizationRepository : IRepository<RefreshAuthorization>
    {
        MPPAEntities _db;
        public RefreshAuthorizationRepository(MPPAEntities db)
        {
            this._db = db;
        }
        public RefreshAuthorization Add(RefreshAuthorization entity)
        {
            var ret = _db.RefreshAuthorizations.Add(entity);
            return ret;
        }

        public RefreshAuthorization Delete(RefreshAuthorization entity)
        {
            var ret = _db.RefreshAuthorizations.Remove(entity);
            return ret;
        }

        /// <summary>
        /// Key lookup through Find; null when no row has this key.
        /// </summary>
        public RefreshAuthorization Find(Guid guid)
        {
            var ret = _db.RefreshAuthorizations.Find(guid);
            return ret;
        }

        /// <summary>
        /// Identical to GetAll: both give back the set itself as an IQueryable.
        /// </summary>
        public IQueryable<RefreshAuthorization> Get()
        {
            return _db.RefreshAuthorizations;
        }

        public IQueryable<RefreshAuthorization> GetAll()
        {
            var ret = _db.RefreshAuthorizations;
            return ret;
        }

        /// <summary>
        /// Not supported for this entity.
        /// </summary>
        public void DeleteAll(Guid UserId)
        {
            throw new NotSupportedException();
        }
    }
}
