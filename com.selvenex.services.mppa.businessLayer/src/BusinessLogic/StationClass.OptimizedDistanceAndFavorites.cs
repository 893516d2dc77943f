/*
 * Finds stations within a configured radius of a GPS position, shapes them into mobile-app models,
 * and toggles a user's favorite stations. The first method picks candidate stations by the
 * logged-in user's PSP flag and by which mandator functions (PSP, VELTATRO) are enabled. For each
 * station in range it then builds pumps and products, applying per-user special prices for non-PSP
 * users. The second method applies the same radius to an already mapped, caller-filtered station
 * query. Both read the radius from the "Range" app setting and return null instead of an empty
 * list when nothing is in range. Station, function and mandator data come through the shared
 * _unitOfWork, while the logged-in user comes from a UserClass built over a new MPPAEntities
 * context.
 */
using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Linq;
using System.Linq.Expressions;
using System.Web.Configuration;
using System.Web.Script.Serialization;
using com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.datamodel.UnitOfWork;
using com.selvenex.services.mppa.logger;

namespace com.selvenex.services.mppa.businessLayer.Models.BusinessLogic
{
    public partial class StationClass
    {
        /// <summary>
        /// Returns the stations within range of the caller's position, with pumps, products,
        /// favorite flag and mandator details. PSP users are served by the app's mandator when
        /// MobileAppId is given, or by every PSP-enabled mandator otherwise. mandatorGuid is read
        /// only for non-PSP users.
        /// </summary>
        public List<StationShortModel> GetDistanceForWelriRenMobileAppOptimized(Guid mandatorGuid, double GPSLat, double GPSLong, string MobileAppId)
        {
            // The radius is in meters, because GeoCoordinate.GetDistanceTo below returns meters.
            int range;
            //Calculate the Range
            string range2 = WebConfigurationManager.AppSettings["Range"];

            // If the setting is missing or not an integer, TryParse leaves range at 0, so only
            // stations at exactly the caller's coordinates pass the distance check. A setting of
            // "2000" keeps stations within 2 km.
            int.TryParse(range2, out range);
            double distance = 0;
            // Despite its name, this holds the caller's position and is the origin of every
            // distance measured below. GeoCoordinate throws if the latitude is outside -90..90 or
            // the longitude outside -180..180.
            var stationLocation = new GeoCoordinate(GPSLat, GPSLong);
            List<StationShortModel> shortStations = new List<StationShortModel>();
            UserClass userClass = new UserClass(new MPPAEntities());
            UserModel userinfo = userClass.GetUserLoggedIn();

            // stations and veltatroStations are per-query buffers. allStations collects every
            // candidate, and only it is measured later.
            List<Station> veltatroStations = new List<Station>();
            List<Station> stations = new List<Station>();
            List<Station> allStations = new List<Station>();

            // Any value other than true, including false, takes the non-PSP branch that filters by
            // mandatorGuid.
            if (userinfo.IsPSP == true)
            {
                if (MobileAppId != null)
                {
                    string FunctionName = "Payment Service Provider (PSP)";
                    // SingleOrDefault throws if more than one function carries this name.
                    Function pspFunction = _unitOfWork.FunctionRepository.GetAll().Where(f => f.FunctionName == FunctionName).SingleOrDefault();
                    int functionId = pspFunction != null ? pspFunction.Id : 0;
                    // If no PSP function row exists, functionId is 0 and only mandator functions
                    // with FunctionId 0 can match.
                    Mandator mandator =  _unitOfWork.MandatorRepository.GetAll().Where(m => m.MobileApplicationId == MobileAppId).FirstOrDefault();
                    MandatorFunction pspMandator = mandator == null ? null : _unitOfWork.MandatorFunctionRepository.GetAll().Where(f => f.FunctionId == functionId && f.MandatorGuid == mandator.Guid).FirstOrDefault();

                    //Check if PSP function is activated
                    if (pspMandator != null)
                    {
                        //Get Classic Stations
                        stations = _unitOfWork.StationRepository.GetAll()
                      .Where(x => x.MandatorGuid == mandator.Guid
                            && !string.IsNullOrEmpty(x.TerminalID)
                            && x.Protocol != "VELTATRO")
                      .ToList();

                    // This and the VELTATRO lookup below sit inside the PSP check. If the app's
                    // mandator lacks the PSP function, nothing is added and the method returns
                    // null. Classic stations here are not required to have a logged-in terminal,
                    // unlike the branch without an app id.
                    allStations.AddRange(stations);

                    //Check if Veltatro function is activated
                    int veltatroFunctionId = _unitOfWork.FunctionRepository.GetAll().FirstOrDefault(func => func.FunctionName == "VELTATRO").Id;
                    // The lookup above needs a function named "VELTATRO" to exist, since .Id is read
                    // from the FirstOrDefault result.
                    MandatorFunction veltatroMandatorFunction = _unitOfWork.MandatorFunctionRepository.GetAll().FirstOrDefault(mandatorFunc => mandatorFunc.FunctionId == veltatroFunctionId && mandatorFunc.MandatorGuid == mandator.Guid);
                    // VELTATRO stations join only when the mandator has that function enabled.
                    // They need a TerminalID, but no terminal has to be logged in.
                    if (veltatroMandatorFunction != null)
                    {
                        veltatroStations = _unitOfWork.StationRepository.GetAll()
                            .Where(x => x.Protocol == "VELTATRO" && !String.IsNullOrEmpty(x.TerminalID) && x.MandatorGuid == mandator.Guid).ToList<Station>();
                        allStations.AddRange(veltatroStations);
                    }
                    }
                }
                else
                {
                    string FunctionName = "Payment Service Provider (PSP)";
                    Function pspFunction = _unitOfWork.FunctionRepository.GetAll().Where(f => f.FunctionName == FunctionName).SingleOrDefault();
                    int functionId = pspFunction != null ? pspFunction.Id : 0;
                    // Builds the query of every mandator-function row for the PSP function. It
                    // runs when enumerated below.
                    IQueryable<MandatorFunction> pspMandatorFunctions = _unitOfWork.MandatorFunctionRepository.GetAll().Where(f => f.FunctionId == functionId);
                    List<Guid?> pspMandatorGuids = new List<Guid?>();
                    // The guids are copied into a list first, so this query finishes before the
                    // per-mandator station queries start. A mandator with two PSP rows appears
                    // twice, and its stations are then added twice.
                    foreach (MandatorFunction pspMandatorFunction in pspMandatorFunctions)
                    {
                        pspMandatorGuids.Add(pspMandatorFunction.MandatorGuid);
                    }

                    //Every mandator with PSP function activated
                    foreach (Guid? pspMandatorGuid in pspMandatorGuids)
                    {
                        //Get Classic Stations
                        stations = _unitOfWork.StationRepository.GetAll()
                      .Where(x => x.MandatorGuid == pspMandatorGuid
                            && !string.IsNullOrEmpty(x.TerminalID)
                            && x.Terminals.Any(t => t.IsLoggedIn)
                            && x.Protocol != "VELTATRO")
                      .ToList();

                        // stations is reassigned on every pass. AddRange is what accumulates the
                        // results across mandators.
                        allStations.AddRange(stations);

                        //Check if Veltatro function is activated  
                        int veltatroFunctionId = _unitOfWork.FunctionRepository.GetAll().FirstOrDefault(func => func.FunctionName == "VELTATRO").Id;
                        // VELTATRO stations are added per mandator, only for mandators that have
                        // that function as well as PSP.
                        MandatorFunction veltatroMandatorFunction = _unitOfWork.MandatorFunctionRepository.GetAll().FirstOrDefault(mandatorFunc => mandatorFunc.FunctionId == veltatroFunctionId && mandatorFunc.MandatorGuid == pspMandatorGuid);
                        if (veltatroMandatorFunction != null)
                        {
                            veltatroStations = _unitOfWork.StationRepository.GetAll()
                                .Where(x => x.Protocol == "VELTATRO" && !String.IsNullOrEmpty(x.TerminalID) && x.MandatorGuid == pspMandatorGuid)
                                .ToList<Station>();
                            allStations.AddRange(veltatroStations);
                        }
                    }
                }
            }
            else
            {
                // Non-PSP users see only the stations of the mandator given by mandatorGuid. The
                // VELTATRO function decides which query runs below.
                int veltatroFunctionId = _unitOfWork.FunctionRepository.GetAll().FirstOrDefault(func => func.FunctionName == "VELTATRO").Id;
                MandatorFunction veltatroMandatorFunction = _unitOfWork.MandatorFunctionRepository.GetAll().FirstOrDefault(mandatorFunc => mandatorFunc.FunctionId == veltatroFunctionId && mandatorFunc.MandatorGuid == mandatorGuid);
                //if veltatro function is activated get classic stations + veltatro stations
                if(veltatroMandatorFunction != null)
                { 
                    // && binds tighter than ||. This reads as (own mandator and a logged-in
                    // terminal) or (own mandator and VELTATRO), so VELTATRO stations are included even
                    // with no terminal logged in. A VELTATRO station matching both sides still appears
                    // once, since this is a single query.
                    allStations = _unitOfWork.StationRepository.GetAll()
                     .Where(x => x.MandatorGuid == mandatorGuid
                     && x.Terminals.Any(t => t.IsLoggedIn)
                     || x.Protocol == "VELTATRO" && x.MandatorGuid == mandatorGuid)
                     .ToList();
                }
                else
                {
                    // Without the VELTATRO function, only classic stations with at least one logged-in
                    // terminal are returned.
                    allStations = _unitOfWork.StationRepository.GetAll()
                   .Where(x => x.MandatorGuid == mandatorGuid
                     && x.Terminals.Any(t => t.IsLoggedIn)
                     && x.Protocol != "VELTATRO")
                   .ToList();
                }
            }
            // Each candidate is measured against the radius. If allStations is empty, for example
            // when the app's mandator lacks PSP, the loop does nothing and the method returns
            // null.
            foreach (Station station in allStations)
            {
                // Stations without both coordinates are skipped and never reach the result.
                if (station.GPSLat != null && station.GPSLong != null)
                {

                    //The location of our check in
                    var pinLocation = new GeoCoordinate((double)station.GPSLat.Value, (double)station.GPSLong.Value);

                    //Now we calculate the distance of the two locations
                    distance = stationLocation.GetDistanceTo(pinLocation);

                    //If the distance is larger than %range, then don't add
                    if (distance <= range)
                    {
                        // Collects the pumps of every terminal of this station. They are sorted by
                        // number when the model is built.
                        List<PumpShortModel> pumps = new List<PumpShortModel>();

                        // For a VELTATRO station, VELTATRO pumps are added from every terminal whether
                        // logged in or not. If that terminal is also logged in, its regular pumps
                        // are added as well.
                        foreach(Terminal terminal in station.Terminals)
                        {
                            //Si la protocol es veltatro
                            if(station.Protocol == "VELTATRO")
                            {
                                //obtenemos veltatro pumps
                                foreach(VeltatroPump veltatroPump in terminal.VeltatroPumps)
                                {
                                    // VELTATRO pumps carry no products, only an empty list.
                                    PumpShortModel veltatroPumpModel = new PumpShortModel();
                                    // PumpNo gives both the identifier text and the number. For
                                    // example, PumpNo 4 yields identifier "4" and number 4.
                                    veltatroPumpModel.PumpIdentifier = veltatroPump.PumpNo.ToString();
                                    veltatroPumpModel.PumpNumber = (int)veltatroPump.PumpNo;
                                    veltatroPumpModel.WorkstationId = terminal.WorkstationID;
                                    veltatroPumpModel.Products = new List<ProductModel>();
                                    pumps.Add(veltatroPumpModel);
                                }
                            }

                            //Si el terminal esta logado
                            if (terminal.IsLoggedIn)
                            {
                                //Obtenemos todas las pumps del terminal
                                foreach(Pump pump in terminal.Pumps)
                                {
                                    // Regular pumps come only from logged-in terminals and carry
                                    // the terminal's WorkstationID, so the app can tell which
                                    // terminal serves the pump.
                                    PumpShortModel pumpmodel = new PumpShortModel();
                                    pumpmodel.PumpIdentifier = pump.PumpIdentifier;
                                    pumpmodel.PumpNumber = pump.PumpNumber;
                                    pumpmodel.WorkstationId = terminal.WorkstationID;
                                    List<ProductModel> products = new List<ProductModel>();
                                    // When ProductPumpLinks is null, Products is never assigned
                                    // for this pump, unlike VELTATRO pumps, which get an empty list.
                                    if(pump.ProductPumpLinks != null)
                                    {
                                        //Obtenemos todos los productos de cada pump
                                        foreach (ProductPumpLink product in pump.ProductPumpLinks)
                                        {
                                            ProductModel productmodel = new ProductModel();
                                            // PSP users get the catalog price. Other users get
                                            // their UniquePrice for the product when one exists,
                                            // and the catalog price otherwise.
                                            if (userinfo.IsPSP == true)
                                            {
                                                // A missing additional product code is reported as 0
                                                // rather than null.
                                                productmodel.AdditionalProductCode = product.Product.AdditionalProductCode.HasValue ? product.Product.AdditionalProductCode.Value : (long?) 0 ;
                                                productmodel.AdditionalProductText = product.Product.AdditionalProductInfo;
                                                productmodel.ProductCode = product.Product.ProductCode;
                                                productmodel.UnitMeasure = product.Product.UnitMeasure;
                                                productmodel.Sequence = product.Sequence;
                                                productmodel.UnitPrice = product.Product.UnitPrice.ToString();
                                                products.Add(productmodel);
                                            }
                                            else
                                            {
                                                // This runs one query per product per pump. The
                                                // article code and user id both must match, and the
                                                // first match wins.
                                                UniquePrice uniqueprice = _unitOfWork.UniquePriceRepository.GetAll()
                                                    .Where(p => p.ArticleCode == product.Product.ProductCode && p.UserId == userinfo.Id)
                                                    .FirstOrDefault();

                                                if (uniqueprice != null)
                                                {
                                                    // A missing catalog price is passed to
                                                    // CalculateSpecialPrice as 0.
                                                    decimal finalPrice = CalculateSpecialPrice(uniqueprice.Type, uniqueprice.Value, product.Product.UnitPrice.HasValue ? product.Product.UnitPrice.Value:(decimal)0);
                                                    productmodel.AdditionalProductCode = product.Product.AdditionalProductCode.HasValue ? product.Product.AdditionalProductCode.Value:(long?) 0;
                                                    productmodel.AdditionalProductText = product.Product.AdditionalProductInfo;
                                                    // uniqueprice is non-null here, so this always takes
                                                    // ArticleCode, which the query matched to the
                                                    // product's ProductCode.
                                                    productmodel.ProductCode = uniqueprice != null ? uniqueprice.ArticleCode : product.Product.ProductCode;
                                                    productmodel.UnitMeasure = product.Product.UnitMeasure;
                                                    productmodel.Sequence = product.Sequence;
                                                    productmodel.UnitPrice = finalPrice.ToString();
                                                    products.Add(productmodel);
                                                }
                                                else
                                                {
                                                    productmodel.AdditionalProductCode = product.Product.AdditionalProductCode.HasValue ? product.Product.AdditionalProductCode.Value : (long?) 0;
                                                    productmodel.AdditionalProductText = product.Product.AdditionalProductInfo;
                                                    productmodel.ProductCode = product.Product.ProductCode;
                                                    productmodel.UnitMeasure = product.Product.UnitMeasure;
                                                    productmodel.Sequence = product.Sequence;
                                                    productmodel.UnitPrice = product.Product.UnitPrice.ToString();
                                                    products.Add(productmodel);
                                                }
                                            }
                                        }

                                        // Products are ordered by their link's Sequence. For
                                        // example, sequences 3, 1, 2 come out as 1, 2, 3.
                                        pumpmodel.Products = products.OrderBy(s => s.Sequence).ToList(); 
                                    }

                                    // The pump is added even when it has no product links, with
                                    // Products left unset.
                                    pumps.Add(pumpmodel);
                                }
                            }
                        }
                        // This looks up the station's own mandator, one query per station in
                        // range. It can differ from mandatorGuid in the PSP branches.
                        Mandator mandator = _unitOfWork.MandatorRepository.GetAll().Where(m => m.Guid == station.MandatorGuid).SingleOrDefault();
                        // Only the first logged-in terminal decides the environment.
                        var terminalLoggedIn = station.Terminals.FirstOrDefault(t => t.IsLoggedIn);
                        // EnviromentInUse is Indoor only when a logged-in terminal exists and its
                        // value is neither null nor "Outdoor". A null value or no logged-in
                        // terminal gives Outdoor. IsFavorite is true when any of the station's
                        // favorites belongs to the current user.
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
                            EnviromentInUse = terminalLoggedIn != null ? 
                            terminalLoggedIn.EnviromentInUse != null && terminalLoggedIn.EnviromentInUse != "Outdoor" ? StationEnviromentEnum.Indoor.ToString() 
                            : StationEnviromentEnum.Outdoor.ToString() : StationEnviromentEnum.Outdoor.ToString(),
                            IsFavorite = station.FavoriteStations.Where(s => s.UserId == userinfo.Id).Any(),
                            MandatorName = mandator.Name,
                            Protocol = station.Protocol,
                            MandatorLogo = mandator.MandatorLogo,
                            PreAuthAmount = Convert.ToInt32(mandator.Amount),
                            Currency = mandator.CurrencyCode
                        });
                    }
                }
            }
            // Callers get null, not an empty list, when no station is in range or none were
            // selected.
            return shortStations.Count > 0 ? shortStations : null;
        }

        /// <summary>
        /// Maps filteredStations into mixed models through MappedStationsToMixedForMobile, then
        /// keeps those within the configured radius of the given position. mandatorGuid is not read
        /// here.
        /// </summary>
        public List<MixedStationShortModel> GetDistanceForMixedStations(Guid mandatorGuid, double GPSLat, double GPSLong, IQueryable<Station> filteredStations)
        {
            int range;
            //Calculate the Range
            string range2 = WebConfigurationManager.AppSettings["Range"];

            // As above, a missing or non-numeric "Range" setting gives 0 meters, so only
            // exact-position matches are kept.
            int.TryParse(range2, out range);
            double distance = 0;
            var stationLocation = new GeoCoordinate(GPSLat, GPSLong);
            List<MixedStationShortModel> shortStations = new List<MixedStationShortModel>();
            // The mapping returns a query. It runs when the loop below enumerates it.
            IQueryable<MixedStationShortModel> ccStations = MappedStationsToMixedForMobile(filteredStations);

            var allStations = ccStations;

            foreach (MixedStationShortModel station in allStations)
            {
                // Mapped stations without both coordinates are dropped.
                if (station.GPSLat != null && station.GPSLong != null)
                {

                    //The location of our check in
                    var pinLocation = new GeoCoordinate((double)station.GPSLat.Value, (double)station.GPSLong.Value);

                    //Now we calculate the distance of the two locations
                    distance = stationLocation.GetDistanceTo(pinLocation);

                    //If the distance is larger than %range, then don't add
                    if (distance <= range)
                    {
                        // Each kept station is copied into a new model. Any property not listed
                        // here is left at its default in the result.
                        shortStations.Add(new MixedStationShortModel
                        {
                            CardAcceptorID = station.CardAcceptorID,
                            Guid = station.Guid,
                            Name = station.Name,
                            PostCode = station.PostCode,
                            Street1 = station.Street1,
                            Town = station.Town,
                            IsFavorite = station.IsFavorite,
                            Pumps = station.Pumps,
                            GPSLat = station.GPSLat,
                            GPSLong = station.GPSLong,
                            Type = station.Type,
                            EnviromentInUse = station.EnviromentInUse,
                            ChargingPoints = station.ChargingPoints,
                            MandatorName = station.MandatorName,
                            Protocol = station.Protocol,
                            MandatorLogo = station.MandatorLogo,
                            PreAuthAmount = station.PreAuthAmount,
                            Currency = station.Currency,
                            MandatorCurrency = station.MandatorCurrency,
                            CeWpPOIID = station.CeWpPOIID,
                            CeWProviderId = station.CeWProviderId
                        });
                    }
                }
            }
            // As in the method above, an empty result is returned as null.
            return shortStations.Count > 0 ? shortStations : null;
        }

        /// <summary>
        /// Toggles a favorite for the logged-in user. If no favorite row exists for this user and
        /// station, one is added; otherwise the existing row is deleted. The Message code reports
        /// which of the two happened and whether saving succeeded.
        /// </summary>
        public ResponseObject ChangeStatusFavoriteStation(StationGuidModel stationGuidModel)
        {
            UserClass userClass = new UserClass(new MPPAEntities());
            UserModel userinfo = userClass.GetUserLoggedIn();
            // new Guid throws FormatException for text that is not a GUID, and
            // ArgumentNullException for null. Both happen before any try block.
            Guid stationGuid = new Guid(stationGuidModel.StationGuid);
            var stationSearched = GetStations().Where(s => s.Guid == stationGuid);

            if (stationSearched == null)
            {
                return new ResponseObject
                {
                    Success = false,
                    Message = "NO_STATION"
                };
            }
            // Finds the current user's favorite row for this station. Whether one exists decides
            // between adding and deleting.
            var favoriteStationSearched = _unitOfWork.FavoriteStationRepository.GetAll().Where(f => f.UserId == userinfo.Id && f.StationGuid == stationGuid).FirstOrDefault();
            if (favoriteStationSearched == null || favoriteStationSearched == new FavoriteStation())
            {
                try
                {
                    FavoriteStation favoriteStation = new FavoriteStation()
                    {
                        UserId = userinfo.Id,
                        StationGuid = stationGuid
                    };
                    // The row exists only in the unit of work until Save persists it. A failure in
                    // either call is caught and reported as FAVORITE_STATION_NOT_ADDED.
                    _unitOfWork.FavoriteStationRepository.Add(favoriteStation);
                    _unitOfWork.Save();
                    return new ResponseObject
                    {
                        Success = true,
                        Message = "FAVORITE_STATION_ADDED"
                    };
                }
                catch (Exception ex)
                {
                    // The log records the endpoint, the exception message and any inner exception.
                    // When there is no inner exception, ?. yields null and only the label is
                    // written.
                    Log.WebAPI.Error("-----------------------------------------------");
                    Log.WebAPI.Error("Station/ChangeStatusFavoriteStation");
                    Log.WebAPI.Error("An error occured at adding a new favorite station.");
                    Log.WebAPI.Error("Message:" + ex.Message);
                    Log.WebAPI.Error("Inner Exception:" + ex.InnerException?.ToString());
                    return new ResponseObject
                    {
                        Success = false,
                        Message = "FAVORITE_STATION_NOT_ADDED"
                    };
                }
            }
            else
            {
                try
                {
                    // Deleting the row found above turns the favorite off. Save errors are logged
                    // the same way and reported as FAVORITE_STATION_NOT_DELETED.
                    _unitOfWork.FavoriteStationRepository.Delete(favoriteStationSearched);
                    _unitOfWork.Save();
                    return new ResponseObject
                    {
                        Success = true,
                        Message = "FAVORITE_STATION_DELETED"
                    };
                }
                catch (Exception ex)
                {
                    Log.WebAPI.Error("-----------------------------------------------");
                    Log.WebAPI.Error("Station/ChangeStatusFavoriteStation");
                    Log.WebAPI.Error("An error occured at deleting a new favorite station.");
                    Log.WebAPI.Error("Message:" + ex.Message);
                    Log.WebAPI.Error("Inner Exception:" + ex.InnerException?.ToString());
                    return new ResponseObject
                    {
                        Success = false,
                        Message = "FAVORITE_STATION_NOT_DELETED"
                    };
                }
            }
        }
    }
}
