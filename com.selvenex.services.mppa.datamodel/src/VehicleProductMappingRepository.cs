/*
 * Repository over the context's VehicleProductMappings set: mappings are added, removed, found by
 * their Guid property or queried as a composable IQueryable. The class has no access modifier, so
 * it is internal, and only code in the same assembly can construct it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.datamodel.Interfaces;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    class VehicleProductMappingRepository : IRepository<VehicleProductMapping>
    {
        private MPPAEntities _db;
        public VehicleProductMappingRepository(MPPAEntities db)
        {
            _db = db;
        }

        public VehicleProductMapping Add(VehicleProductMapping entity)
        {
            var addedObj = _db.VehicleProductMappings.Add(entity);
            return addedObj;
        }

        public VehicleProductMapping Delete(VehicleProductMapping entity)
        {
            var deletedObj = _db.VehicleProductMappings.Remove(entity);
            return deletedObj;
        }

        public void DeleteAll(Guid UserId)
        {
        }

        public VehicleProductMapping Find(Guid id)
        {
            // FirstOrDefault yields null when no mapping has this GUID and returns the first match
            // if several do.
            var vehicleProductMapping = _db.VehicleProductMappings.FirstOrDefault(p => p.Guid == id);
            return vehicleProductMapping;
        }

        public IQueryable<VehicleProductMapping> GetAll()
        {
            return _db.VehicleProductMappings;
        }
    }
}
