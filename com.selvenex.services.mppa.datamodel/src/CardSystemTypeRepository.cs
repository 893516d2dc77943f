/*
 * Stages card system type changes on a context the caller supplies, so additions and removals here
 * and in other repositories sharing that context are written together by one SaveChanges. Listing
 * returns the set itself as a deferred query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.selvenex.services.mppa.datamodel.Interfaces;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    public partial class CardSystemTypeRepository : IRepository<CardSystemType>
    {
        /// <summary>
        /// Additions and removals wait for the caller's SaveChanges.
        /// </summary>
        private MPPAEntities _db;
        public CardSystemTypeRepository(MPPAEntities db)
        {
            _db = db;
        }
        public CardSystemType Add(CardSystemType entity)
        {
            return _db.CardSystemTypes.Add(entity);
        }

        public CardSystemType Delete(CardSystemType entity)
        {
            return _db.CardSystemTypes.Remove(entity);
        }

        /// <summary>
        /// Key lookup by Guid; returns null for an unknown key.
        /// </summary>
        public CardSystemType Find(Guid id)
        {
            return _db.CardSystemTypes.Find(id);
        }

        public IQueryable<CardSystemType> GetAll()
        {
            return _db.CardSystemTypes;

        }

        /// <summary>
        /// Throws for any Guid, so in this class rows are removed only one at a time through
        /// Delete.
        /// </summary>
        public void DeleteAll(Guid UserId)
        {
            throw new NotSupportedException();
        }
    }
}
