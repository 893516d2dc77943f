/*
 * Repository over the Notifications set of the shared context; besides forwarding add, remove and
 * lookup, it can mark all of one user's notifications for removal in one call. Nothing is saved
 * here.
 */
using System;
using System.Linq;
using com.selvenex.services.mppa.datamodel.Interfaces;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    public class NotificationRepository : IRepository<Notification>
    {
        MPPAEntities _db;

        public NotificationRepository(MPPAEntities db)
        {
            _db = db;
        }

        public Notification Add(Notification entity)
        {
            var ret = _db.Notifications.Add(entity);
            return ret;
        }

        public Notification Delete(Notification entity)
        {
            var ret = _db.Notifications.Remove(entity);
            return ret;
        }

        public Notification Find(Guid id)
        {
            var ret = _db.Notifications.Find(id);
            return ret;
        }

        public IQueryable<Notification> GetAll()
        {
            var ret = _db.Notifications;
            return ret;
        }


        /// <summary>
        /// Matches rows whose UserGuid string equals the id's hyphenated 36-character form, so
        /// stored values must use that form to match. With no matches, RemoveRange gets an empty
        /// sequence and nothing is marked.
        /// </summary>
        public void DeleteAll(Guid UserId)
        {
            string userId = UserId.ToString();
            _db.Notifications.RemoveRange(_db.Notifications.Where(x => x.UserGuid == userId));
        }
    }
}
