/*
 * Wraps the OCHPCdrInfoes set of the supplied context, adding, removing, looking up and querying
 * OCHPCdrInfo records, with bulk removal by Guid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.selvenex.services.mppa.datamodel.Interfaces;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    public class CdrInfoRepository : IRepository<OCHPCdrInfo>
    {
        private MPPAEntities _db;

        public CdrInfoRepository(MPPAEntities db)
        {
            _db = db;
        }

        public OCHPCdrInfo Add(OCHPCdrInfo entity)
        {
            return _db.OCHPCdrInfoes.Add(entity);
        }

        public OCHPCdrInfo Delete(OCHPCdrInfo entity)
        {
            return _db.OCHPCdrInfoes.Remove(entity);
        }
        public void DeleteAll(Guid cdrInfoGuid)
        {
            // The argument is compared with each record's Guid column, so every record carrying
            // that value is staged for removal, and nothing happens when none do.
            var CdrInfos = _db.OCHPCdrInfoes.Where(x => x.Guid == cdrInfoGuid);
            _db.OCHPCdrInfoes.RemoveRange(CdrInfos);
        }
        public OCHPCdrInfo Find(Guid guid)
        {
            return _db.OCHPCdrInfoes.Find(guid);
        }
        public IQueryable<OCHPCdrInfo> GetAll()
        {
            return _db.OCHPCdrInfoes;
        }
    }
}
