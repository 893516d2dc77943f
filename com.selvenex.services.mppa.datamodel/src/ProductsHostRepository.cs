/*
 * Forwards repository calls to the ProductsHosts set of the shared context, leaving saving to its
 * owner. Lookup by id is a query on the Guid property, and per-user bulk removal is not supported.
 */
using com.selvenex.services.mppa.datamodel.Interfaces;
using System;
using System.Linq;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    public class ProductsHostRepository: IRepository<ProductsHost>
    {
        MPPAEntities _db;

        public ProductsHostRepository(MPPAEntities db)
        {
            _db = db;
        }

        public ProductsHost Add(ProductsHost entity)
        {
            var ret = _db.ProductsHosts.Add(entity);
            return ret;

        }

        public ProductsHost Delete(ProductsHost entity)
        {
            var ret = _db.ProductsHosts.Remove(entity);
            return ret;

        }

        /// <summary>
        /// Filters on Guid and takes the first hit, returning null when none matches; without
        /// ordering, the chosen row among duplicates is not fixed.
        /// </summary>
        public ProductsHost Find(Guid id)
        {
            var ret =  _db.ProductsHosts.Where(x=> x.Guid == id).FirstOrDefault();
            return ret;
        }

        public IQueryable<ProductsHost> GetAll()
        {
            var ret = _db.ProductsHosts;
            return ret;
        }

        /// <summary>
        /// Throws for this entity.
        /// </summary>
        public void DeleteAll(Guid UserId)
        {
            throw new NotSupportedException();
        }
    }
}
