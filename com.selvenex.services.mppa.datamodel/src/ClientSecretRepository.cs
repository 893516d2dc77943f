/*
 * Wraps the ClientSecrets set of the supplied context; secrets are looked up through their Guid
 * column and cannot be removed in bulk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.selvenex.services.mppa.datamodel.Interfaces;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    public partial class ClientSecretRepository : IRepository<ClientSecret>
    {
        private MPPAEntities _db;
        public ClientSecretRepository(MPPAEntities db)
        {
            _db = db;
        }
        public ClientSecret Add(ClientSecret entity)
        {
            return _db.ClientSecrets.Add(entity);
        }

        public ClientSecret Delete(ClientSecret entity)
        {
            return _db.ClientSecrets.Remove(entity);
        }

        public ClientSecret Find(Guid id)
        {
            // The query always goes to the database, so a secret that was added but not yet saved
            // is not found; null means no match.
            return _db.ClientSecrets.Where(x => x.Guid == id).FirstOrDefault();
        }

        public IQueryable<ClientSecret> GetAll()
        {
            return _db.ClientSecrets;
        }

        public void DeleteAll(Guid UserId)
        {
            // Always throws NotSupportedException.
            throw new NotSupportedException();
        }
    }
}
