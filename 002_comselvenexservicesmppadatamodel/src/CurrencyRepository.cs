using System.Linq;
using com.selvenex.services.mppa.datamodel.Interfaces;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    public partial class CurrencyRepository : IRepository<Currency>
    {
        private MPPAEntities _db;
        public CurrencyRepository(MPPAEntities db)
        {
            _db = db;
        }

        /// <summary>
        /// Read-only list; the query runs when enumerated.
        /// </summary>
        public IQueryable<Currency> GetAll()
        {
            return _db.Currencies;
        }
    }
}
