/*
 * Repository over the TransactionActiveStatus set of the shared context. Single-row calls forward
 * to the set, Find queries the Guid property, and DeleteAll marks all rows of one user for removal
 * by comparing a string column; nothing here saves.
 */
using com.selvenex.services.mppa.datamodel.Interfaces;
using System;
using System.Linq;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    public class TransactionActiveStatusRepository : IRepository<TransactionActiveStatu>
    {
        MPPAEntities _db;
        public TransactionActiveStatusRepository(MPPAEntities db)
        {
            this._db = db;
        }
        public TransactionActiveStatu Add(TransactionActiveStatu entity)
        {
            var ret = _db.TransactionActiveStatus.Add(entity);
            return ret;
        }

        public TransactionActiveStatu Delete(TransactionActiveStatu entity)
        {
            var ret = _db.TransactionActiveStatus.Remove(entity);
            return ret;
        }

        /// <summary>
        /// Filters on Guid and takes the first match, null when none; without ordering, which
        /// duplicate is returned is not fixed.
        /// </summary>
        public TransactionActiveStatu Find(Guid id)
        {
            var ret = _db.TransactionActiveStatus.Where(x => x.Guid == id).FirstOrDefault();
            return ret;
        }

        public IQueryable<TransactionActiveStatu> GetAll()
        {
            var ret = _db.TransactionActiveStatus;
            return ret;
        }

        /// <summary>
        /// Compares UserId with the id's hyphenated 36-character string form, so stored ids must
        /// use that form to match. No matches gives RemoveRange an empty sequence and marks
        /// nothing.
        /// </summary>
        public void DeleteAll(Guid UserId)
        {
            string userId = UserId.ToString();
            _db.TransactionActiveStatus.RemoveRange(_db.TransactionActiveStatus.Where(x => x.UserId == userId));
        }
    }
}
