/*
 * Forwards add, remove and query calls to the MandatorFunctions set of the injected context,
 * leaving saving to the context owner. Only Add, Delete and GetAll do work; Find and DeleteAll
 * both throw NotSupportedException.
 */
using System;
using com.selvenex.services.mppa.datamodel.Interfaces;
using System.Linq;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    public class MandatorFunctionRepository : IRepository<MandatorFunction>
    {
        MPPAEntities _db;

        public MandatorFunctionRepository(MPPAEntities db)
        {
            _db = db;
        }

        public MandatorFunction Add(MandatorFunction entity)
        {
            var ret = _db.MandatorFunctions.Add(entity);
            return ret;
        }

        public MandatorFunction Delete(MandatorFunction entity)
        {
            var ret = _db.MandatorFunctions.Remove(entity);
            return ret;
        }

        /// <summary>
        /// Hands back the set itself as an IQueryable, so callers can compose filters before
        /// anything is enumerated.
        /// </summary>
        public IQueryable<MandatorFunction> GetAll()
        {
            var data = _db.MandatorFunctions;
            return data;
        }

        public void DeleteAll(Guid UserId)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Lookup by id is not available for this entity, so callers needing one row have to filter
        /// GetAll.
        /// </summary>
        public MandatorFunction Find(Guid id)
        {
            throw new NotSupportedException();
        }
    }
}
