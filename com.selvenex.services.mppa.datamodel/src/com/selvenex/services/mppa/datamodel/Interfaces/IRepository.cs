/*
 * Shared contract for the repositories, with lookup by GUID and a bulk delete keyed by a user's
 * GUID.
 */
using System;
using System.Linq;
using com.selvenex.services.mppa.datamodel;

namespace com.selvenex.services.mppa.datamodel.Interfaces
{
    public interface IRepository<T>
    {
        IQueryable<T> GetAll();

        T Add(T entity);

        T Find(Guid id);

        T Delete(T entity);

        void DeleteAll(Guid UserId);


    }
}
