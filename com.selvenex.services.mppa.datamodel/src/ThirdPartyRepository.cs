/*
 * Forwards repository calls to the ThirdParties set of the shared context without saving. Find
 * runs a query on the Guid property instead of a key lookup, and per-user bulk removal throws
 * NotSupportedException.
 */
using com.selvenex.services.mppa.datamodel.Interfaces;
using System;
using System.Linq;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    public class ThirdPartyRepository : IRepository<ThirdParty>
    {
        MPPAEntities _db;
        public ThirdPartyRepository(MPPAEntities db)
        {
            this._db = db;
        }

        public ThirdParty Add(ThirdParty entity)
        {
            ThirdParty ret = _db.ThirdParties.Add(entity);
            return ret;
        }

        public ThirdParty Delete(ThirdParty entity)
        {
            ThirdParty ret = _db.ThirdParties.Remove(entity);
            return ret;
        }

        /// <summary>
        /// Takes the first row whose Guid equals the id, or null when none does; with no ordering,
        /// which duplicate wins is not fixed.
        /// </summary>
        public ThirdParty Find(Guid id)
        {
            var ret = _db.ThirdParties.FirstOrDefault(p => p.Guid == id);
            return ret;

        }


        /// <summary>
        /// The set is returned unenumerated for callers to filter.
        /// </summary>
        public IQueryable<ThirdParty> GetAll()
        {
            return _db.ThirdParties;
        }

        public void DeleteAll(Guid UserId)
        {
            throw new NotSupportedException();
        }
    }
}
