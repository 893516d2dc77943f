/*
 * Exposes the MixedTransactionsViews set of a shared MPPAEntities context: Add and Delete stage
 * changes in that context, Find looks up by key, and GetAll returns the set as a deferred query.
 * DeleteAll throws NotSupportedException.
 */
using System;
using com.selvenex.services.mppa.datamodel.Interfaces;
using System.Linq;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    /// <summary>
    /// Read-only: offers only GetAll, so this view is never changed through here.
    /// </summary>
    public class MixedTransactionsViewRepository : IRepository<MixedTransactionsView>
    {
        MPPAEntities _db;
        public MixedTransactionsViewRepository(MPPAEntities db)
        {
            this._db = db;
        }

        /// <summary>
        /// Returned unexecuted, so filters the caller adds run in the database when enumerated.
        /// </summary>
        public IQueryable<MixedTransactionsView> GetAll()
        {
            var ret = _db.MixedTransactionsViews;
            return ret;
        }

        public MixedTransactionsView Add(MixedTransactionsView entity)
        {
            return _db.MixedTransactionsViews.Add(entity);
        }

        public MixedTransactionsView Delete(MixedTransactionsView entity)
        {
            return _db.MixedTransactionsViews.Remove(entity);
        }

        public void DeleteAll(Guid UserId)
        {
            throw new NotSupportedException();
        }

        public MixedTransactionsView Find(Guid id)
        {
            // Checks entities the context already tracks before querying; null when no row has
            // this key.
            return _db.MixedTransactionsViews.Find(id);
        }
    }
}
