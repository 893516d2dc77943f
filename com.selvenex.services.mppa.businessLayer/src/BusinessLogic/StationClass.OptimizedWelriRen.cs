/*
 * Builds the station list shown in a mobile app, as part of StationClass, using the shared
 * _unitOfWork. It first collects Station rows: for PSP users from every mandator with the PSP
 * function or only from the app's mandator, and otherwise from the given mandator. Each station is
 * then shaped into a StationShortModel with its pumps, products and prices, with further queries
 * per product and per station for special prices and mandator data. The logged-in user, read
 * through a separate UserClass and context, decides both the branch taken and the prices.
 */
using com.selvenex.services.mppa.datamodel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace com.selvenex.services.mppa.businessLayer.Models.BusinessLogic
{
    public partial class StationClass
    {
        /// <summary>
        /// The station list of GetDistanceForWelriRenMobileAppOptimized without the distance
        /// filter: the same stations for PSP and other users, with pumps, products and the user's
        /// prices, ordered by Town and then Street1.
        /// </summary>
        public IQueryable<StationShortModel> GetStationsForWelriRenMobileAppOptimized(Guid mandatorGuid, string MobileAppId)
        {
            // UserClass gets its own new context, separate from the one behind _unitOfWork.
            UserClass userClass = new UserClass(new MPPAEntities());
            UserModel userinfo = userClass.GetUserLoggedIn();
            List<Station> allStations = new List<Station>();
            // A function named VELTATRO must exist, as its Id is read directly from
            // FirstOrDefault.
            int veltatroFunctionId = _unitOfWork.FunctionRepository.GetAll().FirstOrDefault(func => func.FunctionName == "VELTATRO").Id;

            // IsPSP is nullable; null counts as not PSP.
            if (userinfo.IsPSP == true)
            {
                Function pspFunction = _unitOfWork.FunctionRepository.GetAll().Where(f => f.FunctionName == "Payment Service Provider (PSP)").SingleOrDefault();
                // 0 when no PSP function exists.
                int functionId = pspFunction != null ? pspFunction.Id : 0;
                List<Guid?> pspMandatorGuids = new List<Guid?>();
                // With an app id, only that app's mandator is used, and only if it has the PSP
                // function; without one, every mandator with the PSP function is used.
                if (MobileAppId != null)
                {
                    Mandator mandator = _unitOfWork.MandatorRepository.GetAll().Where(m => m.MobileApplicationId == MobileAppId).FirstOrDefault();
                    if (_unitOfWork.MandatorFunctionRepository.GetAll().Any(f => f.FunctionId == functionId && f.MandatorGuid == mandator.Guid))
                        pspMandatorGuids.Add(mandator.Guid);
                }
                else
                {
                    pspMandatorGuids = _unitOfWork.MandatorFunctionRepository.GetAll().Where(f => f.FunctionId == functionId).Select(f => (Guid?)f.MandatorGuid).ToList();
                }

                foreach (Guid? pspMandatorGuid in pspMandatorGuids)
                {
                    // As in the distance search, only stations of all PSP mandators need a
                    // logged-in terminal; those of the app's own mandator do not.
                    allStations.AddRange(_unitOfWork.StationRepository.GetAll()
                        .Where(x => x.MandatorGuid == pspMandatorGuid
                            && !string.IsNullOrEmpty(x.TerminalID)
                            && (MobileAppId != null || x.Terminals.Any(t => t.IsLoggedIn))
                            && x.Protocol != "VELTATRO")
                        .ToList());

                    // VELTATRO stations are added only for mandators with that function, and they
                    // need a TerminalID but no logged-in terminal.
                    if (_unitOfWork.MandatorFunctionRepository.GetAll().Any(mf => mf.FunctionId == veltatroFunctionId && mf.MandatorGuid == pspMandatorGuid))
                    {
                        allStations.AddRange(_unitOfWork.StationRepository.GetAll()
                            .Where(x => x.Protocol == "VELTATRO" && !String.IsNullOrEmpty(x.TerminalID) && x.MandatorGuid == pspMandatorGuid)
                            .ToList());
                    }
                }
            }
            else
            {
                bool veltatroActive = _unitOfWork.MandatorFunctionRepository.GetAll().Any(mf => mf.FunctionId == veltatroFunctionId && mf.MandatorGuid == mandatorGuid);
                // && binds tighter than ||: a station qualifies when it has a logged-in terminal
                // and a protocol other than VELTATRO, or when it is VELTATRO and the mandator has
                // that function. No TerminalID is required in this branch.
                allStations = _unitOfWork.StationRepository.GetAll()
                    .Where(x => x.MandatorGuid == mandatorGuid
                        && (x.Terminals.Any(t => t.IsLoggedIn) && x.Protocol != "VELTATRO" || veltatroActive && x.Protocol == "VELTATRO"))
                    .ToList();
            }

            List<StationShortModel> shortStations = new List<StationShortModel>();
            foreach (Station station in allStations)
            {
                List<PumpShortModel> pumps = new List<PumpShortModel>();
                foreach (Terminal terminal in station.Terminals)
                {
                    // VELTATRO pumps are listed for every terminal, logged in or not, each with an
                    // empty product list.
                    if (station.Protocol == "VELTATRO")
                    {
                        foreach (VeltatroPump veltatroPump in terminal.VeltatroPumps)
                        {
                            pumps.Add(new PumpShortModel
                            {
                                PumpIdentifier = veltatroPump.PumpNo.ToString(),
                                PumpNumber = (int)veltatroPump.PumpNo,
                                WorkstationId = terminal.WorkstationID,
                                Products = new List<ProductModel>()
                            });
                        }
                    }

                    // Regular pumps come only from logged-in terminals; a VELTATRO station with a
                    // logged-in terminal gets these pumps as well.
                    if (terminal.IsLoggedIn)
                    {
                        foreach (Pump pump in terminal.Pumps)
                        {
                            PumpShortModel pumpmodel = new PumpShortModel();
                            pumpmodel.PumpIdentifier = pump.PumpIdentifier;
                            pumpmodel.PumpNumber = pump.PumpNumber;
                            pumpmodel.WorkstationId = terminal.WorkstationID;
                            // Products is not assigned here for pumps without links.
                            if (pump.ProductPumpLinks != null)
                            {
                                List<ProductModel> products = new List<ProductModel>();
                                foreach (ProductPumpLink product in pump.ProductPumpLinks)
                                {
                                    // Users other than PSP users get their special price where a
                                    // UniquePrice exists for the product code.
                                    UniquePrice uniqueprice = userinfo.IsPSP == true ? null : _unitOfWork.UniquePriceRepository.GetAll()
                                        .Where(p => p.ArticleCode == product.Product.ProductCode && p.UserId == userinfo.Id)
                                        .FirstOrDefault();
                                    // A missing AdditionalProductCode becomes 0. With a special
                                    // price, CalculateSpecialPrice gets the base price, or 0 when
                                    // there is none; otherwise the base price is turned into text,
                                    // an empty string when it is null.
                                    products.Add(new ProductModel
                                    {
                                        AdditionalProductCode = product.Product.AdditionalProductCode.HasValue ? product.Product.AdditionalProductCode.Value : (long?)0,
                                        AdditionalProductText = product.Product.AdditionalProductInfo,
                                        ProductCode = product.Product.ProductCode,
                                        UnitMeasure = product.Product.UnitMeasure,
                                        Sequence = product.Sequence,
                                        UnitPrice = uniqueprice != null
                                            ? CalculateSpecialPrice(uniqueprice.Type, uniqueprice.Value, product.Product.UnitPrice.HasValue ? product.Product.UnitPrice.Value : (decimal)0).ToString()
                                            : product.Product.UnitPrice.ToString()
                                    });
                                }
                                pumpmodel.Products = products.OrderBy(s => s.Sequence).ToList();
                            }
                            pumps.Add(pumpmodel);
                        }
                    }
                }

                // One query per station for its mandator, whose name, logo, amount and currency
                // code are copied into the model.
                Mandator mandator = _unitOfWork.MandatorRepository.GetAll().Where(m => m.Guid == station.MandatorGuid).SingleOrDefault();
                // Only the first logged-in terminal decides the environment.
                var terminalLoggedIn = station.Terminals.FirstOrDefault(t => t.IsLoggedIn);
                // The environment is Indoor whenever that terminal holds any value other than
                // "Outdoor", so "Indoor" or "Shop" both give Indoor; no logged-in terminal, or a
                // null value, gives Outdoor. IsFavorite checks the station's favourites for this
                // user only.
                shortStations.Add(new StationShortModel
                {
                    CardAcceptorID = station.CardAcceptorID,
                    Guid = station.Guid,
                    Name = station.Name,
                    PostCode = station.PostCode,
                    Street1 = station.Street1,
                    Town = station.Town,
                    Pumps = pumps.OrderBy(p => p.PumpNumber).ToList(),
                    GPSLat = station.GPSLat,
                    GPSLong = station.GPSLong,
                    EnviromentInUse = terminalLoggedIn != null && terminalLoggedIn.EnviromentInUse != null && terminalLoggedIn.EnviromentInUse != "Outdoor"
                        ? StationEnviromentEnum.Indoor.ToString() : StationEnviromentEnum.Outdoor.ToString(),
                    IsFavorite = station.FavoriteStations.Where(s => s.UserId == userinfo.Id).Any(),
                    MandatorName = mandator.Name,
                    Protocol = station.Protocol,
                    MandatorLogo = mandator.MandatorLogo,
                    PreAuthAmount = Convert.ToInt32(mandator.Amount),
                    Currency = mandator.CurrencyCode
                });
            }

            // The list is sorted in memory and wrapped as IQueryable, so any later filtering also
            // runs in memory.
            return shortStations.OrderBy(s => s.Town).ThenBy(s => s.Street1).AsQueryable();
        }
    }
}
