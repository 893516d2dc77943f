/*
 * Builds detail records for the requested stations as seen by the logged-in user, and returns them
 * as a queryable over an in-memory list. Each requested Guid is looked up through _unitOfWork, and
 * Guids with no match are skipped. Each station that is found becomes a MixedStationShortModel
 * holding mandator data, a derived station type, charging points, an indoor/outdoor flag, and
 * pumps with their products. Prices depend on the user: PSP users get base prices, while other
 * users get CalculateSpecialPrice results where a UniquePrice row matches and base prices
 * elsewhere. The user is read once at the start and is used for both favourites and pricing.
 */
using com.selvenex.services.mppa.businessLayer.Models.Models;
using com.selvenex.services.mppa.datamodel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace com.selvenex.services.mppa.businessLayer.Models.BusinessLogic
{
    public partial class StationClass
    {

        /// <summary>
        /// Returns one entry per requested station that exists, with favourites first. A null
        /// request gives an empty result, but a non-null request whose stations list is null throws
        /// in the foreach.
        /// </summary>
        public IQueryable<MixedStationShortModel> GetStationsDetails(StationDetailRequestModel stations)
        {
            // Results are collected in memory, so the AsQueryable at the end wraps this list and
            // does not query the database again.
            List<MixedStationShortModel> response = new List<MixedStationShortModel>();
            // UserClass gets its own new MPPAEntities instance, separate from the one behind
            // _unitOfWork.
            UserClass userClass = new UserClass(new MPPAEntities());
            // userinfo is dereferenced (Id, IsPSP) below without a null check, so a user must be
            // logged in once any requested station is found.
            var userinfo = userClass.GetUserLoggedIn();
            // Used in the type decision below, where a mandator Guid equal to Guid.Empty counts as
            // having no mandator.
            Guid emptyGuid = Guid.Empty;
            if (stations != null)
            {
                foreach (var station in stations.stations)
                {

                    var mixedResult = new MixedStationShortModel();
                    // FirstOrDefault keeps only the first match. Unknown Guids are skipped, so the
                    // response can be shorter than the request and positions need not line up with
                    // it.
                    var stationDetails = _unitOfWork.StationRepository.GetAll().Where(s => s.Guid == station.Guid).FirstOrDefault();
                    if (stationDetails == null)
                        continue;
                    // The mixed path is chosen by the Type sent in the request, not by the stored
                    // StationType.
                    if (station.Type == StationTypeEnum.MixtStation.ToString())
                    {
                        // A mixed station starts with an empty list. The charging point copy below
                        // replaces it whenever stationDetails.ChargingPoints is non-null.
                        mixedResult.ChargingPoints = new List<ChargingPointModel>();
                        // Looks for a station whose StationGuid points at the requested one. Only
                        // the first such linked station is used.
                        var stationWithchargingPoints = _unitOfWork.StationRepository.GetAll().Where(s => s.StationGuid == station.Guid).FirstOrDefault();
                        if (stationWithchargingPoints != null)
                        {
                            foreach (var chargingPoint in stationWithchargingPoints.ChargingPoints)
                            {
                                // Each copy is added to the loaded station's own ChargingPoints
                                // collection. The later copy into ChargingPointModel therefore
                                // includes the linked station's points along with the station's
                                // own points.
                                ChargingPoint cp = new ChargingPoint();
                                cp.Guid = chargingPoint.Guid;
                                cp.EvseId = chargingPoint.EvseId;
                                cp.MajorStatus = chargingPoint.MajorStatus;
                                cp.MinorStatus = chargingPoint.MinorStatus;
                                cp.TTL = chargingPoint.TTL;
                                cp.Status = chargingPoint.Status;
                                stationDetails.ChargingPoints.Add(cp);
                            }
                        }
                    }

                    mixedResult.Guid = stationDetails.Guid;
                    mixedResult.CardAcceptorID = stationDetails.CardAcceptorID;
                    mixedResult.Name = stationDetails.Name;
                    mixedResult.Street1 = stationDetails.Street1;
                    mixedResult.Town = stationDetails.Town;
                    mixedResult.PostCode = stationDetails.PostCode;
                    mixedResult.GPSLat = stationDetails.GPSLat;
                    mixedResult.GPSLong = stationDetails.GPSLong;
                    mixedResult.Protocol = stationDetails.Protocol;
                    // True when any favourite row of this station belongs to the current user; the
                    // final sort puts these stations first.
                    mixedResult.IsFavorite = stationDetails.FavoriteStations.Where(f => f.UserGuid == userinfo.Id).Any();
                    // SingleOrDefault throws if more than one mandator shares the Guid. If there
                    // is no match, the mandator fields keep their defaults.
                    var mandator = _unitOfWork.MandatorRepository.GetAll().Where(m => m.Guid == stationDetails.MandatorGuid).SingleOrDefault();
                    if (mandator != null)
                    {
                        mixedResult.MandatorName = mandator.Name;
                        mixedResult.MandatorLogo = mandator.MandatorLogo;
                        mixedResult.PreAuthAmount = Convert.ToInt32(mandator.Amount);
                        mixedResult.Currency = mandator.CurrencyCode;
                        mixedResult.MandatorCurrency= mandator.MandatorCurrency;
                    }
                        

                    // A set StationGuid always gives ChargingStation, whatever the stored type.
                    // Otherwise, a station with a mandator, a stored type other than MixtStation
                    // and a protocol other than OICP becomes StandardStation when its stored type
                    // is null and LNGStation for any other value. All other stations, for example
                    // any OICP station, keep their stored StationType, which may be null.
                    if (stationDetails.StationGuid.HasValue)
                    {
                        mixedResult.Type = StationTypeEnum.ChargingStation.ToString();

                    }
                    else if (stationDetails.MandatorGuid != emptyGuid && stationDetails.StationType != StationTypeEnum.MixtStation.ToString() && stationDetails.Protocol != "OICP")
                    {
                        mixedResult.Type = stationDetails.StationType == null ? StationTypeEnum.StandardStation.ToString() : StationTypeEnum.LNGStation.ToString();
                    }
                    else
                    {
                        mixedResult.Type = stationDetails.StationType;
                    }

                    // Copies every charging point, including those added in the mixed branch, into
                    // response models. When the collection is null, the list created in the mixed
                    // branch (if any) is kept.
                    if (stationDetails.ChargingPoints != null)
                    {
                        mixedResult.ChargingPoints = new List<ChargingPointModel>();
                        foreach (var chargingPoint in stationDetails.ChargingPoints)
                        {
                            ChargingPointModel cp = new ChargingPointModel();
                            cp.Guid = chargingPoint.Guid;
                            cp.EvseId = chargingPoint.EvseId;
                            cp.MajorStatus = chargingPoint.MajorStatus;
                            cp.MinorStatus = chargingPoint.MinorStatus;
                            cp.TTL = chargingPoint.TTL;
                            cp.Status = chargingPoint.Status;
                            mixedResult.ChargingPoints.Add(cp);
                        }
                    }
                    // Pumps is always non-null, even for a station with no terminals.
                    mixedResult.Pumps = new List<PumpShortModel>();
                    // VELTATRO and charging stations are always Outdoor. Otherwise Indoor is reported
                    // only when the first logged-in terminal names an environment other than
                    // Outdoor. No terminals, no logged-in terminal or a null value all give
                    // Outdoor.
                    if (stationDetails.Protocol != "VELTATRO")
                    {
                        // This tests the stored StationType, not the derived Type above. A station
                        // typed ChargingStation only through StationGuid therefore still goes
                        // through the terminal check.
                        if (stationDetails.StationType == StationTypeEnum.ChargingStation.ToString())
                            mixedResult.EnviromentInUse = StationEnviromentEnum.Outdoor.ToString();
                        else if (stationDetails.Terminals.FirstOrDefault() != null)
                        {
                            if (stationDetails.Terminals.FirstOrDefault(t => t.IsLoggedIn == true)?.EnviromentInUse == null ||
                                stationDetails.Terminals.FirstOrDefault(t => t.IsLoggedIn == true)?.EnviromentInUse == StationEnviromentEnum.Outdoor.ToString())
                                mixedResult.EnviromentInUse = StationEnviromentEnum.Outdoor.ToString();
                            else
                                mixedResult.EnviromentInUse = StationEnviromentEnum.Indoor.ToString();
                        }
                        else
                            mixedResult.EnviromentInUse = StationEnviromentEnum.Outdoor.ToString();
                    }
                    else if(stationDetails.Protocol == "VELTATRO")
                        mixedResult.EnviromentInUse = StationEnviromentEnum.Outdoor.ToString();

                    // VELTATRO pumps are listed for every terminal, logged in or not, with an empty
                    // product list and no Guid or TerminalGuid. Regular pumps come only from
                    // logged-in terminals. PumpNo must have a value or .Value throws.
                    foreach (var terminal in stationDetails.Terminals)
                    {
                        // A VELTATRO terminal that is logged in also passes the IsLoggedIn check
                        // below, so the same terminal can contribute both kinds of pump.
                        if(stationDetails.Protocol == "VELTATRO")
                        {
                            foreach (var veltatroPump in terminal.VeltatroPumps)
                            {
                                PumpShortModel veltatroPumpShort = new PumpShortModel();
                                // The identifier is the pump number as text, so PumpNo 3 gives
                                // "3".
                                veltatroPumpShort.PumpIdentifier = veltatroPump.PumpNo.ToString();
                                veltatroPumpShort.PumpNumber = veltatroPump.PumpNo.Value;
                                veltatroPumpShort.WorkstationId = terminal.WorkstationID;
                                veltatroPumpShort.Products = new List<ProductModel>();
                                mixedResult.Pumps.Add(veltatroPumpShort);
                            }
                        }
                        if (terminal.IsLoggedIn)
                        {
                            foreach (var pump in terminal.Pumps)
                            {
                                // productModels collects products for non-PSP users that have no
                                // special price, in link order. orderedProductModels collects PSP
                                // products and special-priced products and is later sorted by
                                // Sequence.
                                List<ProductModel> productModels = new List<ProductModel>();
                                PumpShortModel pumpShort = new PumpShortModel();
                                pumpShort.Guid = pump.Guid;
                                pumpShort.PumpIdentifier = pump.PumpIdentifier;
                                pumpShort.PumpNumber = pump.PumpNumber;
                                pumpShort.WorkstationId = terminal.WorkstationID;
                                pumpShort.TerminalGuid = terminal.Guid;
                                List<ProductModel> orderedProductModels = new List<ProductModel>();
                                // When ProductPumpLinks is null, pumpShort.Products is never
                                // assigned and both lists stay empty.
                                if (pump.ProductPumpLinks != null)
                                {
                                    productModels.Clear();
                                    orderedProductModels.Clear();
                                    foreach (var product in pump.ProductPumpLinks)
                                    {
                                        bool special = false;
                                        ProductModel productModel = new ProductModel();
                                        List<VehicleProducMappingForMobileModel> vehicleProducMappingForMobileModels = new List<VehicleProducMappingForMobileModel>();
                                        // A null IsPSP counts as not PSP here, the same as false.
                                        if (userinfo.IsPSP.HasValue && userinfo.IsPSP.Value == true)
                                        {
                                            // PSP users get every linked product at its base
                                            // price, with no special price lookup.
                                            productModel.Guid = product.Product.Guid.ToString();
                                            // A missing additional product code becomes 0.
                                            productModel.AdditionalProductCode = product.Product.AdditionalProductCode.HasValue ? product.Product.AdditionalProductCode.Value : 0;
                                            productModel.AdditionalProductText = product.Product.AdditionalProductInfo;
                                            productModel.ProductCode = product.Product.ProductCode;
                                            productModel.UnitMeasure = product.Product.UnitMeasure;
                                            productModel.Sequence = product.Sequence;
                                            // UnitPrice is nullable (see the ?? 0 below), and a
                                            // null value turns into an empty string. Non-null
                                            // values are formatted with the current culture.
                                            productModel.UnitPrice = product.Product.UnitPrice.ToString();
                                            // Vehicle mappings are queried once for each linked
                                            // product, and each mapping becomes one mobile model.
                                            var vehicleProducts = _unitOfWork.VehicleProductMappingRepository.GetAll().Where(vp => vp.ProductGuid == product.ProductGuid);
                                            foreach (var vehicleMapping in vehicleProducts)
                                            {
                                                VehicleProducMappingForMobileModel model = new VehicleProducMappingForMobileModel();
                                                model.VehicleType = vehicleMapping.VehicleType;
                                                model.LogoVehicle = vehicleMapping.LogoVehicle;
                                                // VideoPath holds several paths joined by ';', so
                                                // "a.mp4;b.mp4" gives two entries. A null path stays
                                                // null instead of becoming an empty list.
                                                model.VideoPath = vehicleMapping.VideoPath?.Split(';').ToList();
                                                vehicleProducMappingForMobileModels.Add(model);
                                            }
                                            productModel.VehicleProductMappings = vehicleProducMappingForMobileModels;
                                            orderedProductModels.Add(productModel);
                                        }
                                        else
                                        {
                                            // Looks for a price row for this user whose
                                            // ArticleCode matches the product code; only the first
                                            // match is used.
                                            var SpecialPrice = _unitOfWork.UniquePriceRepository.GetAll().Where(p => p.ArticleCode == product.Product.ProductCode
                                            && p.UserId == userinfo.Id).FirstOrDefault();
                                            if (SpecialPrice != null)
                                            {
                                                special = true;
                                                // A missing base price is passed as 0. How Type and
                                                // Value change the price is decided inside
                                                // CalculateSpecialPrice.
                                                var price = CalculateSpecialPrice(SpecialPrice.Type, SpecialPrice.Value, product.Product.UnitPrice ?? 0);
                                                productModel.Guid = product.Product.Guid.ToString();
                                                productModel.AdditionalProductCode = product.Product.AdditionalProductCode.HasValue ? product.Product.AdditionalProductCode.Value : 0;
                                                productModel.AdditionalProductText = product.Product.AdditionalProductInfo;
                                                // SpecialPrice is non-null in this branch, so
                                                // ProductCode takes the ArticleCode that the query
                                                // matched against the product code.
                                                productModel.ProductCode = SpecialPrice != null ? SpecialPrice.ArticleCode : product.Product.ProductCode;
                                                productModel.UnitMeasure = product.Product.UnitMeasure;
                                                productModel.Sequence = product.Sequence;
                                                productModel.UnitPrice = price.ToString();
                                                var vehicleProducts = _unitOfWork.VehicleProductMappingRepository.GetAll().Where(vp => vp.ProductGuid == product.ProductGuid);
                                                foreach (var vehicleMapping in vehicleProducts)
                                                {
                                                    VehicleProducMappingForMobileModel model = new VehicleProducMappingForMobileModel();
                                                    model.VehicleType = vehicleMapping.VehicleType;
                                                    model.LogoVehicle = vehicleMapping.LogoVehicle;
                                                    model.VideoPath = vehicleMapping.VideoPath?.Split(';').ToList();
                                                    vehicleProducMappingForMobileModels.Add(model);
                                                }
                                                productModel.VehicleProductMappings = vehicleProducMappingForMobileModels;
                                                // special was set to true at the start of this
                                                // branch, so every special-priced product goes to
                                                // orderedProductModels. In the else branch it stays
                                                // false, so base-priced products go to
                                                // productModels.
                                                if(special)
                                                    orderedProductModels.Add(productModel);
                                            }
                                            else
                                            {
                                                productModel.Guid = product.Product.Guid.ToString();
                                                productModel.AdditionalProductCode = product.Product.AdditionalProductCode.HasValue ? product.Product.AdditionalProductCode.Value : 0;
                                                productModel.AdditionalProductText = product.Product.AdditionalProductInfo;
                                                productModel.ProductCode = product.Product.ProductCode;
                                                productModel.UnitMeasure = product.Product.UnitMeasure;
                                                productModel.Sequence = product.Sequence;
                                                productModel.UnitPrice = product.Product.UnitPrice.ToString();
                                                var vehicleProducts = _unitOfWork.VehicleProductMappingRepository.GetAll().Where(vp => vp.ProductGuid == product.ProductGuid);
                                                foreach (var vehicleMapping in vehicleProducts)
                                                {
                                                    VehicleProducMappingForMobileModel model = new VehicleProducMappingForMobileModel();
                                                    model.VehicleType = vehicleMapping.VehicleType;
                                                    model.LogoVehicle = vehicleMapping.LogoVehicle;
                                                    model.VideoPath = vehicleMapping.VideoPath?.Split(';').ToList();
                                                    vehicleProducMappingForMobileModels.Add(model);
                                                }
                                                productModel.VehicleProductMappings = vehicleProducMappingForMobileModels;
                                                if (special == false)
                                                    productModels.Add(productModel);
                                            }
                                        }

                                    }
                                    // Sorts by Sequence, so links with Sequence 2 then 1 come out
                                    // as 1, 2. productModels is not sorted and keeps the link
                                    // order.
                                    pumpShort.Products = orderedProductModels.OrderBy(s => s.Sequence).ToList();
                                }
                                // Loads all of the user's special prices, once per pump. Only
                                // whether the list is empty matters, and that decides which
                                // product list the pump carries.
                                var SpecialPrices = _unitOfWork.UniquePriceRepository.GetAll().Where(p => p.UserId == userinfo.Id).ToList();
                                // With no special prices, a PSP user gets the sorted list holding
                                // all products, while any other user gets productModels at base
                                // prices. With any special price, pumpShort is used as is. For a
                                // non-PSP user it then holds only products that have a matching
                                // special price, and products without one are left out. A PSP user
                                // gets the full sorted list in both cases.
                                if (SpecialPrices.Count ==0)
                                {
                                    if (userinfo.IsPSP != null)
                                    {
                                        if (userinfo.IsPSP.Value)
                                        {
                                            mixedResult.Pumps.Add(pumpShort);
                                        }
                                        else
                                        {
                                            // Same pump data as pumpShort, but the product list is
                                            // swapped for productModels.
                                            mixedResult.Pumps.Add(new PumpShortModel() { Guid = pumpShort.Guid, PumpIdentifier = pumpShort.PumpIdentifier, PumpNumber = pumpShort.PumpNumber, TerminalGuid = pumpShort.TerminalGuid, WorkstationId = pumpShort.WorkstationId, Products = productModels });
                                        }
                                    }
                                    else
                                    {
                                        // An IsPSP of null is handled like false.
                                        mixedResult.Pumps.Add(new PumpShortModel() { Guid = pumpShort.Guid, PumpIdentifier = pumpShort.PumpIdentifier, PumpNumber = pumpShort.PumpNumber, TerminalGuid = pumpShort.TerminalGuid, WorkstationId = pumpShort.WorkstationId, Products = productModels });
                                    }
                                }
                                else
                                {
                                    mixedResult.Pumps.Add(pumpShort);
                                }
                            }
                        }
                        // The list is re-sorted after each terminal so VELTATRO and regular pumps end
                        // up in PumpNumber order. OrderBy is stable, so pumps with equal numbers
                        // keep the order they were added.
                        mixedResult.Pumps = mixedResult.Pumps.OrderBy(p => p.PumpNumber).ToList();
                        
                    }
                    // Added even when the station has no pumps or charging points.
                    response.Add(mixedResult);
                }
            }
            // Descending order on a bool puts true first. Ties are then ordered by Town and then
            // by Street1, both ascending with the default string comparer.
            return response.OrderByDescending(y => y.IsFavorite).ThenBy(z=> z.Town).ThenBy(x=> x.Street1).AsQueryable();
        }
        
    }
}
