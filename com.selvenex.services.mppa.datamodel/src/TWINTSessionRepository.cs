/*
 * Repository over the TWINTSessions set of the shared context: add, remove, key lookup and query
 * each forward to that set, and none of them saves, so changes wait until the context owner saves
 * it.
 */
using com.selvenex.services.mppa.datamodel.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    public class TWINTSessionRepository : IRepository<TWINTSession>
    {
        MPPAEntities _db;
        public TWINTSessionRepository(MPPAEntities db)
        {
            this._db = db;
        }
        public TWINTSession Add(TWINTSession entity)
        {
            var ret = _db.TWINTSessions.Add(entity);
            return ret;
        }

        public TWINTSession Delete(TWINTSession entity)
        {
            var ret = _db.TWINTSessions.Remove(entity);
            return ret;
        }

        public void DeleteAll(Guid SessionGuid)
        {
        }

        /// <summary>
        /// Key lookup through Find; null when nothing has this key.
        /// </summary>
        public TWINTSession Find(Guid guid)
        {
            var ret = _db.TWINTSessions.Find(guid);
            return ret;
        }

        /// <summary>
        /// Returns the set as an IQueryable so further filters stay in the query.
        /// </summary>
        public IQueryable<TWINTSession> GetAll()
        {
            var ret = _db.TWINTSessions;
            return ret;
        }
    }
}
