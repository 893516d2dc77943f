/*
 * Internal repository forwarding add, remove, key lookup and query calls to the ProductPumpLinks
 * set of the shared context. Changes stay pending until that context is saved elsewhere; per-user
 * bulk removal is not supported.
 */
using com.selvenex.services.mppa.datamodel.Interfaces;
using System;
using System.Linq;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    internal class ProductPumpRepository : IRepository<ProductPumpLink>
    {
        MPPAEntities _db;

        public ProductPumpRepository(MPPAEntities db)
        {
            _db = db;
        }

        public ProductPumpLink Add(ProductPumpLink entity)
        {
            var ret = _db.ProductPumpLinks.Add(entity);
            return ret;
        }

        public ProductPumpLink Delete(ProductPumpLink entity)
        {
            var ret = _db.ProductPumpLinks.Remove(entity);
            return ret;
        }

        /// <summary>
        /// Key lookup through Find; null when nothing matches.
        /// </summary>
        public ProductPumpLink Find(Guid guid)
        {
            var ret = _db.ProductPumpLinks.Find(guid);
            return ret;
        }

        /// <summary>
        /// Returned unenumerated so callers can add filters to the query.
        /// </summary>
        public IQueryable<ProductPumpLink> GetAll()
        {
            var ret = _db.ProductPumpLinks;
            return ret;
        }


        public void DeleteAll(Guid UserId)
        {
            throw new NotSupportedException();
        }
    }
}
