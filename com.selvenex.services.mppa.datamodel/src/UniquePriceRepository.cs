/*
 * Repository over the UniquePrices set of the shared context. Single-row calls forward to the set,
 * Find queries the Guid property, and DeleteAll marks all prices of one user for removal; nothing
 * is saved here.
 */
using com.selvenex.services.mppa.datamodel.Interfaces;
using System;
using System.Linq;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    public class UniquePriceRepository : IRepository<UniquePrice>
    {
        MPPAEntities _db;

        public UniquePriceRepository(MPPAEntities db)
        {
            _db = db;
        }

        public UniquePrice Add(UniquePrice entity)
        {
            var ret = _db.UniquePrices.Add(entity);
            return ret;

        }

        public UniquePrice Delete(UniquePrice entity)
        {
            var ret = _db.UniquePrices.Remove(entity);
            return ret;

        }

        /// <summary>
        /// Builds a query for rows whose UserId equals the id's string form and passes it to
        /// RemoveRange, which marks each match; no matches means nothing is marked.
        /// </summary>
        public void DeleteAll(Guid UserId)
        {
            var data = _db.UniquePrices.Where(p => p.UserId == UserId.ToString());
            _db.UniquePrices.RemoveRange(data);
        }

        /// <summary>
        /// Filters on Guid and takes the first hit, null when none; which duplicate wins is not
        /// fixed without ordering.
        /// </summary>
        public UniquePrice Find(Guid id)
        {
            var ret = _db.UniquePrices.Where(x => x.Guid == id).FirstOrDefault();
            return ret;
        }

        public IQueryable<UniquePrice> GetAll()
        {
            var ret = _db.UniquePrices;
            return ret;
        }

    }
}
