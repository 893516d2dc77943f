/*
 * Builds the short station list sent to the mobile app for the user returned by GetUserLoggedIn.
 * The input is first cut to stations that pass a login, mandator or protocol test. When the user's
 * card has a VIN, the list is narrowed further to sites returned by CarEWalletPPoI, and their ppoi
 * and provider ids are kept in two maps keyed by site id. Each remaining station becomes one
 * MixedStationShortModel, except charging stations linked to another station in the set through
 * StationGuid, which are folded into that station instead. Pumps and products are filled per
 * terminal, with prices set by the PSP flag and the user's UniquePrice rows, and favorites are
 * sorted first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Data.Entity.Validation;
using System.Device.Location;
using System.Data.Entity.Core.Objects;
using com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.datamodel.UnitOfWork;
using com.selvenex.services.mppa.businessLayer.Models;
using com.selvenex.services.mppa.logger;
using System.Configuration;
using com.selvenex.services.mppa.businessLayer.Models.BusinessLogic;
using com.selvenex.services.mppa.businessLayer.Models.Models;
using Newtonsoft.Json;
using RestSharp;

namespace com.selvenex.services.mppa.businessLayer.Models.BusinessLogic
{
    public partial class StationClass
    {
        #region GetAll
        /// <summary>
        /// Reads mandators, vehicle mappings and unique prices through _unitOfWork, and the
        /// mixed-station merge below depends on the order of filteredStations. The result is an
        /// in-memory list wrapped with AsQueryable, so further query operators on it run over
        /// objects.
        /// </summary>
        public IQueryable<MixedStationShortModel> MappedStationsToMixedForMobile(IQueryable<Station> filteredStations)
        {
            // Collects finished models. It is also searched by Guid below, so a charging station
            // reached after its partner can update the partner's model.
            List<MixedStationShortModel> stationList = new List<MixedStationShortModel>();
            UserClass user = new UserClass(new MPPAEntities());
            // userinfo.Id scopes the card lookup, the favorites flag and the UniquePrice rows, and
            // IsPSP selects the pricing path for products.
            UserModel userinfo = user.GetUserLoggedIn();

            // Guid.Empty is the mandator value that lets a station pass the filter without a
            // logged-in terminal; it also keeps such stations from being typed StandardStation
            // later.
            Guid EmptyMandatorGuid = Guid.Empty;
            // A station passes with any one of: a logged-in terminal, EmptyMandatorGuid as
            // mandator, protocol VELTATRO, or Hubject over OICP. Only the first of these needs a
            // logged-in terminal.
            IQueryable<Station> onlyLoggedIn = filteredStations.Where(station => station.Terminals.Any(t => t.IsLoggedIn) || station.MandatorGuid == EmptyMandatorGuid || station.Protocol == "VELTATRO" || (station.ProviderName == "Hubject" && station.Protocol == "OICP"));
            _card = new CardClass(new MPPAEntities());
            // The card decides whether the CarEWallet narrowing runs at all. No card or no VIN
            // leaves onlyLoggedIn as filtered above and the CeW ids on the models unset.
            CardModel card = _card.GetCardByUserId(userinfo.Id);
            // Both maps are keyed by site id, which is compared with CardAcceptorID, and both are
            // read again when each model is built.
            var carEWalletPpoIMap = new Dictionary<string, string>();
            var carEWalletProviderIdMap = new Dictionary<string, string>();
            if (card != null && card.VIN != null)
            {
                var onlyLoggedInWithCarEWallet = new List<Station>();
                var radius = ConfigurationManager.AppSettings["CeWRadius"];
                int overridenCeWRadius;
                // A missing or non-numeric CeWRadius setting leaves overridenCeWRadius at 0,
                // because TryParse sets its out value to 0 on failure; that 0 is what gets passed
                // on and logged.
                int.TryParse(radius, out overridenCeWRadius);
                var carEWalletData = CarEWalletPPoI(card.VIN, overridenCeWRadius);
                Log.WebAPI.Info("CarEWallet radius1 " + overridenCeWRadius);
                if (carEWalletData != null)
                {
                    foreach (var item in carEWalletData)
                    {
                        // onlyLoggedIn is enumerated once per CarEWallet item, and a station that
                        // matches several items is added to the list once per match.
                        foreach (var station in onlyLoggedIn)
                        {
                            if (item.site_id == station.CardAcceptorID)
                            {
                                onlyLoggedInWithCarEWallet.Add(station);
                                try
                                {
                                    // Dictionary.Add throws when the key is already present, so
                                    // for a repeated site id the first ppoi id is kept and the
                                    // later one is only logged.
                                    carEWalletPpoIMap.Add(item.site_id, item.ppoi_id);
                                }
                                catch (Exception ex)
                                {
                                    Log.WebAPI.Info("CarEWallet adding a station to the stations map exception " + ex.Message);
                                }
                                try
                                {
                                    // The provider map follows the same rule, so the first
                                    // provider id per site id is kept.
                                    carEWalletProviderIdMap.Add(item.site_id, item.provider_id);
                                }
                                catch (Exception ex)
                                {
                                    Log.WebAPI.Info("CarEWallet adding a provider to the provider map exception " + ex.Message);
                                }

                                Log.WebAPI.Info("CarEWallet ppoi logic" + item.site_id + " pPOI provider id " + item.provider_id);
                            }
                        }
                    }
                }

                // The set is replaced only when at least one site matched. If the lookup returned
                // null or none of its sites match a station, every station from the first filter
                // stays.
                if (onlyLoggedInWithCarEWallet != null && onlyLoggedInWithCarEWallet.Any())
                {
                    onlyLoggedIn = onlyLoggedInWithCarEWallet.AsQueryable();
                }
            }

            if (onlyLoggedIn != null)
            {
                foreach (Station station in onlyLoggedIn)
                {
                    MixedStationShortModel model = new MixedStationShortModel();
                    // A non-null StationGuid links this station to another station. What happens
                    // next depends on which of the two the loop reaches first.
                    if (station.StationGuid != null)
                    {
                        // MixedStation is the linked station in the source set, and MapStation is
                        // its model if it is already built. Example: charging station C links to
                        // S. If S was built before C, S's model becomes MixtStation and takes C's
                        // charging points. If C comes first, S itself is marked MixtStation and
                        // given C's charging points, so S later gets that type through its stored
                        // StationType. In both cases C gets no model of its own.
                        var MixedStation = onlyLoggedIn.Where(s => s.Guid == station.StationGuid).FirstOrDefault();
                        var MapStation = stationList.Where(s => s.Guid == station.StationGuid).FirstOrDefault();
                        if (MapStation != null)
                        {
                            // The model's charging points are replaced rather than merged, so any
                            // points built for S are dropped from its model.
                            MapStation.Type = StationTypeEnum.MixtStation.ToString();
                            MapStation.ChargingPoints = new List<ChargingPointModel>();
                            foreach (var item in station.ChargingPoints)
                            {
                                ChargingPointModel cp = new ChargingPointModel();
                                cp.Guid = item.Guid;
                                cp.EvseId = item.EvseId;
                                cp.MajorStatus = item.MajorStatus;
                                cp.MinorStatus = item.MinorStatus;
                                cp.TTL = item.TTL;
                                cp.Status = item.Status;
                                MapStation.ChargingPoints.Add(cp);
                            }
                            continue;
                        }
                        else if (MixedStation != null)
                        {
                            // When S is reached later, the type test and the charging point copy
                            // read StationType and ChargingPoints from this same S object.
                            MixedStation.StationType = StationTypeEnum.MixtStation.ToString();
                            MixedStation.ChargingPoints = new List<ChargingPoint>();
                            foreach (var item in station.ChargingPoints)
                            {
                                ChargingPoint cp = new ChargingPoint();
                                cp.Guid = item.Guid;
                                cp.EvseId = item.EvseId;
                                cp.MajorStatus = item.MajorStatus;
                                cp.MinorStatus = item.MinorStatus;
                                cp.TTL = item.TTL;
                                cp.Status = item.Status;
                                MixedStation.ChargingPoints.Add(cp);
                            }
                            continue;
                        }
                    }

                    // Reached by stations without StationGuid and by linked stations whose partner
                    // is not in the set; the type section below gives the latter Type
                    // ChargingStation.
                    model.Guid = station.Guid;
                    model.CardAcceptorID = station.CardAcceptorID;
                    model.Name = station.Name;
                    model.Street1 = station.Street1;
                    model.Town = station.Town;
                    model.PostCode = station.PostCode;
                    model.GPSLat = station.GPSLat;
                    model.GPSLong = station.GPSLong;
                    model.Protocol = station.Protocol;

                    // True when any FavoriteStations row belongs to the current user; this flag is
                    // the first sort key of the result.
                    model.IsFavorite = station.FavoriteStations.Where(s => s.UserId == userinfo.Id).Any();

                    // The CeW ids are filled only under the same card-and-VIN condition that built
                    // the maps, so in every other case both maps are empty.
                    if (card != null && card.VIN != null)
                    {
                        if (carEWalletPpoIMap != null && carEWalletPpoIMap.Any())
                        {
                            // The map is scanned for this station's CardAcceptorID; with no
                            // matching key, CeWpPOIID keeps its default.
                            foreach (var item in carEWalletPpoIMap)
                            {
                                if (item.Key == station.CardAcceptorID)
                                {
                                    model.CeWpPOIID = item.Value;
                                    break;
                                }
                            }
                        }

                        if (carEWalletProviderIdMap != null && carEWalletProviderIdMap.Any())
                        {
                            foreach (var item in carEWalletProviderIdMap)
                            {
                                if (item.Key == station.CardAcceptorID)
                                {
                                    model.CeWProviderId = item.Value;
                                    break;
                                }
                            }
                        }
                    }


                    // SingleOrDefault throws if more than one mandator shares this Guid. It gives
                    // null when none does, and then the mandator, pre-auth amount and currency
                    // fields stay unset.
                    Mandator mandator = _unitOfWork.MandatorRepository.GetAll().Where(m => m.Guid == station.MandatorGuid).SingleOrDefault();
                    if (mandator != null)
                    {
                        model.MandatorName = mandator.Name;
                        model.MandatorLogo = mandator.MandatorLogo;
                        model.PreAuthAmount = Convert.ToInt32(mandator.Amount);
                        model.Currency = mandator.CurrencyCode;
                        model.MandatorCurrency = mandator.MandatorCurrency;

                    }

                    if (station.StationGuid != null)
                    {
                        model.Type = StationTypeEnum.ChargingStation.ToString();

                    }
                    else
                    {
                        // Example: a station with a real mandator, a StationType other than
                        // MixtStation and protocol VELTATRO becomes StandardStation. A station
                        // with the Guid.Empty mandator, a MixtStation mark or the OICP protocol
                        // keeps its stored StationType.
                        if (station.MandatorGuid != EmptyMandatorGuid && station.StationType != StationTypeEnum.MixtStation.ToString() && station.Protocol != "OICP")
                        {
                            model.Type = StationTypeEnum.StandardStation.ToString();
                        }
                        else
                        {
                            model.Type = station.StationType;
                        }
                    }



                    // Copies every charging point into a fresh model; for a station marked mixed
                    // earlier, these are the points taken from its linked charging station.
                    if (station.ChargingPoints != null)
                    {
                        model.ChargingPoints = new List<ChargingPointModel>();
                        foreach (var item in station.ChargingPoints)
                        {
                            ChargingPointModel cp = new ChargingPointModel();
                            cp.Guid = item.Guid;
                            cp.EvseId = item.EvseId;
                            cp.MajorStatus = item.MajorStatus;
                            cp.MinorStatus = item.MinorStatus;
                            cp.TTL = item.TTL;
                            cp.Status = item.Status;
                            model.ChargingPoints.Add(cp);
                        }
                    }

                    // Pumps starts empty, so a station with no qualifying terminals returns an
                    // empty pump list rather than null.
                    model.Pumps = new List<PumpShortModel>();
                    // Charging stations and VELTATRO stations are always Outdoor. Otherwise the first
                    // logged-in terminal decides: it is Indoor only when that terminal states a
                    // value other than Outdoor. No terminals, no logged-in terminal, or a null
                    // value all give Outdoor.
                    if (station.Protocol != "VELTATRO")
                    {
                        if (station.StationType == StationTypeEnum.ChargingStation.ToString())
                            model.EnviromentInUse = StationEnviromentEnum.Outdoor.ToString();
                        else
                        {
                            if (station.Terminals.FirstOrDefault() != null)
                            {
                                if (station.Terminals.Where(t => t.IsLoggedIn).FirstOrDefault()?.EnviromentInUse == null || station.Terminals.Where(t => t.IsLoggedIn).FirstOrDefault()?.EnviromentInUse == StationEnviromentEnum.Outdoor.ToString())
                                    model.EnviromentInUse = StationEnviromentEnum.Outdoor.ToString();
                                else
                                    model.EnviromentInUse = StationEnviromentEnum.Indoor.ToString();
                            }
                            else
                                model.EnviromentInUse = StationEnviromentEnum.Outdoor.ToString();
                        }
                    }
                    else if (station.Protocol == "VELTATRO")
                        model.EnviromentInUse = StationEnviromentEnum.Outdoor.ToString();


                    foreach (Terminal terminal in station.Terminals)
                    {
                        // VELTATRO pumps are listed for every terminal, logged in or not, with an
                        // empty product list and no Guid. PumpNo must have a value, since .Value
                        // throws on null.
                        if (station.Protocol == "VELTATRO")
                        {
                            foreach (var pump in terminal.VeltatroPumps)
                            {
                                PumpShortModel modelpump = new PumpShortModel();

                                modelpump.PumpIdentifier = pump.PumpNo.ToString();
                                modelpump.PumpNumber = pump.PumpNo.Value;
                                modelpump.WorkstationId = terminal.WorkstationID;
                                modelpump.Products = new List<ProductModel>();
                                model.Pumps.Add(modelpump);
                            }
                        }

                        // Regular pumps come only from logged-in terminals, so a logged-in
                        // VELTATRO terminal adds both its VeltatroPumps and its Pumps to the same
                        // list.
                        if (terminal.IsLoggedIn)
                        {
                            foreach (Pump pump in terminal.Pumps)
                            {
                                // listNew holds base-priced products for a non-PSP user without a
                                // special price for them. listAll holds every product for a PSP
                                // user and only the special-priced products otherwise. The choice
                                // of list for the result is made after the product loop.
                                List<ProductModel> listNew = new List<ProductModel>();
                                PumpShortModel modelpump = new PumpShortModel();
                                modelpump.Guid = pump.Guid;
                                modelpump.PumpIdentifier = pump.PumpIdentifier;
                                modelpump.PumpNumber = pump.PumpNumber;
                                modelpump.WorkstationId = terminal.WorkstationID;
                                modelpump.TerminalGuid = terminal.Guid;
                                List<ProductModel> listAll = new List<ProductModel>();
                                if (pump.ProductPumpLinks != null)
                                {
                                    listNew.Clear();
                                    listAll.Clear();
                                    foreach (var product in pump.ProductPumpLinks)
                                    {
                                        bool itsSpecial = false;
                                        ProductModel model2 = new ProductModel();
                                        List<VehicleProducMappingForMobileModel> vehicleMappings = new List<VehicleProducMappingForMobileModel>();
                                        // IsPSP is nullable, and null takes the non-PSP path here,
                                        // the same as false.
                                        if (userinfo.IsPSP == true)
                                        {
                                            model2.Guid = product.Product.Guid.ToString();
                                            model2.AdditionalProductCode = product.Product.AdditionalProductCode.HasValue ? product.Product.AdditionalProductCode.Value : 0;
                                            model2.AdditionalProductText = product.Product.AdditionalProductInfo;
                                            model2.ProductCode = product.Product.ProductCode;
                                            model2.UnitMeasure = product.Product.UnitMeasure;
                                            model2.Sequence = product.Sequence;
                                            // ToString on a nullable price gives an empty string
                                            // when the product has no unit price.
                                            model2.UnitPrice = product.Product.UnitPrice.ToString();

                                            IQueryable<VehicleProductMapping> vehicleProductMappings = _unitOfWork.VehicleProductMappingRepository.GetAll().Where(vp => vp.ProductGuid == product.ProductGuid);

                                            foreach (var item in vehicleProductMappings)
                                            {
                                                VehicleProducMappingForMobileModel vehicleMapping = new VehicleProducMappingForMobileModel();
                                                vehicleMapping.VehicleType = item.VehicleType;
                                                vehicleMapping.LogoVehicle = item.LogoVehicle;
                                                // VideoPath holds several paths separated by ';'. A
                                                // null VideoPath stays null rather than becoming an
                                                // empty list.
                                                vehicleMapping.VideoPath = item.VideoPath?.Split(';').ToList();
                                                vehicleMappings.Add(vehicleMapping);
                                            }
                                            model2.VehicleProductMappings = vehicleMappings;

                                            listAll.Add(model2);
                                        }
                                        else
                                        {

                                            // The special price is matched by product code and
                                            // current user; FirstOrDefault takes one row if
                                            // several exist.
                                            UniquePrice uniquePrice = _unitOfWork.UniquePriceRepository.GetAll().Where(p => p.ArticleCode == product.Product.ProductCode && p.UserId == userinfo.Id).FirstOrDefault();
                                            if (uniquePrice != null)
                                            {
                                                itsSpecial = true;

                                                // CalculateSpecialPrice receives the rule type, its
                                                // value and the base price, and a missing base price
                                                // is passed as zero.
                                                decimal CalculatedSpecialPrice = CalculateSpecialPrice(uniquePrice.Type, uniquePrice.Value, product.Product.UnitPrice.HasValue ? product.Product.UnitPrice.Value : decimal.Zero);

                                                model2.Guid = product.Product.Guid.ToString();
                                                model2.AdditionalProductCode = product.Product.AdditionalProductCode.HasValue ? product.Product.AdditionalProductCode.Value : 0;
                                                model2.AdditionalProductText = product.Product.AdditionalProductInfo;
                                                // uniquePrice is never null in this branch, so the
                                                // ArticleCode matched by the query becomes the
                                                // product code.
                                                model2.ProductCode = uniquePrice != null ? uniquePrice.ArticleCode : product.Product.ProductCode;
                                                model2.UnitMeasure = product.Product.UnitMeasure;
                                                model2.Sequence = product.Sequence;
                                                model2.UnitPrice = CalculatedSpecialPrice.ToString();

                                                IQueryable<VehicleProductMapping> vehicleProductMappings = _unitOfWork.VehicleProductMappingRepository.GetAll().Where(vp => vp.ProductGuid == product.ProductGuid);

                                                foreach (var item in vehicleProductMappings)
                                                {
                                                    VehicleProducMappingForMobileModel vehicleMapping = new VehicleProducMappingForMobileModel();
                                                    vehicleMapping.VehicleType = item.VehicleType;
                                                    vehicleMapping.LogoVehicle = item.LogoVehicle;
                                                    vehicleMapping.VideoPath = item.VideoPath?.Split(';').ToList();
                                                    vehicleMappings.Add(vehicleMapping);
                                                }
                                                model2.VehicleProductMappings = vehicleMappings;

                                                if (itsSpecial)
                                                    listAll.Add(model2);
                                            }
                                            else
                                            {
                                                model2.Guid = product.Product.Guid.ToString();
                                                model2.AdditionalProductCode = product.Product.AdditionalProductCode.HasValue ? product.Product.AdditionalProductCode.Value : 0;
                                                model2.AdditionalProductText = product.Product.AdditionalProductInfo;
                                                model2.ProductCode = product.Product.ProductCode;
                                                model2.UnitMeasure = product.Product.UnitMeasure;
                                                model2.Sequence = product.Sequence;
                                                model2.UnitPrice = product.Product.UnitPrice.ToString();

                                                IQueryable<VehicleProductMapping> vehicleProductMappings = _unitOfWork.VehicleProductMappingRepository.GetAll().Where(vp => vp.ProductGuid == product.ProductGuid);

                                                foreach (var item in vehicleProductMappings)
                                                {
                                                    VehicleProducMappingForMobileModel vehicleMapping = new VehicleProducMappingForMobileModel();
                                                    vehicleMapping.VehicleType = item.VehicleType;
                                                    vehicleMapping.LogoVehicle = item.LogoVehicle;
                                                    vehicleMapping.VideoPath = item.VideoPath?.Split(';').ToList();
                                                    vehicleMappings.Add(vehicleMapping);
                                                }
                                                model2.VehicleProductMappings = vehicleMappings;

                                                if (!itsSpecial)
                                                    listNew.Add(model2);
                                            }
                                        }
                                    }

                                    // Only listAll is sorted by Sequence, while listNew keeps the
                                    // order of ProductPumpLinks. When ProductPumpLinks is null,
                                    // Products is not assigned here.
                                    modelpump.Products = listAll.OrderBy(s => s.Sequence).ToList();
                                }

                                // Counts all UniquePrice rows of the user, not only those for this
                                // pump, and the query runs once per pump. Example: a non-PSP user
                                // with a special price for product A, at a pump offering A and B,
                                // sees only A at the calculated price; with no UniquePrice rows
                                // the same user sees A and B at base price. A PSP user with
                                // UniquePrice rows gets listAll, which holds all products at base
                                // price.
                                var allPreauthProducts = _unitOfWork.UniquePriceRepository.GetAll().Where(p => p.UserId == userinfo.Id).ToList();
                                if (allPreauthProducts.Count == 0)
                                {
                                    // With no UniquePrice rows, PSP users get the sorted full
                                    // list. Non-PSP users and users with an unknown flag get a
                                    // copy of the pump carrying listNew, which then holds every
                                    // product.
                                    if (userinfo.IsPSP != null)
                                    {
                                        if (userinfo.IsPSP.Value)
                                        {
                                            model.Pumps.Add(modelpump);
                                        }
                                        else
                                        {
                                            model.Pumps.Add(new PumpShortModel { Guid = modelpump.Guid, PumpIdentifier = modelpump.PumpIdentifier, PumpNumber = modelpump.PumpNumber, TerminalGuid = modelpump.TerminalGuid, WorkstationId = modelpump.WorkstationId, Products = listNew });
                                        }
                                    }
                                    else
                                    {
                                        model.Pumps.Add(new PumpShortModel { Guid = modelpump.Guid, PumpIdentifier = modelpump.PumpIdentifier, PumpNumber = modelpump.PumpNumber, TerminalGuid = modelpump.TerminalGuid, WorkstationId = modelpump.WorkstationId, Products = listNew });
                                    }
                                }
                                else
                                {
                                    model.Pumps.Add(modelpump);
                                }
                            }
                        }
                    }

                    // VELTATRO and regular pumps share one list and are sorted together by PumpNumber.
                    model.Pumps = model.Pumps.OrderBy(p => p.PumpNumber).ToList();
                    stationList.Add(model);
                }
            }
            // Favorites come first, then stations are sorted by Town and then by Street1, both
            // ascending.
            return stationList.OrderByDescending(y => y.IsFavorite).ThenBy(z => z.Town).ThenBy(x => x.Street1).AsQueryable();
        }
        #endregion
    }
}
