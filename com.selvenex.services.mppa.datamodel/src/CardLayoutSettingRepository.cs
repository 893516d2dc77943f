/*
 * Wraps the CardLayoutSettings set of the supplied context for adding, removing, key lookup and
 * querying; there is no bulk delete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.selvenex.services.mppa.datamodel.Interfaces;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    public partial class CardLayoutSettingRepository : IRepository<CardLayoutSetting>
    {
        private MPPAEntities _db;
        public CardLayoutSettingRepository(MPPAEntities db)
        {
            _db = db;
        }
        public CardLayoutSetting Add(CardLayoutSetting entity)
        {
            return _db.CardLayoutSettings.Add(entity);
        }

        public CardLayoutSetting Delete(CardLayoutSetting entity)
        {
            return _db.CardLayoutSettings.Remove(entity);
        }

        public CardLayoutSetting Find(Guid id)
        {
            // Find looks first among the entities the context already tracks, including ones added
            // but not saved, and only then queries the database; it returns null when the key is
            // absent.
            return _db.CardLayoutSettings.Find(id);
        }

        public IQueryable<CardLayoutSetting> GetAll()
        {
            return _db.CardLayoutSettings;
        }

        public void DeleteAll(Guid UserId)
        {
            // Always throws NotSupportedException.
            throw new NotSupportedException();
        }
    }
}
