using com.selvenex.services.mppa.datamodel.Interfaces;
using System.Linq;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    /// <summary>
    /// Read-only: offers only GetAll, so this view is never changed through here.
    /// </summary>
    public class MixedTransactionsViewRepository : IRepository<MixedTransactionsView>
    {
        MPPAEntities _db;
        public MixedTransactionsViewRepository(MPPAEntities db)
        {
            this._db = db;
        }

        public IQueryable<MixedTransactionsView> GetAll()
        {
            var ret = _db.MixedTransactionsViews;
            return ret;
        }
    }
}
