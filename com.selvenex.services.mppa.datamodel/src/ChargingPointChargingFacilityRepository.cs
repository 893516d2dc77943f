/*
 * Stages additions and removals of charging point to facility links on a caller-supplied context
 * and exposes the link set as a query. Neither lookup by Guid nor bulk deletion is supported, so
 * links are found by filtering GetAll and removed one by one through Delete.
 */
using System;
using System.Linq;
using com.selvenex.services.mppa.datamodel.Interfaces;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    public partial class ChargingPointChargingFacilityRepository : IRepository<ChargingPointChargingFacility>
    {
        private MPPAEntities _db;
        public ChargingPointChargingFacilityRepository(MPPAEntities db)
        {
            _db = db;
        }

        /// <summary>
        /// Only listing is offered. Filters the caller applies are translated into the database
        /// query.
        /// </summary>
        public IQueryable<ChargingPointChargingFacility> GetAll()
        {
            return _db.ChargingPointChargingFacilities;
        }

        public ChargingPointChargingFacility Add(ChargingPointChargingFacility entity)
        {
            return _db.ChargingPointChargingFacilities.Add(entity);
        }

        public ChargingPointChargingFacility Delete(ChargingPointChargingFacility entity)
        {
            return _db.ChargingPointChargingFacilities.Remove(entity);
        }

        public void DeleteAll(Guid UserId)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Throws for any Guid; to locate a link, filter the query from GetAll instead.
        /// </summary>
        public ChargingPointChargingFacility Find(Guid id)
        {
            throw new NotSupportedException();
        }
    }
}
