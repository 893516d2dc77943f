/*
 * Repository over the Mandators set of the shared context, visible only inside this assembly
 * because the class is internal. Each working method forwards to the set, and saving is left to
 * the context owner.
 */
using System;
using System.Linq;
using com.selvenex.services.mppa.datamodel.Interfaces;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    internal class MandatorRepository : IRepository<Mandator>
    {
        MPPAEntities _db;

        public MandatorRepository(MPPAEntities _context)
        {
            this._db = _context;
        }

        public Mandator Add(Mandator entity)
        {
            Mandator ret = _db.Mandators.Add(entity);
            return ret;

        }

        public Mandator Delete(Mandator entity)
        {
            return _db.Mandators.Remove(entity);
        }

        /// <summary>
        /// Key lookup; null when no Mandator has this key.
        /// </summary>
        public Mandator Find(Guid guid)
        {
            return _db.Mandators.Find(guid);
        }

        public IQueryable<Mandator> GetAll()
        {
            var ret = _db.Mandators;
            return ret;
        }


        /// <summary>
        /// Per-user bulk removal throws for Mandator rows.
        /// </summary>
        public void DeleteAll(Guid UserId)
        {
            throw new NotSupportedException();
        }
    }
}
