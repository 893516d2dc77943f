/*
 * Wraps the CardLayouts set of the supplied context; layouts are found by their Guid column rather
 * than through Find.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.selvenex.services.mppa.datamodel.Interfaces;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    public partial class CardLayoutRepository : IRepository<CardLayout>
    {
        private MPPAEntities _db;
        public CardLayoutRepository(MPPAEntities db)
        {
            _db = db;
        }

        public CardLayout Add(CardLayout entity)
        {
            return _db.CardLayouts.Add(entity);
        }

        public CardLayout Delete(CardLayout entity)
        {
            return _db.CardLayouts.Remove(entity);
        }

        public CardLayout Find(Guid id)
        {
            // A query on the Guid column goes to the database each time and skips entities that
            // were added but not yet saved. FirstOrDefault gives null when none match, and the
            // first row when several share the value.
            return _db.CardLayouts.Where(x => x.Guid == id).FirstOrDefault();
        }

        public IQueryable<CardLayout> GetAll()
        {
            return _db.CardLayouts;
        }

        public void DeleteAll(Guid UserId)
        {
            // Always throws NotSupportedException.
            throw new NotSupportedException();
        }
    }
}
