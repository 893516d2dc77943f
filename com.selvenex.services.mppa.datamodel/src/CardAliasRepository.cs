/*
 * Stores CardAlia rows in the CardAlias set of the supplied context and can drop every alias a
 * user owns in one call.
 */
using com.selvenex.services.mppa.datamodel.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    public partial class CardAliasRepository : IRepository<CardAlia>
    {
        private MPPAEntities _db;
        public CardAliasRepository(MPPAEntities _context)
        {
            _db = _context;
        }

        public CardAlia Add(CardAlia entity)
        {
            return _db.CardAlias.Add(entity);
        }

        public CardAlia Delete(CardAlia entity)
        {
            return _db.CardAlias.Remove(entity);
        }

        public CardAlia Find(Guid id)
        {
            // Here the Guid goes to Find unchanged, and Find returns null when no alias has that
            // key.
            return _db.CardAlias.Find(id);
        }

        public IQueryable<CardAlia> GetAll()
        {
            return _db.CardAlias;
        }

        public void DeleteAll(Guid UserId)
        {
            // UserId is compared as text, so the Guid is turned into its "D" string before
            // filtering; a user with no aliases leaves the set unchanged.
            string userId = UserId.ToString();
            _db.CardAlias.RemoveRange(_db.CardAlias.Where(x => x.UserId == userId));
        }
    }
}
