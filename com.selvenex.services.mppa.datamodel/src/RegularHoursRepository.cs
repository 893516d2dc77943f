/*
 * Forwards repository calls to the RegularHours set of the shared context, so adds and removes
 * only take effect once that context is saved by its owner. Lookup goes by primary key, and
 * per-user bulk removal is not supported.
 */
using com.selvenex.services.mppa.datamodel.Interfaces;
using System;
using System.Linq;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    public class RegularHoursRepository : IRepository<RegularHour>
    {
        MPPAEntities _db;
        public RegularHoursRepository(MPPAEntities db)
        {
            this._db = db;
        }
        public RegularHour Add(RegularHour entity)
        {
            var ret = _db.RegularHours.Add(entity);
            return ret;
        }

        public RegularHour Delete(RegularHour entity)
        {
            var ret = _db.RegularHours.Remove(entity);
            return ret;
        }

        /// <summary>
        /// Returns null when nothing has this key.
        /// </summary>
        public RegularHour Find(Guid id)
        {
            var ret = _db.RegularHours.Find(id);
            return ret;
        }

        /// <summary>
        /// The set is returned unenumerated, letting callers add filters to the query.
        /// </summary>
        public IQueryable<RegularHour> GetAll()
        {
            var ret = _db.RegularHours;
            return ret;
        }


        public void DeleteAll(Guid UserId)
        {
            throw new NotSupportedException();
        }
    }
}
