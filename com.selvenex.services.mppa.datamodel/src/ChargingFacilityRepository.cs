/*
 * Gives add, remove, listing and key lookup over the ChargingFacilities set of a caller-supplied
 * context. Nothing is saved here, so staged changes reach the database only when the caller saves
 * that context.
 */
using System;
using System.Linq;
using com.selvenex.services.mppa.datamodel.Interfaces;
namespace com.selvenex.services.mppa.datamodel.Repositories
{
    public partial class ChargingFacilityRepository : IRepository<ChargingFacility>
    {
        private MPPAEntities _db;
        public ChargingFacilityRepository(MPPAEntities db)
        {
            _db = db;
        }

        /// <summary>
        /// Read-only listing; the returned query runs only when enumerated.
        /// </summary>
        public IQueryable<ChargingFacility> GetAll()
        {
            return _db.ChargingFacilities;
        }

        public ChargingFacility Add(ChargingFacility entity)
        {
            return _db.ChargingFacilities.Add(entity);
        }

        public ChargingFacility Delete(ChargingFacility entity)
        {
            return _db.ChargingFacilities.Remove(entity);
        }

        public void DeleteAll(Guid UserId)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Uses the set's key lookup, so a facility that was added but not yet saved is found too.
        /// An unknown Guid gives null.
        /// </summary>
        public ChargingFacility Find(Guid id)
        {
            return _db.ChargingFacilities.Find(id);
        }
    }
}
