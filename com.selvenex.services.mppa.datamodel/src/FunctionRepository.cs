/*
 * Stages Function rows on a context the caller owns. Lookup and bulk deletion by Guid both throw
 * NotSupportedException, so rows are found by filtering GetAll and removed singly through Delete.
 */
using System;
using com.selvenex.services.mppa.datamodel.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    public partial class FunctionRepository : IRepository<Function>
    {
        /// <summary>
        /// Add, remove and list only; there is no key lookup. Changes wait for the caller's
        /// SaveChanges.
        /// </summary>
        private MPPAEntities _db;
        public FunctionRepository(MPPAEntities db)
        {
            _db = db;
        }
        public Function Add(Function entity)
        {
            return _db.Functions.Add(entity);
        }

        public Function Delete(Function entity)
        {
            return _db.Functions.Remove(entity);
        }

        /// <summary>
        /// Returns the set itself, so filters a caller applies run in the database when the query
        /// is enumerated.
        /// </summary>
        public IQueryable<Function> GetAll()
        {
            return _db.Functions;

        }

        public void DeleteAll(Guid UserId)
        {
            throw new NotSupportedException();
        }

        public Function Find(Guid id)
        {
            throw new NotSupportedException();
        }
    }
}
