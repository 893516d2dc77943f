/*
 * Wraps the OCHPCdrPeriods set of the supplied context; periods can be cleared in bulk by their
 * CdrGuid value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.selvenex.services.mppa.datamodel.Interfaces;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    public class CdrPeriodRepository : IRepository<OCHPCdrPeriod>
    {
        private MPPAEntities _db;

        public CdrPeriodRepository(MPPAEntities db)
        {
            _db = db;
        }

        public OCHPCdrPeriod Add(OCHPCdrPeriod entity)
        {
            return _db.OCHPCdrPeriods.Add(entity);
        }

        public OCHPCdrPeriod Delete(OCHPCdrPeriod entity)
        {
            return _db.OCHPCdrPeriods.Remove(entity);
        }
        public void DeleteAll(Guid cdrInfoGuid)
        {
            // The argument is matched against CdrGuid and not the period's own key, so all periods
            // that share that CdrGuid are staged for removal together; when none match, nothing
            // changes.
            var CdrInfos = _db.OCHPCdrPeriods.Where(x => x.CdrGuid == cdrInfoGuid);
            _db.OCHPCdrPeriods.RemoveRange(CdrInfos);
        }
        public OCHPCdrPeriod Find(Guid guid)
        {
            // Find, by contrast, takes the period's own key and returns null when it is absent.
            return _db.OCHPCdrPeriods.Find(guid);
        }
        public IQueryable<OCHPCdrPeriod> GetAll()
        {
            return _db.OCHPCdrPeriods;
        }
    }
}
