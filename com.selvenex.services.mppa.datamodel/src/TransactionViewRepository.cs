/*
 * Internal repository over the TransactionViews set of the shared context. Single-row calls
 * forward to the set, and DeleteAll marks every row of one user for removal by matching a string
 * UserId column; changes stay pending until the context is saved elsewhere.
 */
using System;
using System.Linq;
using com.selvenex.services.mppa.datamodel.Interfaces;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    internal class TransactionViewRepository : IRepository<TransactionView>
    {
        MPPAEntities _db;

        public TransactionViewRepository(MPPAEntities db)
        {
            _db = db;
        }

        public TransactionView Add(TransactionView entity)
        {
            TransactionView ret = _db.TransactionViews.Add(entity);
            return ret;

        }

        public TransactionView Delete(TransactionView entity)
        {

            TransactionView ret = _db.TransactionViews.Remove(entity);
            return ret;

        }

        /// <summary>
        /// Key lookup through Find; null when nothing has this key.
        /// </summary>
        public TransactionView Find(Guid id)
        {
            var ret = _db.TransactionViews.Find(id);
            return ret;
        }

        public IQueryable<TransactionView> GetAll()
        {
            var ret = _db.TransactionViews;
            return ret;
        }


        /// <summary>
        /// Matches UserId against the id's hyphenated 36-character string form, so stored ids need
        /// that form to be found. When nothing matches, RemoveRange receives an empty sequence.
        /// </summary>
        public void DeleteAll(Guid UserId)
        {
            string userId = UserId.ToString();
            _db.TransactionViews.RemoveRange(_db.TransactionViews.Where(x => x.UserId == userId));
        }
    }
}
