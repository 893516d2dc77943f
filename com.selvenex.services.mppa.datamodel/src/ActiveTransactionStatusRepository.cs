/*
 * Stages adds and removes of transaction active-status records on a caller-supplied Entity
 * Framework context, and exposes them for lookup and querying. Nothing here saves, so the caller
 * that owns the context must call SaveChanges.
 */
using com.selvenex.services.mppa.datamodel.Interfaces;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    public class ActiveTransactionStatusRepository : IRepository<TransactionActiveStatu>
    {
        private MPPAEntities _db;
        public ActiveTransactionStatusRepository(MPPAEntities db)
        {
            _db = db;
        }

        public TransactionActiveStatu Add(TransactionActiveStatu entity)
        {

            TransactionActiveStatu activeStatu = _db.TransactionActiveStatus.Add(entity);
            return activeStatu;
        }

        public TransactionActiveStatu Delete(TransactionActiveStatu entity)
        {
            TransactionActiveStatu activeStatu = _db.TransactionActiveStatus.Remove(entity);
            return activeStatu;
        }

        public void DeleteAll(Guid UserId)
        {
            // The user key is looked up as the Guid's string form; with no match, user is null and
            // the next line throws.
            AspNetUser user = _db.AspNetUsers.Find(UserId.ToString());

            _db.TransactionActiveStatus.RemoveRange(user.TransactionActiveStatus);
        }

        public TransactionActiveStatu Find(Guid guid)
        {
            
            // Returns null when no record has this key.
            TransactionActiveStatu activeStatu = _db.TransactionActiveStatus.Find(guid);
            return activeStatu;
        }

        public IQueryable<TransactionActiveStatu> GetAll()
        {
            // Returning the set itself lets callers compose queries that run on enumeration.
            DbSet<TransactionActiveStatu> actives = _db.TransactionActiveStatus;

            return actives;
        }
    }
}
