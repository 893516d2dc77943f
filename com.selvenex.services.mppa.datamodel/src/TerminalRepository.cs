/*
 * Internal repository over the Terminals set of the shared context; each working method forwards
 * to that set and changes stay pending until the context is saved elsewhere. Per-user bulk removal
 * is not supported.
 */
using System;
using System.Linq;
using com.selvenex.services.mppa.datamodel.Interfaces;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    internal class TerminalRepository : IRepository<Terminal>
    {
        MPPAEntities _db;

        public TerminalRepository(MPPAEntities db)
        {
            _db = db;
        }

        public Terminal Add(Terminal entity)
        {
            Terminal ret = _db.Terminals.Add(entity);
            return ret;

        }

        public Terminal Delete(Terminal entity)
        {

            Terminal ret = _db.Terminals.Remove(entity);
            return ret;

        }

        /// <summary>
        /// Returns null when no terminal has this key.
        /// </summary>
        public Terminal Find(Guid guid)
        {
            var ret = _db.Terminals.Find(guid);
            return ret;
        }

        /// <summary>
        /// Returned unenumerated so callers can add filters.
        /// </summary>
        public IQueryable<Terminal> GetAll()
        {
            var ret = _db.Terminals;
            return ret;
        }


        public void DeleteAll(Guid UserId)
        {
            throw new NotSupportedException();
        }
    }
}
