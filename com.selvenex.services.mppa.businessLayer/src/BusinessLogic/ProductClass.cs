/*
 * Reads product data through a unit of work built on the context handed to the constructor. It
 * offers the raw product query, a lookup by key, and three projections. The pump projection keeps
 * the products linked to one pump. Two report projections walk product–pump links for every
 * station of one mandator. Those two keep one link per distinct product text or per distinct
 * product code.
 */
using com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.datamodel.UnitOfWork;
using System;
using System.Collections.Generic;
using System.Linq;

namespace com.selvenex.services.mppa.businessLayer.Models.BusinessLogic
{
    public class ProductClass
    {
        /// <summary>
        /// Created once per instance over the caller's context, so every method reads through that
        /// same context.
        /// </summary>
        private UnitOfWork _unitOfWork;

        public ProductClass(MPPAEntities _context)
        {
            _unitOfWork = new UnitOfWork(_context);
        }

        /// <summary>
        /// Returns the query without running it; enumeration happens later against the same
        /// context.
        /// </summary>
        public IQueryable<Product> GetProducts()
        {
            IQueryable<Product> products = _unitOfWork.ProductRepository.GetAll();
            return products;
        }

        public Product GetProduct(Guid guid)
        {
            Product product = _unitOfWork.ProductRepository.Find(guid);
            return product;
        }

        public IQueryable<ProductModel> GetProductByPump(Guid pumpGuid)
        {
            // Stays a deferred query, so the Any call below builds and runs a filtered check once
            // for each product in the loop.
            IQueryable<ProductPumpLink> ProductPumpLink = _unitOfWork.ProductPumpRepository.GetAll().Where(x=> x.PumpGuid == pumpGuid);
            IQueryable<Product> products = _unitOfWork.ProductRepository.GetAll();
            List<ProductModel> listOfProduct = new List<ProductModel>();
            foreach(var product in products)
            {
                if(ProductPumpLink.Any(x=>x.ProductGuid == product.Guid))
                {
                    // UnitPrice is nullable (see the ?? 0 below), so a missing price turns into an
                    // empty string here, and a missing AdditionalProductCode becomes 0.
                    listOfProduct.Add(new ProductModel() {
                        ProductCode = product.ProductCode,
                        UnitMeasure = product.UnitMeasure,
                        UnitPrice = product.UnitPrice.ToString(),
                        AdditionalProductCode = product.AdditionalProductCode ?? 0,
                        AdditionalProductText = product.AdditionalProductInfo,
                    });
                }
            }
            // The results are already materialised, so any further LINQ on this queryable runs in
            // memory.
            IQueryable<ProductModel> productModel = listOfProduct.AsQueryable();
            return productModel;
        }
        public List<ProductForReportModel> GetProductDetails(Guid MandatorGuid)
        {
            // Grouping by product text and taking each group's first link gives one row per
            // distinct text, sorted by it; if two codes share the text "Diesel", only the code and
            // price of the first link survive, and a null price becomes 0.
            var productPumpLinkResult = _unitOfWork.ProductPumpRepository.GetAll().Where(p=> p.Pump.Terminal.Station.MandatorGuid == MandatorGuid)
                .GroupBy(p=> p.Product.AdditionalProductInfo).Select(p=> p.FirstOrDefault()).OrderBy(p=> p.Product.AdditionalProductInfo);

            List<ProductForReportModel> listOfProduct = new List<ProductForReportModel>();
            foreach(var product in productPumpLinkResult)
            {
                listOfProduct.Add(new ProductForReportModel() { ProductCode = product.Product.ProductCode, Name = product.Product.AdditionalProductInfo, StationPrice = product.Product.UnitPrice ?? 0 });
            }
            return listOfProduct;
        }

        public List<ProductForReportModel> GetProductCodes(Guid MandatorGuid)
        {
            List<ProductForReportModel> listOfProduct = new List<ProductForReportModel>();
            // Same shape as GetProductDetails but keyed and sorted by ProductCode, and
            // StationPrice is left at its default.
            var productPumpLinkResult = _unitOfWork.ProductPumpRepository.GetAll().Where(p => p.Pump.Terminal.Station.MandatorGuid == MandatorGuid)
                .GroupBy(p=>p.Product.ProductCode).Select(p=> p.FirstOrDefault()).OrderBy(p=> p.Product.ProductCode);
            foreach (var product in productPumpLinkResult)
            {
                listOfProduct.Add(new ProductForReportModel() { ProductCode = product.Product.ProductCode, Name = product.Product.AdditionalProductInfo });
            }
            return listOfProduct;
        }

    }
}
