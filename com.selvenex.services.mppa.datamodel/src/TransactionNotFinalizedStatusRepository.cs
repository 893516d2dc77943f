/*
 * Manages status records for transactions that are not finalized, working through the context
 * given at construction. Single records are added, removed, found by key or queried. DeleteAll
 * instead reaches them through the owning user's navigation collection and removes that whole
 * collection in one call. Nothing here saves, so the context's owner has to commit the changes.
 */
using com.selvenex.services.mppa.datamodel.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    public class TransactionNotFinalizedStatusRepository : IRepository<TransactionNotFinalizedStatu>
    {
        private MPPAEntities _db;

        public TransactionNotFinalizedStatusRepository(MPPAEntities db)
        {
            _db = db;
        }

        public TransactionNotFinalizedStatu Add(TransactionNotFinalizedStatu entity)
        {
            var addedObj = _db.TransactionNotFinalizedStatus.Add(entity);
            return addedObj;
        }

        public TransactionNotFinalizedStatu Delete(TransactionNotFinalizedStatu entity)
        {
            var deletedObj = _db.TransactionNotFinalizedStatus.Remove(entity);
            return deletedObj;
        }

        public void DeleteAll(Guid UserId)
        {
            // The user is looked up by the GUID's text form, which is lowercase and hyphenated,
            // rather than by the GUID value.
            AspNetUser user = _db.AspNetUsers.Find(UserId.ToString());

            _db.TransactionNotFinalizedStatus.RemoveRange(user.TransactionNotFinalizedStatus);

        }

        public TransactionNotFinalizedStatu Find(Guid guid)
        {
            var transactionNotFinalizedStatus = _db.TransactionNotFinalizedStatus.Find(guid);
            return transactionNotFinalizedStatus;
        }

        public IQueryable<TransactionNotFinalizedStatu> GetAll()
        {
            var transactionNotFinalizedStati = _db.TransactionNotFinalizedStatus;
            return transactionNotFinalizedStati;
        }


    }
}
