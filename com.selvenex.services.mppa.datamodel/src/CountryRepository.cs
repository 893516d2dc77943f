/*
 * Exposes the Countries set of a caller-supplied context: listing as a deferred query, key lookup,
 * and add and remove calls that only stage changes until the caller saves.
 */
using System;
using System.Linq;
using com.selvenex.services.mppa.datamodel.Interfaces;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    public partial class CountryRepository : IRepository<Country>
    {
        private MPPAEntities _db;
        public CountryRepository(MPPAEntities db)
        {
            _db = db;
        }

        /// <summary>
        /// Read-only list; no add or remove is offered.
        /// </summary>
        public IQueryable<Country> GetAll()
        {
            return _db.Countries;
        }

        public Country Add(Country entity)
        {
            return _db.Countries.Add(entity);
        }

        public Country Delete(Country entity)
        {
            return _db.Countries.Remove(entity);
        }

        /// <summary>
        /// Throws for any Guid; countries are removed one at a time through Delete.
        /// </summary>
        public void DeleteAll(Guid UserId)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns null for an unknown key.
        /// </summary>
        public Country Find(Guid id)
        {
            return _db.Countries.Find(id);
        }
    }
}
