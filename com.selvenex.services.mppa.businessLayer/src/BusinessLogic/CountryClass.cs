/*
 * Lists all countries as models holding just their Guid and name, sorted alphabetically by name.
 */
using com.selvenex.services.mppa.datamodel.UnitOfWork;
using com.selvenex.services.mppa.logger;
using com.selvenex.services.mppa.datamodel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace com.selvenex.services.mppa.businessLayer.Models.BusinessLogic
{
    public class CountryClass
    {
        private UnitOfWork _unitOfWork;

        public CountryClass(MPPAEntities _context)
        {
            _unitOfWork = new UnitOfWork(_context);
        }

        /// <summary>
        /// Every row is copied into a model first. OrderBy then sorts those copies in memory by
        /// Name with the default string comparer, and ToList materialises the sorted result.
        /// </summary>
        public List<CountryModel> GetCountries()
        {
            IQueryable<Country> countriesList = _unitOfWork.CountryRepository.GetAll();

            List<CountryModel> _countriesList = new List<CountryModel>();

            foreach (Country country in countriesList)
            {
                CountryModel _country = new CountryModel();
                _country.Guid = country.Guid;
                _country.Name = country.Name;
                _countriesList.Add(_country);
            }
            return _countriesList.OrderBy(c => c.Name).ToList();
        }
    }
}
