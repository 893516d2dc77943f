/*
 * Wraps the Devices set of the supplied context; DeleteAll removes all devices of one user and
 * writes that to the database at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.selvenex.services.mppa.datamodel.Interfaces;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    public class DeviceRepository : IRepository<Device>
    {
        private MPPAEntities _db;
        public DeviceRepository(MPPAEntities db)
        {
            _db = db;
        }
        public Device Add(Device entity)
        {
            return _db.Devices.Add(entity);
        }

        public Device Delete(Device entity)
        {
            return _db.Devices.Remove(entity);
        }

        public void DeleteAll(Guid UserId)
        {
            // UserGuid holds text, so the match is against the Guid's "D" string.
            var devices= _db.Devices.Where(x=>x.UserGuid == UserId.ToString());
            _db.Devices.RemoveRange(devices);
            // Among these repositories, this is the only DeleteAll that calls SaveChanges, so any
            // other changes pending on the same context are written along with the removals.
            _db.SaveChanges();
        }

        public Device Find(Guid id)
        {
            return _db.Devices.Find(id);
        }

        public IQueryable<Device> GetAll()
        {
            return _db.Devices;
        }
    }
}
