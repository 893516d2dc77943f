/*
 * Repository over the context's VINs set for adding, removing, looking up and querying VIN
 * records. Per-user bulk deletion throws NotSupportedException.
 */
using com.selvenex.services.mppa.datamodel.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    public class VINRepository : IRepository<VIN>
    {
        private MPPAEntities _db;

        public VINRepository(MPPAEntities db)
        {
            _db = db;
        }

        public VIN Add(VIN entity)
        {
            var addedObj = _db.VINs.Add(entity);
            return addedObj;
        }

        public VIN Delete(VIN entity)
        {
            var deletedObj = _db.VINs.Remove(entity);
            return deletedObj;
        }

        public void DeleteAll(Guid UserId)
        {
            throw new NotSupportedException();
        }

        public VIN Find(Guid id)
        {
            // SingleOrDefault gives null when no VIN has this GUID and throws
            // InvalidOperationException if more than one does.
            var VIN = _db.VINs.SingleOrDefault(v => v.Guid == id);
            return VIN;
        }

        public IQueryable<VIN> GetAll()
        {
            // Returned unexecuted, so a caller's Where or OrderBy runs as part of the same query.
            var VINs = _db.VINs;
            return VINs;
        }
    }
}
