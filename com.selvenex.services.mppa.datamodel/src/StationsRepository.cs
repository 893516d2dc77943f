/*
 * Internal repository forwarding add, remove, key lookup and query calls to the Stations set of
 * the shared context. Saving is left to whoever owns that context; per-user bulk removal throws.
 */
using System;
using System.Linq;
using com.selvenex.services.mppa.datamodel.Interfaces;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    internal class StationsRepository : IRepository<Station>
    {
        MPPAEntities _db;

        public StationsRepository(MPPAEntities db)
        {
            _db = db;
        }

        public Station Add(Station entity)
        {
            var ret = _db.Stations.Add(entity);
            return ret;

        }

        public Station Delete(Station entity)
        {
            var ret = _db.Stations.Remove(entity);
            return ret;

        }

        /// <summary>
        /// Returns null when no station has this key.
        /// </summary>
        public Station Find(Guid guid)
        {
            var ret = _db.Stations.Find(guid);
            return ret;
        }

        /// <summary>
        /// The set itself, unenumerated, for callers to filter.
        /// </summary>
        public IQueryable<Station> GetAll()
        {
            var ret = _db.Stations;
            return ret;
        }


        public void DeleteAll(Guid UserId)
        {
            throw new NotSupportedException();
        }
    }
}
