/*
 * Gives repository access to the MandatorProductLinks set of the shared context, forwarding adds,
 * removes and queries to it without saving. Find runs a query on the Guid property rather than
 * using key-based Find.
 */
using com.selvenex.services.mppa.datamodel.Interfaces;
using System;
using System.Linq;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    public class MandatorProductRepository : IRepository<MandatorProductLink>
    {
        MPPAEntities _db;

        public MandatorProductRepository(MPPAEntities db)
        {
            _db = db;
        }

        public MandatorProductLink Add(MandatorProductLink entity)
        {
            var ret = _db.MandatorProductLinks.Add(entity);
            return ret;
        }

        public MandatorProductLink Delete(MandatorProductLink entity)
        {
            var ret = _db.MandatorProductLinks.Remove(entity);
            return ret;
        }

        public MandatorProductLink Find(Guid id)
        {
            // Filters on Guid and takes the first match, so null comes back when none exists; with
            // no ordering, which row wins among duplicates is not fixed.
            var ret = _db.MandatorProductLinks.Where(x => x.Guid == id).FirstOrDefault();
            return ret;
        }

        public IQueryable<MandatorProductLink> GetAll()
        {
            var ret = _db.MandatorProductLinks;
            return ret;
        }

        /// <summary>
        /// Per-user bulk removal is not supported here and throws.
        /// </summary>
        public void DeleteAll(Guid UserId)
        {
            throw new NotSupportedException();
        }
    }
}
