/*
 * Builds read-only station views for callers by reading entities through the shared _unitOfWork
 * repositories and copying their fields into model objects. Lookups go by mandator, by PopId, by
 * CardAcceptorID, or by the mandators linked to the "CarEWallet" function, and each walks the
 * station's Terminals, Pumps and ProductPumpLinks navigation collections. Collection results are
 * built into in-memory lists and handed back with AsQueryable, so any further operators a caller
 * adds run as LINQ to Objects rather than against the data source. Price strings are formatted
 * differently per method, and CalculateSpecialPrice is a standalone calculation that touches no
 * repository.
 */
using com.selvenex.services.mppa.businessLayer.Models.Models;
using com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.datamodel.UnitOfWork;
using com.selvenex.services.mppa.logger;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace com.selvenex.services.mppa.businessLayer.Models.BusinessLogic
{
    public partial class StationClass
    {
        #region Properties

        #region Public
        #endregion

        #region Private
        #endregion

        #endregion

        #region Constructors
        #endregion

        #region PublicMethods
        /// <summary>
        /// Returns only the Guid and Name of the mandator's stations, sorted by Name, and gives an
        /// empty queryable when the mandator has no stations.
        /// </summary>
        public IQueryable<StationNameModel> GetStationNameByMandatorGuid(Guid mandatorGuid)
        {
            List<StationNameModel> SN = new List<StationNameModel>();
            List<com.selvenex.services.mppa.datamodel.Station> stationList;
            
            // Ordering is applied before ToList, so the sort happens in the source query, and
            // ToList ends that query so the loop below works on loaded entities.
            stationList = _unitOfWork.StationRepository.GetAll().Where(s=> s.MandatorGuid == mandatorGuid).OrderBy(s=> s.Name).ToList();
            foreach (datamodel.Station station in stationList)
            {
                SN.Add(new StationNameModel
                {
                    StationGuid = station.Guid,
                    StationName = station.Name
                });
            }
            var entities = SN.AsQueryable();

            return entities;
        }
        /// <summary>
        /// Walks stations, then only their logged-in terminals, then pumps and product links,
        /// producing one ProductModel per distinct AdditionalProductText along with the vehicle
        /// mappings queried for that product. A null stations argument gives an empty result.
        /// </summary>
        public IQueryable<ProductModel> GetProductsForAllStations(IQueryable<Station> stations)
        {
            List<ProductModel> prod = new List<ProductModel>();
            ProductModel prodList;
            List<VehicleProducMappingForMobileModel> list;
            if (stations != null)
            {
                //read stations
                foreach (Station station in stations)
                {
                    //read terminals per station
                    foreach (Terminal terminal in station.Terminals)
                    {
                        // A terminal that is not logged in is skipped together with all of its
                        // pumps, so its products never appear in the result.
                        if (terminal.IsLoggedIn == true)
                        {

                            //read pumps per terminal
                            foreach (Pump pumps in terminal.Pumps)
                            {
                                //read products per pump
                                if (pumps.ProductPumpLinks != null)
                                {
                                    foreach (ProductPumpLink product in pumps.ProductPumpLinks)
                                    {
                                        prodList = new ProductModel();
                                        // A missing AdditionalProductCode becomes 0, so callers
                                        // cannot tell an absent code from a real 0.
                                        prodList.AdditionalProductCode = product.Product.AdditionalProductCode.HasValue ? product.Product.AdditionalProductCode.Value : 0;
                                        prodList.AdditionalProductText = product.Product.AdditionalProductInfo;
                                        prodList.ProductCode = product.Product.ProductCode;
                                        prodList.UnitMeasure = product.Product.UnitMeasure;
                                        prodList.Sequence = product.Sequence;
                                        // UnitPrice is nullable, and its ToString gives an empty
                                        // string when there is no value. When there is a value, it
                                        // gives the full stored precision in the current culture,
                                        // with no truncation as in GetStationByKey.
                                        prodList.UnitPrice = product.Product.UnitPrice.ToString();
                                        list = new List<VehicleProducMappingForMobileModel>();
                                        // This repository query runs once for every product link,
                                        // before the duplicate check below, so mappings are also
                                        // built for links that end up not being added.
                                        foreach (var vp in _unitOfWork.VehicleProductMappingRepository.GetAll().Where(vp => vp.ProductGuid == product.ProductGuid))
                                        {
                                            var vehicleProductMapping = new VehicleProducMappingForMobileModel();

                                            vehicleProductMapping.VehicleType = vp.VehicleType;
                                            vehicleProductMapping.LogoVehicle = vp.LogoVehicle;

                                            list.Add(vehicleProductMapping);
                                        }
                                        prodList.VehicleProductMappings = list;
                                        // Deduplication keys on AdditionalProductText rather than
                                        // ProductCode, and the first link seen wins. For example,
                                        // if two pumps both link a product whose info is "Diesel",
                                        // only the first pump's Sequence and mappings are kept,
                                        // and all products with null info collapse into one entry.
                                        var result =prod.Where(p=> p.AdditionalProductText == product.Product.AdditionalProductInfo).ToList();
                                        if(result.Count() == 0)
                                        {
                                            prod.Add(prodList);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The list becomes an in-memory queryable, so caller filters do not reach the
            // repository.
            var entities = prod.AsQueryable();

            return entities;
        }

        /// <summary>
        /// Finds the first station with this PopId and builds a model with its mandator name and
        /// currency, its terminals, their pumps and each pump's product prices. It returns null
        /// when no station matches, but on any exception it logs the message and returns an empty
        /// StationModel, so callers can tell not-found from failure.
        /// </summary>
        public StationModel GetStationByPopId(string popId)
        {
            StationModel stationModel;

            try
            {
                // No ordering is applied, so if several stations share a PopId, which one is
                // returned depends on the source.
                var station = _unitOfWork.StationRepository.GetAll().Where(s => s.PopId == popId).FirstOrDefault();

                //Check if a Station record has been retrieved
                if (station != null)
                {
                    stationModel = new StationModel();
                    stationModel.Guid = station.Guid;
                    stationModel.Name = station.Name;
                    stationModel.Street1 = station.Street1;
                    stationModel.Town = station.Town;
                    stationModel.PostCode = station.PostCode;
                    stationModel.CardAcceptorID = station.CardAcceptorID;
                    stationModel.TerminalID = station.TerminalID;
                    stationModel.MandatorGuid = station.MandatorGuid;

                    // SingleOrDefault throws if the Guid matches more than one mandator. If it
                    // matches none, reading Name on the next line throws, and either way control
                    // ends in the catch below.
                    var mandator = _unitOfWork.MandatorRepository.GetAll().Where(m => m.Guid == station.MandatorGuid).SingleOrDefault();
                    stationModel.MandatorName = mandator.Name;
                    stationModel.Currency = mandator.CurrencyCode;

                    stationModel.Terminals = new List<TerminalModel>();

                    //Get all Terminals for Station
                    foreach (var terminal in station.Terminals)
                    {
                        var terminalModel = new TerminalModel();
                        terminalModel.Guid = terminal.Guid;
                        terminalModel.IsLoggedIn = terminal.IsLoggedIn;
                        terminalModel.Pumps = new List<PumpModel>();

                        //Get all Pumps for Terminal
                        foreach (var pump in terminal.Pumps)
                        {
                            var pumpModel = new PumpModel();
                            pumpModel.Guid = pump.Guid;
                            pumpModel.PumpIdentifier = pump.PumpIdentifier;
                            pumpModel.PumpNumber = pump.PumpNumber;
                            pumpModel.TerminalGuid = terminal.Guid;
                            // The pump model is added to the terminal before its Products list is
                            // assigned; since the same object is referenced, the list filled below
                            // is still visible through the terminal.
                            terminalModel.Pumps.Add(pumpModel);

                            pumpModel.Products = new List<ProductModel>();

                            //Get all ProductPumpLinks for Pump
                            foreach (var pumpproductlink in pump.ProductPumpLinks)
                            {

                                var productModel = new ProductModel();
                                productModel.ProductCode = pumpproductlink.Product.ProductCode;
                                productModel.AdditionalProductText = pumpproductlink.Product.AdditionalProductInfo;
                                // UnitPrice.Value throws when the product has no price, which ends
                                // the whole lookup in the catch and yields an empty model instead
                                // of a partial one.
                                productModel.UnitPrice = pumpproductlink.Product.UnitPrice.Value.ToString();
                                // A null Sequence is mapped to 0 here, whereas
                                // GetProductsForAllStations copies Sequence as it is.
                                productModel.Sequence = pumpproductlink.Sequence.HasValue ? pumpproductlink.Sequence.Value : 0;
                                pumpModel.Products.Add(productModel);
                            }
                        }

                        stationModel.Terminals.Add(terminalModel);
                    }
                    return stationModel;
                }
                return null;
            }
            catch (Exception ex)
            {
                // Only the exception message is logged; the stack trace is not.
                Log.WebAPI.Error("An exception occured: " + ex.Message);
                // Returning a new model rather than null is what separates an error from the
                // not-found case above.
                return new StationModel();
            }
        }

        /// <summary>
        /// Looks up the first station with this CardAcceptorID and always returns a non-null model,
        /// which keeps its default values when no station matches. Exceptions are not caught here.
        /// It fills full station details, mandator flags, protocol-specific terminal data and
        /// HasTransactions.
        /// </summary>
        public StationModel GetStationByKey(string CardAcceptorId)
        {
            StationModel stationModel = new StationModel();

            // find the specific station model
            var station = _unitOfWork.StationRepository.GetAll().Where(s => s.CardAcceptorID == CardAcceptorId).FirstOrDefault();

            if (station != null)
            {
                stationModel.Guid = station.Guid;
                stationModel.CardAcceptorID = station.CardAcceptorID;
                stationModel.Name = station.Name;
                stationModel.VatNumber = station.VatNumber;
                stationModel.Street1 = station.Street1;
                stationModel.Street2 = station.Street2;
                stationModel.Town = station.Town;
                stationModel.Country = station.Country;
                stationModel.PostCode = station.PostCode;
                stationModel.Phone = station.Phone;
                stationModel.Fax = station.Fax;
                stationModel.Email = station.Email;
                stationModel.GPSLat = station.GPSLat;
                stationModel.GPSLong = station.GPSLong;
                stationModel.TerminalID = station.TerminalID;
                stationModel.Protocol = station.Protocol;
                stationModel.AboveSite = station.AboveSite;
                stationModel.StationType = station.StationType;
                stationModel.IsActive = station.IsActive;
                stationModel.MandatorGuid = station.MandatorGuid;
                stationModel.ProviderName = station.ProviderName;
                stationModel.ProviderLogo = station.ProviderLogo;
                stationModel.UpdateSiteInfo = station.UpdateSiteInfo;
                stationModel.TwintStationQRCode = station.TwintStationQRCode;
                stationModel.MerchantID = station.MerchantID;

                bool hasTransactions = false;
                var terminalsList = new List<TerminalModel>();
                // NumberOfDecimals is a string. "2" is the fallback used when the mandator cannot
                // be found, and only "2" and "3" are handled in the price formatting below.
                string numberOfDecimals = "2";

                //Get number of decimals for mandator
                var mandator = _unitOfWork.MandatorRepository.Find(station.MandatorGuid);

                if (mandator != null)
                {
                    numberOfDecimals = mandator.NumberOfDecimals;
                    stationModel.MandatorIsActive = mandator.IsActive;
                    stationModel.MandatorName = mandator.Name; 
                }

                //if protocol type NONE 
                if (station.Protocol == ProtocolTypeEnum.NONE.ToString())
                {
                    stationModel.articleStations = _unitOfWork.ArticleStationMappingRepository.GetAll().Where(a => a.StationGuid == station.Guid).ToList();
                    stationModel.serviceStations = _unitOfWork.ServiceStationMappingRepository.GetAll().Where(s => s.StationGuid == station.Guid).ToList();
                }

                //Check if the Station model has any Terminals
                if (station.Terminals.Count() > 0)
                {
                    // VELTATRO stations use only the first terminal. Its thumbprint becomes the
                    // station AuthToken, and VeltatroPumps are filled instead of Pumps and products.
                    if (station.Protocol == ProtocolTypeEnum.VELTATRO.ToString())
                    {
                        // FirstOrDefault cannot be null here because the enclosing check
                        // guarantees at least one terminal; any further terminals of a VELTATRO
                        // station are ignored.
                        var terminal = station.Terminals.FirstOrDefault();

                        stationModel.AuthToken = terminal.CertificateThumbprint;

                        var veltatroPumps = new List<VeltatroPumpModel>();

                        // Only Guid, Mode, PumpNo and State are copied for each VELTATRO pump.
                        foreach (var veltatroPump in terminal.VeltatroPumps)
                        {
                            var tmpPump = new VeltatroPumpModel()
                            {
                                Guid = veltatroPump.Guid,
                                Mode = veltatroPump.Mode,
                                PumpNo = veltatroPump.PumpNo,
                                State = veltatroPump.State
                            };

                            veltatroPumps.Add(tmpPump);
                        }

                        terminalsList.Add(new TerminalModel
                        {
                            Guid = terminal.Guid,
                            WorkstationID = terminal.WorkstationID,
                            VeltatroPumps = veltatroPumps
                        });

                        stationModel.Terminals = terminalsList;
                    }
                    else
                    {
                        // Each terminal is mapped in full. Pumps is assigned only when the
                        // terminal has pumps, so a terminal without pumps leaves Pumps unset
                        // rather than set to an empty list, and Products on a pump behaves the
                        // same way.
                        foreach (var terminal in station.Terminals)
                        {
                            var terminalModel = new TerminalModel();

                            terminalModel.Guid = terminal.Guid;
                            terminalModel.WorkstationID = terminal.WorkstationID;
                            terminalModel.CertificateThumbprint = terminal.CertificateThumbprint;
                            terminalModel.PetroPointAccess = terminal.PetroPointAccess;
                            terminalModel.SendPingMessage = terminal.SendPingMessage;

                            //Check if the Terminal model has any Pumps
                            if (terminal.Pumps.Any())
                            {
                                var pumpsList = new List<PumpModel>();

                                //Get all Pumps for Terminal
                                foreach (var pump in terminal.Pumps)
                                {
                                    var pumpModel = new PumpModel();

                                    pumpModel.Guid = pump.Guid;
                                    pumpModel.PumpIdentifier = pump.PumpIdentifier;
                                    pumpModel.PumpNumber = pump.PumpNumber;
                                    pumpModel.TwintPumpQRCode = pump.TwintPumpQRCode;

                                    //Check if the Pump model has any ProductPumpLinks
                                    if (pump.ProductPumpLinks.Any())
                                    {
                                        var productsList = new List<ProductModel>();

                                        //Get all ProductPumpLinks for Pump
                                        foreach (var pumpproductlink in pump.ProductPumpLinks)
                                        {
                                            var productModel = new ProductModel();

                                            productModel.ProductCode = pumpproductlink.Product.ProductCode;
                                            productModel.AdditionalProductText = pumpproductlink.Product.AdditionalProductInfo;
                                            productModel.UnitMeasure = pumpproductlink.Product.UnitMeasure;

                                            // With two decimals, the price is truncated rather
                                            // than rounded: 1.789 becomes 178.9, is truncated to
                                            // 178, and is divided back to 1.78, not 1.79. A null
                                            // price becomes an empty string.
                                            if (numberOfDecimals == "2")
                                            {
                                                productModel.UnitPrice = pumpproductlink.Product.UnitPrice.HasValue ? ((Math.Truncate(pumpproductlink.Product.UnitPrice.Value * 100)) / 100).ToString() : pumpproductlink.Product.UnitPrice.ToString();
                                            }
                                            else if (numberOfDecimals == "3")
                                            {
                                                // With three decimals, the stored value is used
                                                // unformatted. Any NumberOfDecimals other than "2"
                                                // or "3" leaves UnitPrice unset.
                                                productModel.UnitPrice = pumpproductlink.Product.UnitPrice.ToString();
                                            }

                                            //Check if the Product model has any VehicleProductMappings
                                            productModel.VehicleProductMappings = new List<VehicleProducMappingForMobileModel>();
                                            // Mappings come from the product's navigation
                                            // collection here, unlike GetProductsForAllStations,
                                            // which queries VehicleProductMappingRepository for
                                            // each product.
                                            if (pumpproductlink.Product.VehicleProductMappings.Any())
                                            {
                                                foreach (var vehicleProductMapping in pumpproductlink.Product.VehicleProductMappings)
                                                {
                                                    productModel.VehicleProductMappings.Add(new VehicleProducMappingForMobileModel
                                                    {
                                                        VehicleType = vehicleProductMapping.VehicleType,
                                                        LogoVehicle = vehicleProductMapping.LogoVehicle,
                                                        VideoPath = vehicleProductMapping.VideoPath?.Split(';').ToList(),
                                                        ProductCode = productModel.ProductCode,
                                                        AdditionalProductText = productModel.AdditionalProductText
                                                    });
                                                }
                                            }                                       

                                            productsList.Add(productModel);
                                        }
                                        pumpModel.Products = productsList;
                                    }

                                    pumpsList.Add(pumpModel);
                                }

                                terminalModel.Pumps = pumpsList;
                            }

                            terminalsList.Add(terminalModel);
                        }

                        stationModel.Terminals = terminalsList;
                    }
                }

                //Check if the Station model has any Transactions
                foreach (var terminal in station.Terminals)
                {
                    if (terminal.Transactions.Any())
                    {
                        hasTransactions = true;
                    }
                }

                stationModel.HasTransactions = hasTransactions;
            }

            return stationModel;
        }

        /// <summary>
        /// Applies a special price rule to normalPrice by matching type against the enum names,
        /// then rounds the result to three decimals with Math.Round's default to-even rounding. For
        /// example, with normalPrice 1.850 a 10% discount gives 1.850 − 0.185 = 1.665, and a
        /// relative surcharge of 0.05 gives 1.900. Any unrecognized type returns specialPriceValue
        /// itself as the price. Nothing clamps the result, so a 120% discount yields a negative
        /// price.
        /// </summary>
        public decimal CalculateSpecialPrice(string type, decimal specialPriceValue,  decimal normalPrice)
        {
            decimal tempSpecialPriceValue;

            tempSpecialPriceValue = 0;
            if ( type == SpecialPriceTypeEnum.PercentageUnitPriceDiscount.ToString()) 
            {
                // specialPriceValue is read as a percentage here, so 10 means 10% of normalPrice.
                decimal dValue = (normalPrice * specialPriceValue) / 100;
                tempSpecialPriceValue = normalPrice - dValue;
            }
            else if ( type == SpecialPriceTypeEnum.RelativeValueUnitPriceDiscount.ToString())
            {
                tempSpecialPriceValue = normalPrice - specialPriceValue;
            }
            else if ( type == SpecialPriceTypeEnum.PercentageUnitPriceSurcharge.ToString()) 
            {
                decimal dValue = (normalPrice * specialPriceValue) / 100;
                tempSpecialPriceValue = normalPrice + dValue;
            }
            else if ( type == SpecialPriceTypeEnum.RelativeValueUnitPriceSurcharge.ToString())
            {
                tempSpecialPriceValue = normalPrice + specialPriceValue;
            }
            else
            {
                tempSpecialPriceValue = specialPriceValue;
            }

            // Midpoint values go to the even digit: 1.0005 rounds to 1.000, while 1.0015 rounds to
            // 1.002.
            return Math.Round(tempSpecialPriceValue, 3);
        }

        #region car ewallet
        /// <summary>
        /// Finds the function row named "CarEWallet", collects the mandator Guids linked to it,
        /// loads their stations, and maps each station with its terminals, pumps and products into
        /// e-wallet models. Exceptions are not caught here.
        /// </summary>
        public IQueryable<StationModelForCarEWallet> GetStationsForCarEWallet()
        {
            // If no function has this name, function is null and the query on the next line fails
            // when it is enumerated.
            var function = _unitOfWork.FunctionRepository.GetAll().Where(f => f.FunctionName == "CarEWallet").FirstOrDefault();
            // This query is deferred and only runs when the foreach below enumerates it.
            var mandatorFunctions = _unitOfWork.MandatorFunctionRepository.GetAll().Where(fm => fm.FunctionId == function.Id);
            // The list is not deduplicated, so a mandator linked to the function by two rows has
            // its stations added twice.
            List<Guid?> mandatorGuidList = new List<Guid?>();
            List<com.selvenex.services.mppa.datamodel.Station> fullStationList;
            //find the mandadorguid
            foreach (com.selvenex.services.mppa.datamodel.MandatorFunction mandatorFunction in mandatorFunctions)
            {
                mandatorGuidList.Add(mandatorFunction.MandatorGuid);
            }
            fullStationList = new List<com.selvenex.services.mppa.datamodel.Station>();
            //check if in this mandator there are any stations

            foreach( var mandatorGuid in mandatorGuidList)
            {
                // One station query runs per mandator, and AddRange enumerates it immediately into
                // the combined list.
                var stationsForMandator = _unitOfWork.StationRepository.GetAll().Where( x=> x.MandatorGuid == mandatorGuid);
                fullStationList.AddRange(stationsForMandator);
            }

            List<StationModelForCarEWallet> stationEntities = new List<StationModelForCarEWallet>();

            if(fullStationList != null)
            {
                //find all the stations for this mandator
                foreach(var station in fullStationList)
                {
                    List<TerminalModelForCarEWallet> terminals = new List<TerminalModelForCarEWallet>();
                    var stationForEw = new StationModelForCarEWallet();

                    stationForEw.StationName = station.Name;
                    stationForEw.Street1 = station.Street1;
                    stationForEw.Street2 = station.Street2;
                    stationForEw.Town = station.Town;
                    stationForEw.Country = station.Country;
                    stationForEw.PostCode = station.PostCode;
                    stationForEw.Phone = station.Phone;
                    stationForEw.Fax = station.Fax;
                    stationForEw.Email = station.Email;
                    stationForEw.GPSLat = station.GPSLat;
                    stationForEw.GPSLong = station.GPSLong;
                    // SiteID carries the CardAcceptorID, which is the same key that
                    // GetStationByKey looks stations up by.
                    stationForEw.SiteID = station.CardAcceptorID;

                    // The mandator is queried again for every station, and MandatorID is filled
                    // with the mandator's Name rather than its Guid.
                    var mandator = _unitOfWork.MandatorRepository.GetAll().Where(m => m.Guid == station.MandatorGuid).FirstOrDefault();

                    stationForEw.MandatorID = mandator.Name;

                    //find its terminals and loop through them
                    if(station.Terminals != null)
                    {
                        foreach(var terminal in station.Terminals)
                        {
                            List<PumpModelForCarEWallet> pumpList = new List<PumpModelForCarEWallet>();
                            var terminalForEw = new TerminalModelForCarEWallet();
                            // Only login state and login and logoff timestamps are exposed for
                            // each terminal; its Guid and certificate are not.
                            terminalForEw.IsLoggedIn = terminal.IsLoggedIn;
                            terminalForEw.LogInTimeStamp = terminal.LogInTimeStamp;
                            terminalForEw.LogOffTimeStamp = terminal.LogOffTimeStamp;

                            //loop through the pumps of that terminal
                            if(terminal.Pumps != null)
                            {
                                foreach(var pump in terminal.Pumps)
                                {
                                    var pumpForEw = new PumpModelForCarEWallet();
                                    var productsForEw = new List<ProductModelForCarEWallet>();
                                    pumpForEw.PumpIdentifier = pump.PumpIdentifier;
                                    pumpForEw.PumpNumber = pump.PumpNumber;

                                    //find the products of that pump
                                    if(pump.ProductPumpLinks != null)
                                    {
                                        foreach(var productPumpLinks in pump.ProductPumpLinks)
                                        {
                                            var productModel = new ProductModelForCarEWallet();
                                            productModel.ProductCode = productPumpLinks.Product.ProductCode;
                                            // UnitPrice is passed through as the raw value,
                                            // without the string conversion or truncation used by
                                            // the other methods.
                                            productModel.UnitPrice = productPumpLinks.Product.UnitPrice;
                                            productModel.UnitMeasure = productPumpLinks.Product.UnitMeasure;
                                            productModel.AdditionalProductCode = productPumpLinks.Product.AdditionalProductCode;
                                            productModel.AdditionalProductInfo = productPumpLinks.Product.AdditionalProductInfo;

                                            productsForEw.Add(productModel);
                                        }
                                    }

                                    // Products is always a list, and it is empty when the pump has
                                    // no links.
                                    pumpForEw.Products = productsForEw;
                                    pumpList.Add(pumpForEw);
                                }
                            }
                            // Because pumpList is created for every terminal, a terminal without
                            // pumps gets an empty Pumps list here rather than null.
                            terminalForEw.Pumps = pumpList.ToList<PumpModelForCarEWallet>() ;
                            terminals.Add(terminalForEw);
                        }
                    }
                    stationForEw.Terminals = terminals;
                    //create a station entity
                   
                    stationEntities.Add(stationForEw);
                }
            // Stations are returned in mandator order, then in whatever order each station query
            // produced.
            var entities = stationEntities.AsQueryable();
            return entities;
            }
            else
            {
                var entities = new List<StationModelForCarEWallet>().AsQueryable();
                return entities;
            }
           
        }


        #endregion
        #endregion
    }
}
