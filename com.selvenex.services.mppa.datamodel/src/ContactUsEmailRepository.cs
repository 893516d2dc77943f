/*
 * Stages contact-us email records on a shared context that the caller saves. It offers listing as
 * a deferred query and lookup by key through the set's Find.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.selvenex.services.mppa.datamodel.Interfaces;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    public partial class ContactUsEmailRepository : IRepository<ContactUsEmail>
    {

        /// <summary>
        /// Add, remove and list only; there is no key lookup. Changes persist through the caller's
        /// SaveChanges.
        /// </summary>
        private MPPAEntities _db;
        public ContactUsEmailRepository(MPPAEntities db)
        {
            _db = db;
        }
        public ContactUsEmail Add(ContactUsEmail entity)
        {
            return _db.ContactUsEmails.Add(entity);
        }

        public ContactUsEmail Delete(ContactUsEmail entity)
        {
            return _db.ContactUsEmails.Remove(entity);
        }

        public IQueryable<ContactUsEmail> GetAll()
        {
            return _db.ContactUsEmails;
        }

        public void DeleteAll(Guid UserId)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Checks entities already tracked by the context before querying, so an email added but
        /// not yet saved is found. Returns null when no key matches.
        /// </summary>
        public ContactUsEmail Find(Guid id)
        {
            return _db.ContactUsEmails.Find(id);
        }
    }
}
