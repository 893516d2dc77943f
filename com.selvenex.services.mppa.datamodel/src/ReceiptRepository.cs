/*
 * Forwards add, remove, key lookup and queries to the Receipts set of the shared context, leaving
 * saving to its owner. Get and GetAll both return that same set; per-user bulk removal is not
 * supported.
 */
using com.selvenex.services.mppa.datamodel.Interfaces;
using System;
using System.Linq;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    public class ReceiptRepository : IRepository<Receipt>
    {
        MPPAEntities _db;

        public ReceiptRepository(MPPAEntities db)
        {
            _db = db;
        }

        public Receipt Add(Receipt entity)
        {
            var ret = _db.Receipts.Add(entity);
            return ret;
        }

        public Receipt Delete(Receipt entity)
        {
            var ret = _db.Receipts.Remove(entity);
            return ret;
        }

        /// <summary>
        /// Returns null when no receipt has this key.
        /// </summary>
        public Receipt Find(Guid guid)
        {
            var ret = _db.Receipts.Find(guid);
            return ret;
        }

        /// <summary>
        /// Returns the same set as GetAll.
        /// </summary>
        public IQueryable<Receipt> Get()
        {
            return _db.Receipts;
        }

        public IQueryable<Receipt> GetAll()
        {
            var ret = _db.Receipts;
            return ret;
        }

        /// <summary>
        /// Throws NotSupportedException for receipts.
        /// </summary>
        public void DeleteAll(Guid UserId)
        {
            throw new NotSupportedException();
        }
    }
}
