/*
 * Web API endpoints for a mobile SDK user that choose which stations the caller may see and pass
 * them to StationClass for mapping, distance calculation or product lookup. Each endpoint builds
 * its own UserClass, checks the SDK session, resolves the caller's mandator GUID from the identity
 * name, then queries MPPAEntities directly. Station selection has two branches. PSP users collect
 * stations of every mandator holding the PSP function, or only of the mandator tied to a given
 * mobile application. Other users get stations of their own mandator, filtered by whether it holds
 * the "Charging Point" and "VELTATRO" functions. The two station-listing endpoints repeat this
 * selection logic line for line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using com.selvenex.services.mppa.businessLayer.Models;
using com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.api.App_Start;
using Utils = com.selvenex.services.mppa.api.Assets.Utils;
using com.selvenex.services.mppa.businessLayer.Models.BusinessLogic;

namespace com.selvenex.services.mppa.core.WebApi.Controllers
{
    public class StationV2Controller : ApiController
    {
        #region Local fields

        /// <summary>
        /// Reassigned on each request. GetMandatorGuid also overwrites it, so after that call it
        /// holds the instance created there.
        /// </summary>
        private UserClass _users;
        private StationClass _station;

        #endregion

        #region Help functions

        /// <summary>
        /// Looks up the user by User.Identity.Name with a fresh UserClass and returns that user's
        /// MandatorGuid. If the lookup yields null, reading MandatorGuid throws
        /// NullReferenceException.
        /// </summary>
        private Guid GetMandatorGuid()
        {
            _users = new UserClass(new MPPAEntities());
            string validUserMail = User.Identity.Name;
            UserModel validUser = _users.GetUserInfoByUsername(validUserMail);
            Guid mandatorGuid = validUser.MandatorGuid;
            return mandatorGuid;
        }

        #endregion

        #region Station controller

        #region V2

        /// <summary>
        /// An optional body selects a single mobile application's mandator for PSP users; a null
        /// body means all PSP mandators. Non-PSP users ignore the body entirely.
        /// </summary>
        [Route("api/controllers/v2/station/GetMixedStationsMobile")]
        [HttpPost]
        [SDKCookieAuthorize]
        public IQueryable<MixedStationShortModel> GetMixedStationsMobile([FromBody] MobileApplicationModel MobileAppId)
        {
            _users = new UserClass(new MPPAEntities());
            UserModel loggedUser = _users.GetUserLoggedIn();
            // Runs before any station data is read, so the session is validated ahead of every
            // query below.
            Utils.CheckSDKMobileSessionValidity(_users, loggedUser);
            Guid mandatorGuid = GetMandatorGuid();
            _station = new StationClass(new MPPAEntities());

            // A separate context from the ones handed to UserClass and StationClass. The Station
            // entities loaded through it are later passed to StationClass as an in-memory list.
            MPPAEntities entity = new MPPAEntities();

            List<Station> stations = new List<Station>();
            List<Station> mixedStations = new List<Station>();
            List<Station> veltatroStations = new List<Station>();

            IQueryable<MixedStationShortModel> mappedStations;

            if (loggedUser.IsPSP == true)
            {
                if (MobileAppId == null)
                {
                    string functionName = "Payment Service Provider (PSP)";
                    // SingleOrDefault throws if more than one function has this name. A missing
                    // function falls back to id 0, and the next query then looks for mandator
                    // functions with FunctionId 0.
                    var functionEntity = entity.Functions.Where(f => f.FunctionName == functionName).SingleOrDefault();
                    int functionId = functionEntity != null ? functionEntity.Id : 0;
                    var functions = entity.MandatorFunctions.Where(f => f.FunctionId == functionId);
                    List<Guid?> mandatorGuids = new List<Guid?>();

                    // Enumerating here runs the query and copies the GUIDs into a list, so that
                    // query is finished before the loop below issues more queries on the same
                    // context.
                    foreach (MandatorFunction function in functions)
                    {
                        Guid? guid = function.MandatorGuid;
                        mandatorGuids.Add(guid);
                    }

                    foreach (Guid? guid in mandatorGuids)
                    {
                        // For each PSP mandator, takes its non-VELTATRO stations that have a
                        // non-empty TerminalID.
                        stations = entity.Stations.Where(x => x.MandatorGuid == guid && !string.IsNullOrEmpty(x.TerminalID) && x.Protocol != "VELTATRO").ToList();
                        mixedStations.AddRange(stations);

                        // FirstOrDefault().Id throws NullReferenceException when no "VELTATRO"
                        // function exists. The lookup repeats on every iteration even though it
                        // does not depend on guid.
                        int veltatroFunctionId = entity.Functions.Where(func => func.FunctionName == "VELTATRO").FirstOrDefault().Id;
                        var veltatroMandatorFunction = entity.MandatorFunctions.Where(mandatorFunc => mandatorFunc.FunctionId == veltatroFunctionId && mandatorFunc.MandatorGuid == guid).FirstOrDefault();

                        // VELTATRO stations are added only for mandators that hold the VELTATRO
                        // function. Example: mandator A has PSP and VELTATRO, so it contributes
                        // both kinds of station; mandator B has PSP only, so it contributes just
                        // its non-VELTATRO stations.
                        if (veltatroMandatorFunction != null)
                        {
                            veltatroStations = entity.Stations.Where(x => x.Protocol == "VELTATRO" && !string.IsNullOrEmpty(x.TerminalID) && x.MandatorGuid == guid).ToList();
                            mixedStations.AddRange(veltatroStations);
                        }
                    }
                }

                else
                {
                    string functionName = "Payment Service Provider (PSP)";
                    var functionEntity = entity.Functions.Where(f => f.FunctionName == functionName).SingleOrDefault();
                    int functionId = functionEntity != null ? functionEntity.Id : 0;
                    // The first mandator whose MobileApplicationId matches is used. If there is no
                    // such mandator, or it lacks the PSP function, mixedStations stays empty and
                    // an empty result is returned.
                    Mandator mandator = entity.Mandators.Where(m => m.MobileApplicationId == MobileAppId.MobileApplicationId).FirstOrDefault();
                    MandatorFunction pspFunction = mandator == null ? null : entity.MandatorFunctions.Where(f => f.FunctionId == functionId && f.MandatorGuid == mandator.Guid).FirstOrDefault();
                    if (pspFunction != null)
                    {
                        stations = entity.Stations.Where(x => x.MandatorGuid == mandator.Guid && !string.IsNullOrEmpty(x.TerminalID) && x.Protocol != "VELTATRO").ToList();
                        mixedStations.AddRange(stations);
                        int veltatroFunctionId = entity.Functions.Where(func => func.FunctionName == "VELTATRO").FirstOrDefault().Id;
                        var veltatroMandatorFunction = entity.MandatorFunctions.Where(mandatorFunc => mandatorFunc.FunctionId == veltatroFunctionId && mandatorFunc.MandatorGuid == mandator.Guid).FirstOrDefault();

                        if (veltatroMandatorFunction != null)
                        {
                            veltatroStations = entity.Stations.Where(x => x.Protocol == "VELTATRO" && !string.IsNullOrEmpty(x.TerminalID) && x.MandatorGuid == mandator.Guid).ToList();
                            mixedStations.AddRange(veltatroStations);
                        }
                    }
                }
            }

            else
            {
                // Throws NullReferenceException if no "Charging Point" function exists, and
                // likewise for "VELTATRO" two lines below.
                int funcId = entity.Functions.Where(func => func.FunctionName == "Charging Point").FirstOrDefault().Id;
                MandatorFunction chargingPointMandatorFunction = entity.MandatorFunctions.Where(mandatorFunc => mandatorFunc.FunctionId == funcId && mandatorFunc.MandatorGuid == mandatorGuid).FirstOrDefault();
                int veltatroFunctionId = entity.Functions.Where(func => func.FunctionName == "VELTATRO").FirstOrDefault().Id;
                MandatorFunction veltatroMandatorFunction = entity.MandatorFunctions.Where(mandatorFunc => mandatorFunc.FunctionId == veltatroFunctionId && mandatorFunc.MandatorGuid == mandatorGuid).FirstOrDefault();

                // The four combinations of Charging Point and VELTATRO membership decide the
                // station set. Unlike the PSP branch, none of them requires a TerminalID.
                if (chargingPointMandatorFunction != null && veltatroMandatorFunction != null)
                {
                    Guid allStationsGuid = Guid.Empty;
                    // In effect this returns every station of the own mandator, VELTATRO or not,
                    // plus every station whose MandatorGuid is Guid.Empty, because the VELTATRO
                    // clause is already covered by the first condition.
                    mixedStations = entity.Stations.Where(s => s.MandatorGuid == mandatorGuid || s.MandatorGuid == allStationsGuid || (s.Protocol == "VELTATRO" && s.MandatorGuid == mandatorGuid)).ToList();
                }
                else if (chargingPointMandatorFunction != null && veltatroMandatorFunction == null)
                {
                    Guid allStationsGuid = Guid.Empty;
                    // Own and Guid.Empty stations, with VELTATRO stations removed from both.
                    // Example: a station with an empty mandator GUID and a non-VELTATRO protocol
                    // is included, while a VELTATRO station of the own mandator is dropped.
                    mixedStations = entity.Stations.Where(s => (s.MandatorGuid == mandatorGuid || s.MandatorGuid == allStationsGuid) && s.Protocol != "VELTATRO").ToList();
                }
                else if (chargingPointMandatorFunction == null && veltatroMandatorFunction != null)
                {
                    // Amounts to all stations of the own mandator. Stations with a Guid.Empty
                    // mandator are not included.
                    mixedStations = entity.Stations.Where(s => s.MandatorGuid == mandatorGuid || (s.Protocol == "VELTATRO" && s.MandatorGuid == mandatorGuid)).ToList();
                }
                else
                {
                    // Neither function is held, so only the own mandator's non-VELTATRO stations
                    // are returned.
                    mixedStations = entity.Stations.Where(s => s.MandatorGuid == mandatorGuid && s.Protocol != "VELTATRO").ToList();
                }
            }

            // mixedStations is a List, so AsQueryable makes StationClass work on objects already
            // loaded into memory rather than on a database query.
            mappedStations = _station.MappedStationsToMixedForMobile(mixedStations.AsQueryable());
            IQueryable<MixedStationShortModel> result = mappedStations.AsQueryable();
            return result;
        }

        /// <summary>
        /// Same station selection as GetMixedStationsMobile, but the body is required and also
        /// carries the caller's latitude and longitude for the distance calculation.
        /// </summary>
        [Route("api/controllers/v2/station/GetDistanceMixed")]
        [HttpPost]
        [SDKCookieAuthorize]
        public List<MixedStationShortModel> GetDistanceMixed([FromBody] MandatorGeoLocation body)
        {
            _users = new UserClass(new MPPAEntities());
            UserModel loggedUser = _users.GetUserLoggedIn();
            Utils.CheckSDKMobileSessionValidity(_users, loggedUser);

            // A null body yields HTTP 400. This check happens only after the session check, so an
            // invalid session is handled first.
            if (body == null)
            {
                throw new HttpResponseException(HttpStatusCode.BadRequest);
            }

            Guid mandatorGuid = GetMandatorGuid();
            _station = new StationClass(new MPPAEntities());

            MPPAEntities entity = new MPPAEntities();

            List<Station> stations = new List<Station>();
            List<Station> mixedStations = new List<Station>();
            List<Station> veltatroStations = new List<Station>();

            if (loggedUser.IsPSP == true)
            {
                // The body itself is mandatory here, so a missing MobileApplicationId, rather than
                // a missing body, chooses the all-PSP-mandators path.
                if (body.MobileApplicationId == null)
                {
                    string functionName = "Payment Service Provider (PSP)";
                    var functionEntity = entity.Functions.Where(f => f.FunctionName == functionName).SingleOrDefault();
                    int functionId = functionEntity != null ? functionEntity.Id : 0;
                    var functions = entity.MandatorFunctions.Where(f => f.FunctionId == functionId);
                    List<Guid?> mandatorGuids = new List<Guid?>();

                    foreach (MandatorFunction function in functions)
                    {
                        Guid? guid = function.MandatorGuid;
                        mandatorGuids.Add(guid);
                    }

                    foreach (Guid? guid in mandatorGuids)
                    {
                        stations = entity.Stations.Where(x => x.MandatorGuid == guid && !string.IsNullOrEmpty(x.TerminalID) && x.Protocol != "VELTATRO").ToList();
                        mixedStations.AddRange(stations);

                        int veltatroFunctionId = entity.Functions.Where(func => func.FunctionName == "VELTATRO").FirstOrDefault().Id;
                        var veltatroMandatorFunction = entity.MandatorFunctions.Where(mandatorFunc => mandatorFunc.FunctionId == veltatroFunctionId && mandatorFunc.MandatorGuid == guid).FirstOrDefault();

                        if (veltatroMandatorFunction != null)
                        {
                            veltatroStations = entity.Stations.Where(x => x.Protocol == "VELTATRO" && !string.IsNullOrEmpty(x.TerminalID) && x.MandatorGuid == guid).ToList();
                            mixedStations.AddRange(veltatroStations);
                        }
                    }
                }
                else
                {
                    string functionName = "Payment Service Provider (PSP)";
                    var functionEntity = entity.Functions.Where(f => f.FunctionName == functionName).SingleOrDefault();
                    int functionId = functionEntity != null ? functionEntity.Id : 0;
                    // The first mandator whose MobileApplicationId matches is used. If none
                    // exists, or it lacks the PSP function, no stations are collected.
                    Mandator mandator = entity.Mandators.Where(m => m.MobileApplicationId == body.MobileApplicationId).FirstOrDefault();
                    MandatorFunction pspFunction = mandator == null ? null : entity.MandatorFunctions.Where(f => f.FunctionId == functionId && f.MandatorGuid == mandator.Guid).FirstOrDefault();

                    if (pspFunction != null)
                    {
                        stations = entity.Stations.Where(x => x.MandatorGuid == mandator.Guid && !string.IsNullOrEmpty(x.TerminalID) && x.Protocol != "VELTATRO").ToList();
                        mixedStations.AddRange(stations);
                        int veltatroFunctionId = entity.Functions.Where(func => func.FunctionName == "VELTATRO").FirstOrDefault().Id;
                        var veltatroMandatorFunction = entity.MandatorFunctions.Where(mandatorFunc => mandatorFunc.FunctionId == veltatroFunctionId && mandatorFunc.MandatorGuid == mandator.Guid).FirstOrDefault();

                        if (veltatroMandatorFunction != null)
                        {
                            veltatroStations = entity.Stations.Where(x => x.Protocol == "VELTATRO" && !string.IsNullOrEmpty(x.TerminalID) && x.MandatorGuid == mandator.Guid).ToList();
                            mixedStations.AddRange(veltatroStations);
                        }
                    }
                }
            }

            else
            {
                // The non-PSP selection repeats the four cases of GetMixedStationsMobile. A change
                // to one endpoint's rules is not reflected in the other.
                int funcId = entity.Functions.Where(func => func.FunctionName == "Charging Point").FirstOrDefault().Id;
                MandatorFunction chargingPointMandatorFunction = entity.MandatorFunctions.Where(mandatorFunc => mandatorFunc.FunctionId == funcId && mandatorFunc.MandatorGuid == mandatorGuid).FirstOrDefault();
                int veltatroFunctionId = entity.Functions.Where(func => func.FunctionName == "VELTATRO").FirstOrDefault().Id;
                MandatorFunction veltatroMandatorFunction = entity.MandatorFunctions.Where(mandatorFunc => mandatorFunc.FunctionId == veltatroFunctionId && mandatorFunc.MandatorGuid == mandatorGuid).FirstOrDefault();

                if (chargingPointMandatorFunction != null && veltatroMandatorFunction != null)
                {
                    Guid allStationsGuid = Guid.Empty;
                    mixedStations = entity.Stations.Where(s => s.MandatorGuid == mandatorGuid || s.MandatorGuid == allStationsGuid || (s.Protocol == "VELTATRO" && s.MandatorGuid == mandatorGuid)).ToList();
                }
                else if (chargingPointMandatorFunction != null && veltatroMandatorFunction == null)
                {
                    Guid allStationsGuid = Guid.Empty;
                    mixedStations = entity.Stations.Where(s => (s.MandatorGuid == mandatorGuid || s.MandatorGuid == allStationsGuid) && s.Protocol != "VELTATRO").ToList();
                }
                else if (chargingPointMandatorFunction == null && veltatroMandatorFunction != null)
                {
                    mixedStations = entity.Stations.Where(s => s.MandatorGuid == mandatorGuid || (s.Protocol == "VELTATRO" && s.MandatorGuid == mandatorGuid)).ToList();
                }
                else
                {
                    mixedStations = entity.Stations.Where(s => s.MandatorGuid == mandatorGuid && s.Protocol != "VELTATRO").ToList();
                }
            }

            // A null result becomes an empty list, so the endpoint never returns null.
            // GetDistanceForMixedStations is invoked twice, so its work is repeated whenever the
            // first call returns a non-null list.
            List<MixedStationShortModel> mappedStations = _station.GetDistanceForMixedStations(mandatorGuid, body.Latitude, body.Longitude, mixedStations.AsQueryable()) == null
                ? new List<MixedStationShortModel>() : _station.GetDistanceForMixedStations(mandatorGuid, body.Latitude, body.Longitude, mixedStations.AsQueryable());
            return mappedStations;
        }

        /// <summary>
        /// Rejects only a null body. Everything else, including the returned ResponseObject, comes
        /// from StationClass.ChangeStatusFavoriteStation.
        /// </summary>
        [Route("api/controllers/v2/station/ChangeStatusFavoriteStation")]
        [HttpPost]
        [SDKCookieAuthorize]
        public ResponseObject ChangeStatusFavoriteStation([FromBody] StationGuidModel station)
        {
            if (station == null)
            {
                throw new HttpResponseException(HttpStatusCode.BadRequest);
            }
            _station = new StationClass(new MPPAEntities());
            return _station.ChangeStatusFavoriteStation(station);
        }

        /// <summary>
        /// Returns products for stations that have at least one terminal with IsLoggedIn set. It
        /// uses the same PSP/non-PSP split as the other endpoints but has no mobile-application,
        /// TerminalID or VELTATRO filtering.
        /// </summary>
        [Route("api/controllers/v2/station/GetProductsForStations")]
        [HttpGet]
        [SDKCookieAuthorize]
        public IQueryable<ProductModel> GetProductsForStations()
        {
            // Uses a local UserClass for the session check. GetMandatorGuid still replaces the
            // _users field with its own instance.
            UserClass users = new UserClass(new MPPAEntities());
            UserModel loggedUser = users.GetUserLoggedIn();
            Utils.CheckSDKMobileSessionValidity(users, loggedUser);
            Guid mandatorGuid = GetMandatorGuid();
            _station = new StationClass(new MPPAEntities());
            MPPAEntities entity = new MPPAEntities();
            List<Station> stations = new List<Station>();
            List<Station> tempList = new List<Station>();

            if (loggedUser.IsPSP == true)
            {
                string functionName = "Payment Service Provider (PSP)";
                var functionEntity = entity.Functions.Where(f => f.FunctionName == functionName).SingleOrDefault();
                int functionId = functionEntity != null ? functionEntity.Id : 0;
                var functions = entity.MandatorFunctions.Where(f => f.FunctionId == functionId);
                List<Guid?> mandatorGuids = new List<Guid?>();

                foreach (MandatorFunction function in functions)
                {
                    Guid? guid = function.MandatorGuid;
                    mandatorGuids.Add(guid);
                }

                foreach (Guid? guid in mandatorGuids)
                {
                    // Terminals.Any is evaluated as part of the database query. A station whose
                    // terminals are all logged out, or that has no terminals, is skipped.
                    stations = entity.Stations.Where(x => x.MandatorGuid == guid && x.Terminals.Any(t => t.IsLoggedIn == true)).ToList();
                    tempList.AddRange(stations);
                }
            }

            else
            {
                // Non-PSP callers see only their own mandator's stations here. Stations with a
                // Guid.Empty mandator are never included, unlike some branches of the listing
                // endpoints.
                tempList = entity.Stations.Where(x => x.MandatorGuid == mandatorGuid && x.Terminals.Any(t => t.IsLoggedIn == true)).ToList();
            }

            // The filtered stations are already loaded into memory, and StationClass builds the
            // product list from them.
            IQueryable<ProductModel> fixedPriceList = _station.GetProductsForAllStations(tempList.AsQueryable());
            return fixedPriceList;
        }

        #endregion

        #endregion
    }
}
