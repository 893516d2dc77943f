/*
 * Wraps the Hosts set of the supplied context; hosts are found by their Guid column, and bulk
 * deletion is refused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.selvenex.services.mppa.datamodel.Interfaces;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    public partial class HostRepository : IRepository<Host>
    {
        private MPPAEntities _db;
        public HostRepository(MPPAEntities db)
        {
            _db = db;
        }
        public Host Add(Host entity)
        {
            return _db.Hosts.Add(entity);
        }

        public Host Delete(Host entity)
        {
            return _db.Hosts.Remove(entity);
        }

        public Host Find(Guid id)
        {
            // The lookup always queries the database, so unsaved hosts are missed, and
            // FirstOrDefault returns null when no host matches.
            return _db.Hosts.Where(x => x.Guid == id).FirstOrDefault();
        }

        public IQueryable<Host> GetAll()
        {
            return _db.Hosts;
        }

        public void DeleteAll(Guid UserId)
        {
            // Always throws NotSupportedException.
            throw new NotSupportedException();
        }
    }
}
