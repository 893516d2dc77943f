/*
 * Repository for dated prices that belong to unique prices, working through the context passed in.
 * DeleteAll does not filter dated prices by user directly. It first finds the user's unique
 * prices, then removes the dated prices pointing at each one, and leaves the unique prices
 * themselves in place.
 */
using com.selvenex.services.mppa.datamodel.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace com.selvenex.services.mppa.datamodel.Repositories
{
    public class ValidityDatePriceRepository : IRepository<ValidityDatePrice>
    {
        private MPPAEntities _db;

        public ValidityDatePriceRepository(MPPAEntities db)
        {
            _db = db;
        }
        public ValidityDatePrice Add(ValidityDatePrice entity)
        {
            var addedObj = _db.ValidityDatePrices.Add(entity);
            return addedObj;
        }

        public ValidityDatePrice Delete(ValidityDatePrice entity)
        {
            var deletedObj = _db.ValidityDatePrices.Remove(entity);
            return deletedObj;
        }

        public void DeleteAll(Guid UserId)
        {
            // UserId is a string on unique prices, so the GUID is compared in its text form.
            var uniquePrices = _db.UniquePrices.Where(uP => uP.UserId == UserId.ToString());
            foreach (var price in uniquePrices)
            {
                // Example: a user with unique prices A and B, each carrying three dated prices,
                // gets six removals staged across two passes.
                var validityDatePrices = _db.ValidityDatePrices.Where(d => d.UniquePriceGuid == price.Guid);

                _db.ValidityDatePrices.RemoveRange(validityDatePrices);
            }

        }

        public ValidityDatePrice Find(Guid id)
        {
            var validityDatePrice = _db.ValidityDatePrices.FirstOrDefault(date => date.Guid == id);
            return validityDatePrice;
        }

        public IQueryable<ValidityDatePrice> GetAll()
        {
            return _db.ValidityDatePrices;
        }
    }
}
