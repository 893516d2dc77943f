/*
 * Forwards repository calls to the Transactions set of the shared context, and DeleteAll reaches
 * one user's transactions through the AspNetUsers set and that user's Transactions collection. No
 * method saves.
 */
using System;
using System.Linq;
using com.selvenex.services.mppa.datamodel.Interfaces;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    public class TransactionRepository : IRepository<Transaction>
    {
        MPPAEntities _db;

        public TransactionRepository(MPPAEntities db)
        {
            _db = db;
        }

        public Transaction Add(Transaction entity)
        {
            Transaction ret = _db.Transactions.Add(entity);
            return ret;

        }

        public Transaction Delete(Transaction entity)
        {
            return _db.Transactions.Remove(entity);
        }

        /// <summary>
        /// Looks the user up by the id's string form and marks each transaction in its collection
        /// for removal; the user must exist, as its collection is read unchecked.
        /// </summary>
        public void DeleteAll(Guid UserId)
        {
            AspNetUser user = _db.AspNetUsers.Find(UserId.ToString());
            var ret = _db.Transactions.RemoveRange(user.Transactions);
        }

        /// <summary>
        /// Returns null when no transaction has this key.
        /// </summary>
        public Transaction Find(Guid guid)
        {
            return _db.Transactions.Find(guid);
        }


        public IQueryable<Transaction> GetAll()
        {
            return _db.Transactions;
        }

    }
}
