/*
 * Repository over the TransactionCompletedStatus set of the shared context. Single-row calls
 * forward to the set, while DeleteAll reaches one user's rows through the AspNetUsers set and that
 * user's TransactionCompletedStatus collection; saving is left to whoever owns the context.
 */
using com.selvenex.services.mppa.datamodel.Interfaces;
using System;
using System.Linq;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    public class TransactionCompletedStatusRepository : IRepository<TransactionCompletedStatu>
    {
        MPPAEntities _db;

        public TransactionCompletedStatusRepository(MPPAEntities db)
        {
            _db = db;
        }

        public TransactionCompletedStatu Add(TransactionCompletedStatu entity)
        {
            var ret = _db.TransactionCompletedStatus.Add(entity);
            return ret;
        }

        public TransactionCompletedStatu Delete(TransactionCompletedStatu entity)
        {
            var ret = _db.TransactionCompletedStatus.Remove(entity);
            return ret;
        }

        /// <summary>
        /// Finds the user by the id's string form, then marks each row in its
        /// TransactionCompletedStatus collection for removal; a user with this id must exist, since
        /// the collection is read without a check.
        /// </summary>
        public void DeleteAll(Guid UserId)
        {
            AspNetUser user = _db.AspNetUsers.Find(UserId.ToString());
            _db.TransactionCompletedStatus.RemoveRange(user.TransactionCompletedStatus);
        }

        /// <summary>
        /// Key lookup; null when no row has this key.
        /// </summary>
        public TransactionCompletedStatu Find(Guid guid)
        {
            var ret = _db.TransactionCompletedStatus.Find(guid);
            return ret;
        }

        public IQueryable<TransactionCompletedStatu> GetAll()
        {
            var ret = _db.TransactionCompletedStatus;
            return ret;
        }

    }
}
