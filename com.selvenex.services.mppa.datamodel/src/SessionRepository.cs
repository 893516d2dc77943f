/*
 * Repository over the Sessions set of the shared context. Single-row calls forward to the set, and
 * DeleteAll reaches one user's sessions through the AspNetUsers set and that user's Sessions
 * collection; saving is left to the context owner.
 */
using com.selvenex.services.mppa.datamodel.Interfaces;
using System;
using System.Linq;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    public class SessionRepository : IRepository<Session>
    {
        MPPAEntities _db;
        public SessionRepository(MPPAEntities db)
        {
            _db = db;
        }

        public Session Add(Session entity)
        {
            var ret = _db.Sessions.Add(entity);
            return ret;
        }

        public Session Delete(Session entity)
        {
            var ret = _db.Sessions.Remove(entity);
            return ret;
        }

        /// <summary>
        /// Finds the user by the id's string form and marks each of its sessions for removal; a
        /// user with this id must exist, because its collection is read without a check.
        /// </summary>
        public void DeleteAll(Guid UserId)
        {
            AspNetUser user = _db.AspNetUsers.Find(UserId.ToString());
            var ret = _db.Sessions.RemoveRange(user.Sessions);
        }

        public IQueryable<Session> GetAll()
        {
            var data = _db.Sessions;
            return data;
        }

        /// <summary>
        /// Key lookup; null when no session matches.
        /// </summary>
        public Session Find(Guid id)
        {
            return _db.Sessions.Find(id);
        }
    }
}
