/*
 * Internal repository over the Pumps set of the shared context; each working method forwards to
 * that set and nothing is saved here. Bulk removal by user throws.
 */
using System;
using System.Linq;
using com.selvenex.services.mppa.datamodel.Interfaces;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    internal class PumpRepository : IRepository<Pump>
    {
        MPPAEntities _db;

        public PumpRepository(MPPAEntities db)
        {
            _db = db;
        }

        public Pump Add(Pump entity)
        {
            var ret = _db.Pumps.Add(entity);
            return ret;

        }

        public Pump Delete(Pump entity)
        {
            var ret = _db.Pumps.Remove(entity);
            return ret;

        }

        /// <summary>
        /// Key lookup; null when no pump has this key.
        /// </summary>
        public Pump Find(Guid guid)
        {
            var ret = _db.Pumps.Find(guid);
            return ret;
        }

        /// <summary>
        /// Returned as an unenumerated IQueryable for callers to filter.
        /// </summary>
        public IQueryable<Pump> GetAll()
        {
            var ret = _db.Pumps;
            return ret;
        }


        public void DeleteAll(Guid UserId)
        {
            throw new NotSupportedException();
        }
    }
}
