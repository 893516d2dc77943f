/*
 * Wraps the Currencies set of a caller-supplied context with staged add and remove and a deferred
 * listing. Neither key lookup nor bulk deletion is supported, and both throw
 * NotSupportedException.
 */
using System;
using System.Linq;
using com.selvenex.services.mppa.datamodel.Interfaces;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    public partial class CurrencyRepository : IRepository<Currency>
    {
        private MPPAEntities _db;
        public CurrencyRepository(MPPAEntities db)
        {
            _db = db;
        }

        /// <summary>
        /// Read-only list; the query runs when enumerated.
        /// </summary>
        public IQueryable<Currency> GetAll()
        {
            return _db.Currencies;
        }

        public Currency Add(Currency entity)
        {
            return _db.Currencies.Add(entity);
        }

        public Currency Delete(Currency entity)
        {
            return _db.Currencies.Remove(entity);
        }

        public void DeleteAll(Guid UserId)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Throws for any Guid, so a currency is located by filtering the query that GetAll
        /// returns.
        /// </summary>
        public Currency Find(Guid id)
        {
            throw new NotSupportedException();
        }
    }
}
