/*
 * Internal repository over the SettingsForAdmins set of the shared context, forwarding each
 * working call without saving. Lookup is by primary key, and per-user bulk removal is not
 * supported.
 */
using System;
using System.Linq;
using com.selvenex.services.mppa.datamodel.Interfaces;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    internal class SettingsForAdminRepository : IRepository<SettingsForAdmin>
    {
        MPPAEntities _db;

        public SettingsForAdminRepository(MPPAEntities db)
        {
            this._db = db;
        }

        public SettingsForAdmin Add(SettingsForAdmin entity)
        {
            SettingsForAdmin ret = _db.SettingsForAdmins.Add(entity);
            return ret;
        }

        public SettingsForAdmin Delete(SettingsForAdmin entity)
        {
            return _db.SettingsForAdmins.Remove(entity);
        }

        /// <summary>
        /// Returns null when no settings row has this key.
        /// </summary>
        public SettingsForAdmin Find(Guid id)
        {
            return _db.SettingsForAdmins.Find(id);
        }

        /// <summary>
        /// Returned as an IQueryable so callers can compose filters before enumeration.
        /// </summary>
        public IQueryable<SettingsForAdmin> GetAll()
        {
            var ret = _db.SettingsForAdmins;
            return ret;
        }


        public void DeleteAll(Guid UserId)
        {
            throw new NotSupportedException();
        }
    }
}
