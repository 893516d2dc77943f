/*
 * Wraps the FavoriteStations set of the supplied context; favorites are removed per user through
 * the user's navigation collection, and single lookup by id is refused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.selvenex.services.mppa.datamodel.Interfaces;
using System.Data.Entity;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    public partial class FavoriteStationRepository : IRepository<FavoriteStation>
    {
        private MPPAEntities _db;
        public FavoriteStationRepository(MPPAEntities db)
        {
            _db = db;
        }


        public FavoriteStation Add(FavoriteStation entity)
        {
            return _db.FavoriteStations.Add(entity);
        }

        public FavoriteStation Delete(FavoriteStation entity)
        {
            return _db.FavoriteStations.Remove(entity);
        }

        public void DeleteAll(Guid UserId)
        {
            // The user is fetched by the Guid's "D" string; when no user has that key, Find
            // returns null and the next line throws a NullReferenceException.
            AspNetUser user = _db.AspNetUsers.Find(UserId.ToString());
            // RemoveRange receives the user's FavoriteStations collection, so what gets removed is
            // whatever that collection holds when it is read.
            _db.FavoriteStations.RemoveRange(user.FavoriteStations);
        }

        public IQueryable<FavoriteStation> GetAll()
        {
            return _db.FavoriteStations;
        }

        public FavoriteStation Find(Guid id)
        {
            // Always throws NotSupportedException; filter GetAll instead.
            throw new NotSupportedException();
        }
    }
}
