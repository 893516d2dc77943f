/*
 * Wraps the Cards set of the supplied context; its DeleteAll works on the user-card link set
 * rather than on cards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.selvenex.services.mppa.datamodel.Interfaces;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    public class CardRepository : IRepository<Card>
    {
        private MPPAEntities _db;
        public CardRepository(MPPAEntities db)
        {
            _db = db;
        }

        public Card Add(Card entity)
        {
            return _db.Cards.Add(entity);
        }

        public Card Delete(Card entity)
        {
            return _db.Cards.Remove(entity);
        }

        public void DeleteAll(Guid UserId)
        {
            // The user is fetched by the "D" string of the Guid so that its Id can filter the link
            // rows.
            var user = _db.AspNetUsers.Find(UserId.ToString());
            var Cards = _db.AspNetUsers_Cards.Where(c => c.UserId == user.Id);
            // Only that user's AspNetUsers_Cards links are removed; the Card rows themselves stay
            // in the Cards set.
            _db.AspNetUsers_Cards.RemoveRange(Cards);
        }

        public Card Find(Guid id)
        {
            return _db.Cards.Find(id);
        }

        public IQueryable<Card> GetAll()
        {
            return _db.Cards;
        }
    }
}
