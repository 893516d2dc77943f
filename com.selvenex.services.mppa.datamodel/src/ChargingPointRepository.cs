/*
 * Wraps the ChargingPoints set of the supplied context for adding, removing, key lookup and
 * querying charging points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.selvenex.services.mppa.datamodel.Interfaces;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    public class ChargingPointRepository : IRepository<ChargingPoint>
    {
        private MPPAEntities _db;
        public ChargingPointRepository(MPPAEntities db)
        {
            _db = db;
        }

        public ChargingPoint Add(ChargingPoint entity)
        {
            return _db.ChargingPoints.Add(entity);
        }

        public ChargingPoint Delete(ChargingPoint entity)
        {
            return _db.ChargingPoints.Remove(entity);
        }

        public void DeleteAll(Guid chargingPointGuid)
        {
            // Filtering on the Guid column removes every charging point that holds that value,
            // possibly none; the removal is only staged and needs a later save on the context to
            // take effect.
            var chargingpoints = _db.ChargingPoints.Where(x => x.Guid == chargingPointGuid);
            _db.ChargingPoints.RemoveRange(chargingpoints);
        }

        public ChargingPoint Find(Guid guid)
        {
            // Find returns null when no charging point has the key.
            return _db.ChargingPoints.Find(guid);
        }

        public IQueryable<ChargingPoint> GetAll()
        {
            return _db.ChargingPoints;
        }
    }
}
