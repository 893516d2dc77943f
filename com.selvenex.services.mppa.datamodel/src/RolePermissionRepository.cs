/*
 * Internal repository over the RolePermissions set of the shared context; each working call
 * forwards to the set and nothing is saved here. Per-user bulk removal throws
 * NotSupportedException.
 */
using System;
using System.Linq;
using com.selvenex.services.mppa.datamodel.Interfaces;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    internal class RolePermissionRepository : IRepository<RolePermission>
    {
        MPPAEntities _db;

        public RolePermissionRepository(MPPAEntities db)
        {
            this._db = db;
        }

        public RolePermission Add(RolePermission entity)
        {
            RolePermission ret = _db.RolePermissions.Add(entity);
            return ret;

        }

        /// <summary>
        /// Marks the entity for removal and returns it.
        /// </summary>
        public RolePermission Delete(RolePermission entity)
        {
            return _db.RolePermissions.Remove(entity);
        }

        /// <summary>
        /// Returns null when no permission has this key.
        /// </summary>
        public RolePermission Find(Guid guid)
        {
            return _db.RolePermissions.Find(guid);
        }

        public IQueryable<RolePermission> GetAll()
        {
            var ret = _db.RolePermissions;
            return ret;
        }


        public void DeleteAll(Guid UserId)
        {
            throw new NotSupportedException();
        }
    }
}
