/*
 * Wraps the ServiceStationMappings set of the caller's context: Add, Delete and DeleteAll only
 * stage changes, which reach the database when that context saves, while Find and GetAll read.
 * DeleteAll removes by station key, every mapping whose StationGuid matches.
 */
using com.selvenex.services.mppa.datamodel.Interfaces;
using System;
using System.Linq;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    public class ServiceStationMappingRepository : IRepository<ServiceStationMapping>
    {
        MPPAEntities _db;
        public ServiceStationMappingRepository(MPPAEntities db)
        {
            this._db = db;
        }
        public ServiceStationMapping Add(ServiceStationMapping entity)
        {

            var ret = _db.ServiceStationMappings.Add(entity);
            return ret;

        }

        public ServiceStationMapping Delete(ServiceStationMapping entity)
        {

            // Throws if the mapping is not tracked by this context.
            var ret = _db.ServiceStationMappings.Remove(entity);
            return ret;

        }

        /// <summary>
        /// Removes all mappings of one station. The query runs here, loading every matching row; if
        /// none match, nothing is removed. Rows go on save.
        /// </summary>
        public void DeleteAll(Guid StationGuid)
        {
            var data = _db.ServiceStationMappings.Where(a => a.StationGuid == StationGuid);
            _db.ServiceStationMappings.RemoveRange(data);
        }

        public IQueryable<ServiceStationMapping> GetAll()
        {
            var ret = _db.ServiceStationMappings;
            return ret;
        }

        public ServiceStationMapping Find(Guid id)
        {
            // Tracked entities are checked before the database; null when no mapping has this key.
            return _db.ServiceStationMappings.Find(id);
        }
    }
}
