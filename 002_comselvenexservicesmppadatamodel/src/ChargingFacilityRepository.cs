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
    }
}
