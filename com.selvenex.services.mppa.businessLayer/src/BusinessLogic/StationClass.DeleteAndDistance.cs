/*
 * Removes a station together with the rows that depend on it, and selects stations that lie within
 * a configured radius of a GPS point. DeleteStation queues deletions through the _unitOfWork
 * repositories and commits them with one Save at the end. It answers with a JObject holding
 * success, message and exception fields. The three distance methods each read the "Range" app
 * setting, measure every station returned by a listing method with GeoCoordinate, and return the
 * matches or null. GetStationsForWelriRenMobileApp is one such listing: a mandator's stations that
 * have a logged-in terminal, with their pumps and products.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using com.selvenex.services.mppa.datamodel.UnitOfWork;
using com.selvenex.services.mppa.datamodel; using System.Data.Entity;
using System.Web.Configuration;
using System.Device.Location;
using com.selvenex.services.mppa.logger;

namespace com.selvenex.services.mppa.businessLayer.Models.BusinessLogic
{
    public partial class StationClass
    {
        public JObject DeleteStation(string cardAcceptorGuid)
        {
            // FirstOrDefault yields null when no station has this CardAcceptorID; the first access
            // to Terminals inside the try then throws, and the catch answers with
            // stations.FailedToDeleteStation.
            Station stationForDeleting = _unitOfWork.StationRepository.GetAll().Where(s => s.CardAcceptorID == cardAcceptorGuid).FirstOrDefault();

            JObject response = new JObject();
            try
            {
                if (stationForDeleting.Terminals.Any())
                {
                    
                        // Indexes run from Count() - 1 down to 0, and ElementAt reads each element
                        // by position. For example, with three terminals t takes 2, 1 and 0. The
                        // same pattern is used for pumps, VeltatroPumps and favourites below.
                        for (int t = stationForDeleting.Terminals.Count() - 1; t >= 0; t -= 1)
                        {
                            Terminal terminal = stationForDeleting.Terminals.ElementAt(t);

                            // A station with any transaction on any terminal is not deleted.
                            // Returning here skips Save, so deletes already queued for terminals
                            // with higher indexes are not committed by this method.
                            if (terminal.Transactions.Any())
                            {
                                response.Add(new JProperty("success", "false"));
                                response.Add(new JProperty("message", "stations.ExistingTransactionForStation"));
                                response.Add(new JProperty("exception", ""));

                                return response;
                            }

                            // Pumps and VeltatroPumps are queued for deletion before their terminal,
                            // so children go ahead of the parent they point to.
                            if (terminal.Pumps.Any())
                            {
                                for (int p = terminal.Pumps.Count() - 1; p >= 0; p -= 1 )
                                {
                                    Pump pump = terminal.Pumps.ElementAt(p);
                                    _unitOfWork.PumpRepository.Delete(pump);
                                }  
                            }

                            if(terminal.VeltatroPumps.Any())
                            {
                                for (int hp = terminal.VeltatroPumps.Count() - 1; hp >= 0; hp -= 1)
                                {
                                    VeltatroPump hpump = terminal.VeltatroPumps.ElementAt(hp);
                                    _unitOfWork.VeltatroPumpRepository.Delete(hpump);
                                }  
                            }
                            

                            // The terminal is queued only after its own pumps and VeltatroPumps.
                            _unitOfWork.TerminalRepository.Delete(terminal);
                        }
                    
                }

                // FavoriteStation rows are handled separately from terminals; they are queued
                // whether or not the station had terminals.
                if (stationForDeleting.FavoriteStations.Any())
                {
                    for (int fs = stationForDeleting.FavoriteStations.Count() - 1; fs >= 0; fs -= 1)
                    {
                        FavoriteStation favStation = stationForDeleting.FavoriteStations.ElementAt(fs);
                        
                        _unitOfWork.FavoriteStationRepository.Delete(favStation);
                    }
                }

                // The article and service mappings are removed by station Guid before the station
                // itself is queued. The single Save then commits every queued change of this call
                // together.
                _unitOfWork.ArticleStationMappingRepository.DeleteAll(stationForDeleting.Guid);
                _unitOfWork.ServiceStationMappingRepository.DeleteAll(stationForDeleting.Guid);
                _unitOfWork.StationRepository.Delete(stationForDeleting);
                _unitOfWork.Save();

                // These message values are keys such as "stations.SuccessDeleteStationMessage",
                // not display text.
                response.Add(new JProperty("success", "true"));
                response.Add(new JProperty("message", "stations.SuccessDeleteStationMessage"));
                response.Add(new JProperty("exception", ""));

                return response;
            }
            catch (Exception ex)
            {
                response.Add(new JProperty("success", "false"));
                response.Add(new JProperty("message", "stations.FailedToDeleteStation"));
                // The client gets an empty exception field.
                // The message and inner exception are written only to the log.
                response.Add(new JProperty("exception", ""));

                // The separator and method name group the lines of one failure in the WebAPI log.
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Station/DeleteStation");
                Log.WebAPI.Error("There is an error at deleting this station.");
                Log.WebAPI.Error("Message:" + ex.Message);
                Log.WebAPI.Error("Inner Exception:" + ex.InnerException?.ToString());

                return response;
            }

        }

        /// <summary>
        /// Returns the stations from GetStations whose distance to the given point is at most the
        /// "Range" setting. It returns null, not an empty list, when nothing matches.
        /// </summary>
        public List<StationModel> GetDistance(double GPSLat, double GPSLong)
        {
            int radius = 0;
            var range = WebConfigurationManager.AppSettings["Range"];
            // A missing or non-integer "Range" leaves radius at 0, so only stations at exactly the
            // given point would match.
            int.TryParse(range, out radius);

            double distance = 0.0;
            // GeoCoordinate rejects latitudes outside -90..90 and longitudes outside -180..180
            // with an ArgumentOutOfRangeException, which this method does not catch.
            var point = new GeoCoordinate(GPSLat, GPSLong);
            var list = new List<StationModel>();
            var stations = GetStations();
            foreach (StationModel _s in stations)
            { 
                // Stations without both coordinates are skipped, never included.
                if (_s.GPSLat.HasValue && _s.GPSLong.HasValue)
                {
                    var loc = new GeoCoordinate((double)_s.GPSLat.Value, (double)_s.GPSLong.Value);
                    // GetDistanceTo returns metres, so Range is read as metres. With Range "5000",
                    // a station 4,200 m away is kept and one 5,300 m away is dropped.
                    distance = point.GetDistanceTo(loc);
                    if (distance <= radius)
                    {
                        list.Add(_s);
                    }
                }
            }

            // Callers must handle null here as the "none in range" result.
            if (list.Count > 0)
            {
                return list;
            }
            else
                return null;
            
        }

        /// <summary>
        /// Same filter and null-on-empty result as GetDistance, applied to the stations that
        /// GetStationsForMobileApp returns for this mandator.
        /// </summary>
        public List<StationModelForMobile> GetDistanceForMobileApp(Guid mandatorGuid, double GPSLat, double GPSLong)
        {
            int radius = 0;
            var range = WebConfigurationManager.AppSettings["Range"];
            int.TryParse(range, out radius);

            double distance = 0.0;
            var point = new GeoCoordinate(GPSLat, GPSLong);
            var list = new List<StationModelForMobile>();
            var stations = GetStationsForMobileApp(mandatorGuid);
            foreach (StationModelForMobile _s in stations)
            {
                if (_s.GPSLat.HasValue && _s.GPSLong.HasValue)
                {
                    var loc = new GeoCoordinate((double)_s.GPSLat.Value, (double)_s.GPSLong.Value);
                    distance = point.GetDistanceTo(loc);
                    if (distance <= radius)
                    {
                        list.Add(_s);
                    }
                }
            }

            if (list.Count > 0)
            {
                return list;
            }
            else
                return null;

        }


        public IQueryable<StationModelForMobile> GetStationsForWelriRenMobileApp(Guid mandatorGuid)
        {
            // Only stations of this mandator with at least one terminal where IsLoggedIn is true
            // are selected; the query runs when the foreach below enumerates it.
            IQueryable<Station> stations = _unitOfWork.StationRepository.GetAll().Where(x => x.MandatorGuid == mandatorGuid && x.Terminals.Where(t => t.IsLoggedIn).Any());

            IList<StationModelForMobile> stationModel = new List<StationModelForMobile>();

            if (stations != null)
            {
                foreach (Station station in stations)
                {
                    StationModelForMobile stationToModel = new StationModelForMobile();
                    stationToModel.Guid = station.Guid;
                    stationToModel.CardAcceptorID = station.CardAcceptorID;
                    stationToModel.VATNumber = station.VatNumber;
                    stationToModel.Name = station.Name;
                    stationToModel.Street1 = station.Street1;
                    stationToModel.Street2 = station.Street2;
                    stationToModel.Town = station.Town;
                    stationToModel.Country = station.Country;
                    stationToModel.PostCode = station.PostCode;
                    stationToModel.Phone = station.Phone;
                    stationToModel.Fax = station.Fax;
                    stationToModel.Email = station.Email;
                    stationToModel.GPSLat = station.GPSLat;
                    stationToModel.GPSLong = station.GPSLong;
                    stationToModel.MandatorGuid = station.MandatorGuid;

                    // One pump list is created per station and shared by all of its logged-in
                    // terminals. Each terminal model gets this same list, which collects the pumps
                    // of every logged-in terminal of the station.
                    List<PumpModel> pumpsModelAtEndOfEvery = new List<PumpModel>();


                    if (station.Terminals != null)
                    {
                        foreach (Terminal terminal in station.Terminals)
                        {
                            // Pumps of terminals that are not logged in are left out of the
                            // station's pump list.
                            if (terminal.IsLoggedIn)
                            {
                                TerminalModel terminalToModel = new TerminalModel();
                                terminalToModel.Guid = terminal.Guid;
                                terminalToModel.IsLoggedIn = terminal.IsLoggedIn;
                                terminalToModel.LogInTimeStamp = terminal.LogInTimeStamp;
                                terminalToModel.LogOffTimeStamp = terminal.LogOffTimeStamp;
                                terminalToModel.WorkstationID = terminal.WorkstationID;
                                // A null StationGuid or TerminalGuid becomes Guid.Empty in the
                                // model.
                                terminalToModel.StationGuid = terminal.StationGuid.HasValue ? terminal.StationGuid.Value : Guid.Empty;

                                if (terminal.Pumps != null)
                                {

                                    foreach (Pump pump in terminal.Pumps)
                                    {
                                        PumpModel pumpToModel = new PumpModel();
                                        List<ProductModel> productList = new List<ProductModel>();
                                        pumpToModel.Guid = pump.Guid;
                                        pumpToModel.PumpIdentifier = pump.PumpIdentifier;
                                        pumpToModel.PumpNumber = pump.PumpNumber;
                                        pumpToModel.TerminalGuid = pump.TerminalGuid.HasValue ? pump.TerminalGuid.Value : Guid.Empty;

                                        // Each pump carries the WorkstationID of the terminal it
                                        // came from, so pumps merged into one station list stay
                                        // traceable.
                                        pumpToModel.WorkstationId = terminal.WorkstationID;

                                        if (pump.ProductPumpLinks != null)
                                        {
                                            foreach (ProductPumpLink productPump in pump.ProductPumpLinks)
                                            {
                                                ProductModel productToModel = new ProductModel();
                                                // A missing AdditionalProductCode is sent as 0.
                                                productToModel.AdditionalProductCode = productPump.Product.AdditionalProductCode.HasValue ? productPump.Product.AdditionalProductCode.Value : 0;
                                                productToModel.AdditionalProductText = productPump.Product.AdditionalProductInfo;
                                                productToModel.ProductCode = productPump.Product.ProductCode;
                                                productToModel.UnitMeasure = productPump.Product.UnitMeasure;
                                                productToModel.UnitPrice = productPump.Product.UnitPrice.ToString();
                                                productList.Add(productToModel);
                                            }
                                        }
                                        pumpToModel.Products = productList;
                                        pumpsModelAtEndOfEvery.Add(pumpToModel);
                                    }

                                }
                                terminalToModel.Pumps = pumpsModelAtEndOfEvery;
                            }

                        }
                    }

                    // The station's pumps are sorted by PumpNumber, so pumps numbered 3, 1, 2
                    // across terminals come out as 1, 2, 3.
                    stationToModel.Pumps = pumpsModelAtEndOfEvery.OrderBy(y => y.PumpNumber).ToList();


                    stationModel.Add(stationToModel);
                }
            }
            // Sorting happens in memory over the built list, by Town and then Street1. The
            // returned IQueryable no longer touches the database.
            IQueryable<StationModelForMobile> ret = stationModel.AsQueryable().OrderBy(z => z.Town).ThenBy(y => y.Street1);
            return ret;
        }


        /// <summary>
        /// Same range filter and null-on-empty rule as GetDistance, over
        /// GetStationsForWelriRenMobileApp.
        /// </summary>
        public List<StationModelForMobile> GetDistanceForWelriRenMobileApp(Guid mandatorGuid, double GPSLat, double GPSLong)
        {
            // Stations arrive already projected and limited to those with a logged-in terminal.
            // The radius check then runs in memory over that whole list.
            int radius = 0;
            var range = WebConfigurationManager.AppSettings["Range"];
            int.TryParse(range, out radius);

            double distance = 0.0;
            var point = new GeoCoordinate(GPSLat, GPSLong);
            var list = new List<StationModelForMobile>();
            var stations = GetStationsForWelriRenMobileApp(mandatorGuid);
            foreach (StationModelForMobile _s in stations)
            {
                if (_s.GPSLat.HasValue && _s.GPSLong.HasValue)
                {
                    var loc = new GeoCoordinate((double)_s.GPSLat.Value, (double)_s.GPSLong.Value);
                    distance = point.GetDistanceTo(loc);
                    if (distance <= radius)
                    {
                        list.Add(_s);
                    }
                }
            }

            // As in GetDistance, null marks "none within range".
            if (list.Count > 0)
            {
                return list;
            }
            else
                return null;
        }

    }
}
