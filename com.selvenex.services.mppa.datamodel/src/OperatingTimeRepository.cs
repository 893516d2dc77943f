/*
 * Wraps the context's OperatingTimes set so callers can add, remove and query operating times
 * through the common repository contract. Nothing here saves, so changes go only to the context
 * passed in. Lookup by GUID and per-user bulk deletion are not offered and throw
 * NotSupportedException.
 */
using com.selvenex.services.mppa.datamodel.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    public class OperatingTimeRepository : IRepository<OperatingTime>
    {

        private MPPAEntities _db;

        public OperatingTimeRepository(MPPAEntities db)
        {
            _db = db;
        }

        public OperatingTime Add(OperatingTime entity)
        {
            var addedTime = _db.OperatingTimes.Add(entity);
            return addedTime;
        }

        public OperatingTime Delete(OperatingTime entity)
        {
            var addedTime = _db.OperatingTimes.Remove(entity);
            return addedTime;
        }

        public void DeleteAll(Guid UserId)
        {
            throw new NotSupportedException();
        }

        public OperatingTime Find(Guid id)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns the set itself, so filters a caller adds are folded into the query before it
        /// runs.
        /// </summary>
        public IQueryable<OperatingTime> GetAll()
        {
            var operatingTimes = _db.OperatingTimes;
            return operatingTimes;
        }
    }
}
