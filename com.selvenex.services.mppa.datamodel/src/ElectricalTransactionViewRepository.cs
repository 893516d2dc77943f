/*
 * Exposes the ElectricalTransactionsViews set of the supplied context through the same IRepository
 * contract as the other sets, including bulk removal by Guid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.selvenex.services.mppa.datamodel.Interfaces;
namespace com.selvenex.services.mppa.datamodel.Repositories
{
    public class ElectricalTransactionViewRepository:IRepository<ElectricalTransactionsView>
    {
        private MPPAEntities _db;

        public ElectricalTransactionViewRepository(MPPAEntities db)
        {
            _db = db;
        }

        public ElectricalTransactionsView Add(ElectricalTransactionsView entity)
        {
            return _db.ElectricalTransactionsViews.Add(entity);
        }

        public ElectricalTransactionsView Delete(ElectricalTransactionsView entity)
        {
            return _db.ElectricalTransactionsViews.Remove(entity);
        }
        public void DeleteAll(Guid transactionGuid)
        {
            // Rows whose Guid equals the argument are staged for removal; when none match, the set
            // is unchanged.
            var ElectricalTransactions = _db.ElectricalTransactionsViews.Where(x => x.Guid == transactionGuid);
            _db.ElectricalTransactionsViews.RemoveRange(ElectricalTransactions);
        }
        public ElectricalTransactionsView Find(Guid guid)
        {
            // Find checks tracked entities first and then the database, and it returns null if the
            // key is absent.
            return _db.ElectricalTransactionsViews.Find(guid);
        }
        public IQueryable<ElectricalTransactionsView> GetAll()
        {
            // Callers get a deferred query that runs nothing until it is enumerated, so any
            // filtering and paging they add happens in the database.
            return _db.ElectricalTransactionsViews;
        }
    }
}
