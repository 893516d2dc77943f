/*
 * Returns all currencies as models carrying only value and code, ordered by value.
 */
using com.selvenex.services.mppa.businessLayer.Models.Models;
using com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.datamodel.UnitOfWork;
using System.Collections.Generic;
using System.Linq;

namespace com.selvenex.services.mppa.businessLayer.Models.BusinessLogic
{
    public class CurrencyClass
    {
        private UnitOfWork _unitOfWork;

        public CurrencyClass(MPPAEntities _context)
        {
            _unitOfWork = new UnitOfWork(_context);
        }

        public IQueryable<CurrencyModel> GetCurrencies()
        {
            List<CurrencyModel> currencies = new List<CurrencyModel>();
            IQueryable<Currency> dbCurrencies = _unitOfWork.CurrencyRepository.GetAll();
            foreach (var item in dbCurrencies)
            {
                currencies.Add(new CurrencyModel { Value = item.Value, Code = item.Code });
            }
            // The models already sit in an in-memory list, so the returned IQueryable is backed by
            // LINQ to Objects. Any further query operators a caller adds run in memory, not in the
            // database.
            IQueryable<CurrencyModel> sortedCurrencies = currencies.AsQueryable().OrderBy(c => c.Value);
            return sortedCurrencies;
        }
    }
}
