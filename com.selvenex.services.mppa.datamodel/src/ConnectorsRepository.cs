/*
 * Wraps the Connectors set of a caller-supplied context with staged add and remove, key lookup and
 * a deferred listing. Bulk deletion by Guid is not offered and throws.
 */
using com.selvenex.services.mppa.datamodel.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    public partial class ConnectorsRepository : IRepository<Connector>
    {
        private MPPAEntities _db;
        public ConnectorsRepository(MPPAEntities _context)
        {
            _db = _context;
        }

        public Connector Add(Connector entity)
        {
            return _db.Connectors.Add(entity);
        }

        /// <summary>
        /// Only marks the entity for removal in the context; the database row stays until the
        /// caller calls SaveChanges.
        /// </summary>
        public Connector Delete(Connector entity)
        {
            return _db.Connectors.Remove(entity);
        }
        /// <summary>
        /// Key lookup on the shared context. Tracked entities are checked first, and null comes
        /// back when nothing matches.
        /// </summary>
        public Connector Find(Guid id)
        {
            return _db.Connectors.Find(id);
        }


        public IQueryable<Connector> GetAll()
        {
            return _db.Connectors;
        }

        public void DeleteAll(Guid UserId)
        {
            throw new NotSupportedException();
        }
    }
}
