/*
 * Forwards repository calls to the ModulePermissions set of the context passed in, so adds and
 * removes only take effect once that context is saved elsewhere. Lookups go by primary key, and
 * per-user bulk removal is not supported.
 */
using System;
using System.Linq;
using com.selvenex.services.mppa.datamodel.Interfaces;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    public class ModulePermissionRepository: IRepository<ModulePermission>
    {
        MPPAEntities _db;

        public ModulePermissionRepository(MPPAEntities _context)
        {
            this._db = _context;
        }

        public ModulePermission Add(ModulePermission entity)
        {
            ModulePermission ret = _db.ModulePermissions.Add(entity);
            return ret;
        }

        /// <summary>
        /// Marks the given entity for removal and returns it.
        /// </summary>
        public ModulePermission Delete(ModulePermission entity)
        {
          return _db.ModulePermissions.Remove(entity);
        }

        /// <summary>
        /// Returns null when no permission has this key.
        /// </summary>
        public ModulePermission Find(Guid guid)
        {
            return _db.ModulePermissions.Find(guid);
        }

        /// <summary>
        /// The set is returned unenumerated, so any filtering a caller adds stays part of the
        /// query.
        /// </summary>
        public IQueryable<ModulePermission> GetAll()
        {
            var ret = _db.ModulePermissions;
            return ret;
        }

        public void DeleteAll(Guid UserId)
        {
            throw new NotSupportedException();
        }
    }
}
