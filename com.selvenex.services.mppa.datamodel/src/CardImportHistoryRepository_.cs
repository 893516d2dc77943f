/*
 * Records CardImportHistory entries in the CardImportHistories set of the supplied context, with
 * add, remove, key lookup and an open query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.selvenex.services.mppa.datamodel.Interfaces;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    public partial class CardImportHistoryRepository : IRepository<CardImportHistory>
    {
        private MPPAEntities _db;
        public CardImportHistoryRepository(MPPAEntities db)
        {
            _db = db;
        }

        public CardImportHistory Add(CardImportHistory entity)
        {
            return _db.CardImportHistories.Add(entity);
        }

        public CardImportHistory Delete(CardImportHistory entity)
        {
            return _db.CardImportHistories.Remove(entity);
        }

        public CardImportHistory Find(Guid id)
        {
            return _db.CardImportHistories.Find(id);
        }

        public IQueryable<CardImportHistory> GetAll()
        {
            // The IQueryable runs nothing yet; any filters and sorts that callers add are sent to
            // the database when it is enumerated.
            return _db.CardImportHistories;
        }

        public void DeleteAll(Guid UserId)
        {
            // Always throws NotSupportedException, so there is no bulk removal of import history.
            throw new NotSupportedException();
        }
    }
}
