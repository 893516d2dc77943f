/*
 * Wraps the IMEIs set of the shared MPPAEntities context behind the generic repository interface,
 * and each working method forwards straight to that set. Nothing here saves: adds and removes stay
 * pending until whoever owns the context saves it.
 */
using com.selvenex.services.mppa.datamodel.Interfaces;
using System;
using System.Linq;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    public class ImeiRepository : IRepository<IMEI>
    {
        MPPAEntities _db;
        public ImeiRepository(MPPAEntities db)
        {
            this._db = db;
        }
        public IMEI Add(IMEI entity)
        {
          var ret = _db.IMEIs.Add(entity);
            return ret;
        }

        public IMEI Delete(IMEI entity)
        {
            var ret = _db.IMEIs.Remove(entity);
            return ret;
        }

        /// <summary>
        /// Key lookup through the set's Find, which gives null when no row has this key.
        /// </summary>
        public IMEI Find(Guid id)
        {
            var ret = _db.IMEIs.Find(id);
            return ret;
        }

        public IQueryable<IMEI> GetAll()
        {
            var ret = _db.IMEIs;
            return ret;
        }

        /// <summary>
        /// Per-user bulk removal is not offered for IMEI rows and throws NotSupportedException.
        /// </summary>
        public void DeleteAll(Guid UserId)
        {
            throw new NotSupportedException();
        }
    }
}
