using System.Linq;
using com.selvenex.services.mppa.datamodel.Interfaces;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    public partial class CountryRepository : IRepository<Country>
    {
        private MPPAEntities _db;
        public CountryRepository(MPPAEntities db)
        {
            _db = db;
        }

        /// <summary>
        /// Read-only list; no add or remove is offered.
        /// </summary>
        public IQueryable<Country> GetAll()
        {
            return _db.Countries;
        }
    }
}
