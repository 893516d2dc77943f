/*
 * Internal repository over PaymentTransactions in the shared context. Single-row calls forward to
 * the set, while DeleteAll reaches a user's payments through the AspNetUsers set and that user's
 * PaymentTransactions collection; no method saves.
 */
using System;
using System.Linq;
using com.selvenex.services.mppa.datamodel.Interfaces;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    internal class PaymentTransactionRepository : IRepository<PaymentTransaction>
    {
        MPPAEntities _db;

        public PaymentTransactionRepository(MPPAEntities context)
        {
            this._db = context;
        }

        public PaymentTransaction Add(PaymentTransaction entity)
        {
            var ret = _db.PaymentTransactions.Add(entity);
            return ret;
        }

        public PaymentTransaction Delete(PaymentTransaction entity)
        {
            var ret = _db.PaymentTransactions.Remove(entity);
            return ret;
        }

        /// <summary>
        /// Finds the user by the id's string form, then marks each payment in its collection for
        /// removal; a user with this id must exist, since its collection is read without a check.
        /// </summary>
        public void DeleteAll(Guid UserId)
        {
            AspNetUser user = _db.AspNetUsers.Find(UserId.ToString());
            _db.PaymentTransactions.RemoveRange(user.PaymentTransactions);
        }

        public PaymentTransaction Find(Guid guid)
        {
            var ret = _db.PaymentTransactions.Find(guid);
            return ret;
        }

        public IQueryable<PaymentTransaction> GetAll()
        {
            var ret = _db.PaymentTransactions;
            return ret;
        }

    }
}
