/*
 * Wraps the GroupCodeMappings set of the supplied context; the class is internal, so only code in
 * this assembly can use it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.selvenex.services.mppa.datamodel.Interfaces;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    internal partial class GroupCodeMappingRepository : IRepository<GroupCodeMapping>
    {
        private MPPAEntities _db;
        public GroupCodeMappingRepository(MPPAEntities db)
        {
            _db = db;
        }
        public GroupCodeMapping Add(GroupCodeMapping entity)
        {
            return _db.GroupCodeMappings.Add(entity);
        }

        public GroupCodeMapping Delete(GroupCodeMapping entity)
        {
            return _db.GroupCodeMappings.Remove(entity);
        }

        public GroupCodeMapping Find(Guid guid)
        {
            // Find returns an already tracked entity without a database round trip, otherwise it
            // queries the database; it gives null when the key is absent.
            return _db.GroupCodeMappings.Find(guid);
        }

        public IQueryable<GroupCodeMapping> GetAll()
        {
            return _db.GroupCodeMappings;
        }

        public void DeleteAll(Guid UserId)
        {
            // Always throws NotSupportedException, so mappings are removed one at a time through
            // Delete.
            throw new NotSupportedException();
        }
    }
}
