/*
 * Turns a set of Station entities into short mobile station models, sorted with favorites first,
 * then by town and street. When the logged-in user's card has a VIN, it asks CarEWalletPPoI for
 * nearby pPOIs within a configured radius. It then keeps only stations whose CardAcceptorID
 * matches a pPOI site id, and records the pPOI and provider ids per site in two maps that later
 * fill each model. Each remaining station is mapped with its mandator data, a derived type and an
 * environment. Stations linked to a partner through StationGuid instead mark that partner as mixed
 * and are skipped, unless no partner is found.
 */
namespace com.selvenex.services.mppa.businessLayer.Models.BusinessLogic
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using com.selvenex.services.mppa.datamodel;
    using com.selvenex.services.mppa.datamodel.UnitOfWork;
    using com.selvenex.services.mppa.logger;

    public partial class StationClass
    {
        public IQueryable<MixedStationShortModel> MappedStationsToMixedForMobileImproved(IQueryable<Station> stations)
        {
            var stationModels = new List<MixedStationShortModel>();
            var userService = new UserClass(new MPPAEntities());
            // The user's Id is read without a null check, so this method needs a logged-in user.
            UserModel userinfo = userService.GetUserLoggedIn();
            var emptyMandatorGuid = System.Guid.Empty;
            // Sets the class-wide _card field, which other StationClass members share.
            _card = new CardClass(new MPPAEntities());
            CardModel card = _card.GetCardByUserId(userinfo.Id);
            var stationMap = new Dictionary<string, string>();
            var providerMap = new Dictionary<string, string>();
            // Filtering by pPOI runs only for a card with a VIN; otherwise every input station is
            // mapped.
            if (card != null && card.VIN != null)
            {
                List<Station> modifiedStations = new List<Station>();

                string radiusSetting = System.Web.Configuration.WebConfigurationManager.AppSettings["CeWRadius"];
                // If the setting is missing or not numeric, radius stays 0 and is passed on as 0.
                int.TryParse(radiusSetting, out int radius);
                var ppois = CarEWalletPPoI(card.VIN, radius);
                Log.WebAPI.Info("CarEWallet radius1 " + radius);
                if (ppois != null)
                {
                    foreach (var ppoi in ppois)
                    {
                        // Each pPOI scans every station, so a station matching several pPOIs is
                        // added to modifiedStations once per match.
                        foreach (Station station in stations)
                        {
                            if (ppoi.site_id == station.CardAcceptorID)
                            {
                                modifiedStations.Add(station);
                                // Dictionary.Add throws on a repeated site id; catching it keeps
                                // the first pPOI and provider recorded for that site and lets the
                                // loop go on.
                                try
                                {
                                    stationMap.Add(ppoi.site_id, ppoi.ppoi_id);
                                }
                                catch (Exception ex)
                                {
                                    Log.WebAPI.Info("CarEWallet adding a station to the stations map exception " + ex.Message);
                                }
                                try
                                {
                                    providerMap.Add(ppoi.site_id, ppoi.provider_id);
                                }
                                catch (Exception ex)
                                {
                                    Log.WebAPI.Info("CarEWallet adding a provider to the provider map exception " + ex.Message);
                                }
                                Log.WebAPI.Info("CarEWallet ppoi logic" + ppoi.site_id != null ? ppoi.site_id : " pPOI provider id " + ppoi.provider_id != null ? ppoi.provider_id : "");
                            }
                        }
                    }
                }
                // If no station matched any pPOI, the unfiltered input is kept, so the user still
                // gets every station.
                if (modifiedStations != null && modifiedStations.Any())
                {
                    stations = modifiedStations.AsQueryable();
                }
            }
            if (stations != null)
            {
                foreach (Station station in stations)
                {
                    var stationModel = new MixedStationShortModel();
                    // If the partner's model was already built, that model is retyped as mixed
                    // with no charging points and this station gets no model. Otherwise, if the
                    // partner entity is in the input, the entity is retyped as MixtStation. When
                    // it is mapped later, it fails the check at 139 and keeps that stored type. If
                    // neither is found, this station falls through and is mapped as a charging
                    // station.
                    if (station.StationGuid.HasValue)
                    {
                        var chargingStation = stations.Where(s => s.Guid == station.StationGuid).FirstOrDefault();
                        var foundStation = stationModels.Where(s => s.Guid == station.StationGuid).FirstOrDefault();
                        if (foundStation != null)
                        {
                            foundStation.Type = StationTypeEnum.MixtStation.ToString();
                            foundStation.ChargingPoints = new List<ChargingPointModel>();
                            continue;
                        }
                        if (chargingStation != null)
                        {
                            chargingStation.StationType = StationTypeEnum.MixtStation.ToString();
                            chargingStation.ChargingPoints = new List<ChargingPoint>();
                            continue;
                        }
                    }

                    stationModel.Guid = station.Guid;
                    stationModel.CardAcceptorID = station.CardAcceptorID;
                    stationModel.Name = station.Name;
                    stationModel.Street1 = station.Street1;
                    stationModel.Town = station.Town;
                    stationModel.PostCode = station.PostCode;
                    stationModel.GPSLat = station.GPSLat;
                    stationModel.GPSLong = station.GPSLong;
                    stationModel.Protocol = station.Protocol;
                    // The favorite flag is specific to the logged-in user.
                    stationModel.IsFavorite = station.FavoriteStations.Where(s => s.UserId == userinfo.Id).Any();


                    if (card != null && card.VIN != null)
                    {
                        // These scans act as lookups by CardAcceptorID; the ids stay null for a
                        // station with no matching pPOI.
                        if (stationMap != null && stationMap.Any())
                        {
                            foreach (KeyValuePair<string, string> item in stationMap)
                            {
                                if (item.Key == station.CardAcceptorID)
                                {
                                    stationModel.CeWpPOIID = item.Value;
                                    break;
                                }
                            }


                        }
                        foreach (KeyValuePair<string, string> item in providerMap)
                        {
                            if (item.Key == station.CardAcceptorID)
                            {
                                stationModel.CeWProviderId = item.Value;
                                break;
                            }
                        }
                    }

                    // SingleOrDefault throws if two mandators share the Guid. With no match, the
                    // mandator, currency and amount fields stay unset.
                    var mandator = _unitOfWork.MandatorRepository.GetAll().Where(m => m.Guid == station.MandatorGuid).SingleOrDefault();
                    if (mandator != null)
                    {
                        stationModel.MandatorName = mandator.Name;
                        stationModel.MandatorLogo = mandator.MandatorLogo;
                        stationModel.PreAuthAmount = Convert.ToInt32(mandator.Amount);
                        stationModel.Currency = mandator.CurrencyCode;
                        stationModel.MandatorCurrency = mandator.MandatorCurrency;
                    }

                    // Example: a station with a real mandator, a null StationType and a non-OICP
                    // protocol becomes StandardStation. Any other stored type except MixtStation
                    // becomes LNGStation.
                    if (station.StationGuid.HasValue)
                    {
                        stationModel.Type = StationTypeEnum.ChargingStation.ToString();
                    }
                    else if (station.MandatorGuid != emptyMandatorGuid && station.StationType != StationTypeEnum.MixtStation.ToString() &&
                        station.Protocol != "OICP")
                    {
                        stationModel.Type = station.StationType == null ? StationTypeEnum.StandardStation.ToString() : StationTypeEnum.LNGStation.ToString();
                    }
                    else
                    {
                        // Mixed stations, OICP stations and stations under the emptyMandatorGuid
                        // mandator keep their stored type.
                        stationModel.Type = station.StationType;
                    }

                    // Pumps is only initialised as empty here; no pump data is filled in.
                    stationModel.Pumps = new List<PumpShortModel>();

                    // VELTATRO and charging stations are Outdoor. Other stations take the
                    // environment of their first logged-in terminal: Outdoor when no terminal is
                    // logged in or its value is null or "Outdoor", and Indoor for any other value.
                    // A station with no terminals is Outdoor.
                    if (station.Protocol != "VELTATRO")
                    {
                        if (station.StationType == StationTypeEnum.ChargingStation.ToString())
                            stationModel.EnviromentInUse = StationEnviromentEnum.Outdoor.ToString();
                        else
                        {
                            if (station.Terminals.FirstOrDefault() != null)
                                if (station.Terminals.FirstOrDefault(t => t.IsLoggedIn)?.EnviromentInUse == null || station.Terminals.FirstOrDefault(t => t.IsLoggedIn).EnviromentInUse == "Outdoor")
                                    stationModel.EnviromentInUse = StationEnviromentEnum.Outdoor.ToString();
                                else
                                    stationModel.EnviromentInUse = StationEnviromentEnum.Indoor.ToString();
                            else
                                stationModel.EnviromentInUse = StationEnviromentEnum.Outdoor.ToString();
                        }
                    }
                    else if (station.Protocol == "VELTATRO")
                        stationModel.EnviromentInUse = StationEnviromentEnum.Outdoor.ToString();
                    stationModels.Add(stationModel);
                }
            }
            // Descending on a bool puts true first, so favorites lead. Town and street then sort
            // ascending.
            var sortedStations = stationModels.OrderByDescending(y => y.IsFavorite).ThenBy(z => z.Town).ThenBy(x => x.Street1);

            // The result is an in-memory list wrapped as IQueryable, so further query operators
            // run as LINQ to Objects.
            return sortedStations.AsQueryable();

        }
    }
}
