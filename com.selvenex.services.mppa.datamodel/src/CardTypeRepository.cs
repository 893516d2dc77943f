/*
 * Wraps the CardTypes set of the supplied context; card types are found by their Guid column, and
 * bulk deletion is refused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.selvenex.services.mppa.datamodel.Interfaces;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    public partial class CardTypeRepository : IRepository<CardType>
    {
        private MPPAEntities _db;
        public CardTypeRepository(MPPAEntities db)
        {
            _db = db;
        }
        public CardType Add(CardType entity)
        {
            return _db.CardTypes.Add(entity);
        }

        public CardType Delete(CardType entity)
        {
            return _db.CardTypes.Remove(entity);
        }

        public CardType Find(Guid id)
        {
            // Querying the Guid column hits the database and ignores unsaved additions; null is
            // returned when no card type has that value.
            return _db.CardTypes.Where(x => x.Guid == id).FirstOrDefault();
        }

        public IQueryable<CardType> GetAll()
        {
            return _db.CardTypes;

        }

        public void DeleteAll(Guid UserId)
        {
            // Always throws NotSupportedException.
            throw new NotSupportedException();
        }
    }
}
