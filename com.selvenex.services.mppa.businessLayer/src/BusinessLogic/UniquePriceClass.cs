using com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.datamodel.UnitOfWork;
using System;
using System.Collections.Generic;
using System.Linq;

namespace com.selvenex.services.mppa.businessLayer.Models.BusinessLogic
{
    /// <summary>
    /// Builds the unique-price list shown for one user. It resolves the user's mandator, then looks
    /// up each of the user's UniquePrice rows. For each row it finds a product link in that
    /// mandator by article code, which gives the station price and product text. It passes that
    /// price to StationClass.CalculateSpecialPrice for the fleet-card price, and it gathers the
    /// row's validity dates and time intervals. UserClass and StationClass each get their own new
    /// context, separate from _unitOfWork.
    /// </summary>
    public class UniquePriceClass
    {
        private UnitOfWork _unitOfWork;

        public UniquePriceClass(MPPAEntities _context)
        {
            _unitOfWork = new UnitOfWork(_context);
        }

        public List<UniquePriceModel> GetUniquePrices(Guid key)
        {
            var mppaUserClass = new UserClass(new MPPAEntities());
            var stationClass = new StationClass(new MPPAEntities());
            // Guid.ToString gives the lowercase hyphenated form, and that string is what UserId is
            // compared against.
            string UserGuid = key.ToString();
            UserModel userInfo = mppaUserClass.GetUserInfo(UserGuid);
            List<UniquePriceModel> listOFUniquePrices = new List<UniquePriceModel>();
            // Enumerated in the loop, where two more queries run for every unique price.
            var uniquePriceResult = _unitOfWork.UniquePriceRepository.GetAll().Where(p => p.UserId == UserGuid);
            foreach (var uniquePrice in uniquePriceResult)
            {
                // Takes any one link for this mandator and article code. With no link, both prices
                // stay 0 and the name stays empty, but the entry is still added.
                var productPumpLink = _unitOfWork.ProductPumpRepository.GetAll().Where(p =>
                p.Pump.Terminal.Station.MandatorGuid == userInfo.MandatorGuid
                && p.Product.ProductCode == uniquePrice.ArticleCode).FirstOrDefault();

                decimal fleetCardPrice = 0;
                decimal stationPrice = 0;
                string productText = "";
                if (productPumpLink != null)
                {
                    // A missing UnitPrice counts as 0 both as the base for the special-price
                    // calculation and as the reported station price.
                    fleetCardPrice = stationClass.CalculateSpecialPrice(uniquePrice.Type, uniquePrice.Value, productPumpLink.Product.UnitPrice.HasValue ? productPumpLink.Product.UnitPrice.Value : 0);
                    stationPrice = productPumpLink.Product.UnitPrice.HasValue ? productPumpLink.Product.UnitPrice.Value : 0;
                    productText = productPumpLink.Product.AdditionalProductInfo;
                }
                // Each validity row overwrites releaseDate and expiryDate, so the model keeps the
                // dates of the last row enumerated. TimeIntervals gets one entry per row, and with
                // no rows both dates stay null and the list is empty.
                var validityDatePrices = _unitOfWork.ValidityDatePriceRepository.GetAll().Where(d => d.UniquePriceGuid == uniquePrice.Guid);
                DateTime? releaseDate = null;
                DateTime? expiryDate = null;
                List<TimeIntervals> listOfTimeIntervals = new List<TimeIntervals>();
                foreach (var validityDate in validityDatePrices)
                {
                    releaseDate = validityDate.ReleaseDate;
                    expiryDate = validityDate.ExpiryDate;
                    string formattedReleaseTime = null;
                    string formattedExpireTime = null;
                    if (validityDate.ReleaseTime != null)
                    {
                        // The stored time is parsed onto today's date, treated as UTC and shifted
                        // to server local time. For example, 08:00:00 on a UTC+1 server becomes
                        // "09:00:00", and the DST rule of the current date applies.
                        formattedReleaseTime = DateTime.SpecifyKind(DateTime.Parse(validityDate.ReleaseTime.ToString()), DateTimeKind.Utc).ToLocalTime().TimeOfDay.ToString();
                    }
                    if (validityDate.ExpiryTime != null)
                    {
                        formattedExpireTime = DateTime.SpecifyKind(DateTime.Parse(validityDate.ExpiryTime.ToString()), DateTimeKind.Utc).ToLocalTime().TimeOfDay.ToString();
                    }
                    listOfTimeIntervals.Add(new TimeIntervals()
                    {
                        ReleaseTime = formattedReleaseTime,
                        ExpiryTime = formattedExpireTime
                    });
                }
                listOFUniquePrices.Add(new UniquePriceModel()
                {
                    Guid = uniquePrice.Guid,
                    ProductCode = uniquePrice.ArticleCode,
                    Name = productText,
                    Type = uniquePrice.Type,
                    Value = uniquePrice.Value,
                    FleetCardPrice = fleetCardPrice,
                    StationPrice = stationPrice,
                    ArticleNumber = uniquePrice.ArticleNumber,
                    ActivationDateTime = uniquePrice.ActivationDateTime,
                    Number = uniquePrice.Number,
                    Description = uniquePrice.Description,
                    ReleaseDate = releaseDate,
                    ExpiryDate = expiryDate,
                    TimeIntervals = listOfTimeIntervals
                });
            }
            return listOFUniquePrices;
        }
    }
}
