/*
 * Manages the rows linking users to cards in the AspNetUsers_Cards set, keyed and filtered by the
 * string form of a Guid. DeleteAll clears every card link of one user and only stages those
 * removals on the shared context.
 */
using com.selvenex.services.mppa.datamodel.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    public partial class AspNetUsers_CardsRepository : IRepository<AspNetUsers_Cards>
    {
        private MPPAEntities _db;
        public AspNetUsers_CardsRepository(MPPAEntities _context)
        {
            _db = _context;
        }

        public AspNetUsers_Cards Add(AspNetUsers_Cards entity)
        {
            return _db.AspNetUsers_Cards.Add(entity);
        }

        public AspNetUsers_Cards Delete(AspNetUsers_Cards entity)
        {
            return _db.AspNetUsers_Cards.Remove(entity);
        }

        public AspNetUsers_Cards Find(Guid id)
        {
            // The Guid becomes its "D" text before the key lookup because the key is a string;
            // null comes back when no row matches.
            return _db.AspNetUsers_Cards.Find(id.ToString());
        }

        public IQueryable<AspNetUsers_Cards> GetAll()
        {
            return _db.AspNetUsers_Cards;
        }

        public void DeleteAll(Guid UserId)
        {
            // Converting once, outside the lambda, lets the query compare the UserId column with a
            // plain string value.
            string userId = UserId.ToString();
            _db.AspNetUsers_Cards.RemoveRange(_db.AspNetUsers_Cards.Where(x => x.UserId == userId));
        }
    }
}
