/*
 * Keeps ArticleStationMapping rows through the MPPAEntities context passed in at construction, and
 * can clear every mapping of one station in a single call. Adds and removals are only staged on
 * that context, and nothing in this class saves them.
 */
using com.selvenex.services.mppa.datamodel.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    public partial class ArticleStationMappingRepository : IRepository<ArticleStationMapping>
    {
        private MPPAEntities _db;
        public ArticleStationMappingRepository(MPPAEntities db)
        {
            _db = db;
        }
        public ArticleStationMapping Add(ArticleStationMapping entity)
        {
            return _db.ArticleStationMappings.Add(entity);
        }

        public ArticleStationMapping Delete(ArticleStationMapping entity)
        {
            return _db.ArticleStationMappings.Remove(entity);
        }

        /// <summary>
        /// The match is on StationGuid, so the argument is a station id and not a mapping id; when
        /// nothing matches, RemoveRange gets an empty set and nothing changes.
        /// </summary>
        public void DeleteAll(Guid StationGuid)
        {
            var ArticleStationMappings = _db.ArticleStationMappings.Where(a => a.StationGuid == StationGuid);
            _db.ArticleStationMappings.RemoveRange(ArticleStationMappings);
        }

        public IQueryable<ArticleStationMapping> GetAll()
        {
            return _db.ArticleStationMappings;
        }

        public ArticleStationMapping Find(Guid id)
        {
            return _db.ArticleStationMappings.Find(id);
        }
    }
}
