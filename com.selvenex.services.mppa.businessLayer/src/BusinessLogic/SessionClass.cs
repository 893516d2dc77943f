/*
 * Reads session rows through a unit of work built over the caller's context: all sessions, one
 * user's sessions newest first, that user's session with a device IMEI, and whether that session
 * is flagged PSP. Each method filters the repository's GetAll query by user id and, where needed,
 * by DeviceIMEI being set.
 */
using com.selvenex.services.mppa.datamodel.UnitOfWork;
using System;
using System.Linq;
using System.Data.Entity;
using com.selvenex.services.mppa.datamodel;

namespace com.selvenex.services.mppa.businessLayer.Models.BusinessLogic
{
    public class SessionClass
    {

        private UnitOfWork _unitOfWork;

        public SessionClass(MPPAEntities _context)
        {
            _unitOfWork = new UnitOfWork(_context);
        }

        public IQueryable<Session> GetSessionsEnumerable()
        {
            IQueryable<Session> query = _unitOfWork.SessionRepository
                .GetAll();

            return query.AsQueryable();
        }

        public IQueryable<Session> GetSessionsForUser(String userId)
        {
            var sessions = _unitOfWork.SessionRepository.GetAll()
                .Where(x => x.UserGuid == userId)
                .OrderByDescending(y=> y.CreationTime);

            return sessions;
        }
        public Session GetUserMobileSession(String userId)
        {
            // SingleOrDefault returns null when the user has no session with a DeviceIMEI and
            // throws InvalidOperationException when there is more than one.
            var session = _unitOfWork.SessionRepository.GetAll()
                .Where(x => x.UserGuid == userId && x.DeviceIMEI!=null).SingleOrDefault();

            return session;
        }
        public bool IsPSP(String userId)
        {
            var session = _unitOfWork.SessionRepository.GetAll()
                .Where(x => x.UserGuid == userId && x.DeviceIMEI != null).FirstOrDefault();

            // A null IsPSP counts as false; unlike GetUserMobileSession, FirstOrDefault tolerates
            // several matching sessions and checks only the first one returned.
            return session != null && session.IsPSP.HasValue? session.IsPSP.Value : false;
        }
    }
}
