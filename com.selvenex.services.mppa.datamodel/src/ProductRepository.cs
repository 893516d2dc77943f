/*
 * Internal repository over the Products set of the shared context, forwarding each working call to
 * that set without saving. Per-user bulk removal throws NotSupportedException.
 */
using System;
using System.Linq;
using com.selvenex.services.mppa.datamodel.Interfaces;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    internal class ProductRepository : IRepository<Product>
    {
        MPPAEntities _db;

        public ProductRepository(MPPAEntities db)
        {
            _db = db;
        }

        public Product Add(Product entity)
        {
            var ret = _db.Products.Add(entity);
            return ret;
        }

        public Product Delete(Product entity)
        {
            var ret = _db.Products.Remove(entity);
            return ret;
        }

        /// <summary>
        /// Returns null when no product has this key.
        /// </summary>
        public Product Find(Guid guid)
        {
            var ret = _db.Products.Find(guid);
            return ret;
        }

        /// <summary>
        /// The set comes back as an IQueryable, so callers compose filters before enumeration.
        /// </summary>
        public IQueryable<Product> GetAll()
        {
            var ret = _db.Products;
            return ret;
        }


        public void DeleteAll(Guid UserId)
        {
            throw new NotSupportedException();
        }
    }
}
