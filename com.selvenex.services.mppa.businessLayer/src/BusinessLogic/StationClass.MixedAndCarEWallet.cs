/*
 * Builds the view models for stations and talks to the CarEWallet web service.
 * MappedStationsToMixed walks each station entity and copies it into a MixedStationModel, with
 * nested charging points, opening hours, terminals and pumps, and marks favorites for the
 * logged-in user. CarEWalletPPoI first calls GetToken, which runs an OAuth2 client-credentials
 * request against the configured token URL. It then uses the returned bearer token to query the
 * point-of-interest endpoint. Every failure on the CarEWallet path is logged and turned into a
 * null token or an empty result instead of an exception, apart from errors GetToken does not
 * catch.
 */
using com.selvenex.services.mppa.businessLayer.Models.BusinessLogic;
using com.selvenex.services.mppa.businessLayer.Models.Models;
using com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.datamodel.UnitOfWork;
using com.selvenex.services.mppa.logger;
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Serialization.Json;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Web;
using System.Web.Configuration;

namespace com.selvenex.services.mppa.businessLayer.Models.BusinessLogic
{
    /// <summary>
    /// The class that operates on the business logic for Station objects
    /// </summary>
    public partial class StationClass
    {
        /// <summary>
        /// The method that converts the Stations into Mixed Stations (with Terminals)
        /// </summary>
        public List<MixedStationModel> MappedStationsToMixed(IQueryable<Station> filteredStations)
        {
            List<MixedStationModel> ChargingModelList = new List<MixedStationModel>();
            UserClass userCl = new UserClass(new MPPAEntities());
            // The logged-in user is read once and reused for every station. It must be non-null
            // whenever any station is passed, because its Id is read inside the loop.
            UserModel userinfo = userCl.GetUserLoggedIn();
            // A null query yields an empty list rather than null.
            if (filteredStations != null)
            {
                foreach (Station StationModel in filteredStations)
                {
                    MixedStationModel s = new MixedStationModel();
                    s.Guid = StationModel.Guid.ToString();
                    s.CardAcceptorID = StationModel.CardAcceptorID;
                    s.VatNumber = StationModel.VatNumber;
                    s.Name = StationModel.Name;
                    s.Street1 = StationModel.Street1;
                    s.Street2 = StationModel.Street2;
                    s.Town = StationModel.Town;
                    s.Country = StationModel.Country;
                    s.PostCode = StationModel.PostCode;
                    s.GPSLat = StationModel.GPSLat;
                    s.GPSLong = StationModel.GPSLong;
                    s.Email = StationModel.Email;
                    s.Phone = StationModel.Phone;
                    s.Fax = StationModel.Fax;
                    s.TerminalID = StationModel.TerminalID;
                    s.MandatorGuid = StationModel.MandatorGuid;
                    s.Type = StationTypeEnum.StandardStation.ToString();
                    // The station is a favorite only if one of its FavoriteStations rows belongs
                    // to the current user.
                    s.IsFavorite = StationModel.FavoriteStations.Where(favorite => favorite.UserId == userinfo.Id).Any();
                    s.Type = StationModel.StationType;
                    // The first terminal's certificate thumbprint serves as the station's
                    // AuthToken. A station without terminals gets an empty string, so the first
                    // terminal is read only when one exists.
                    s.AuthToken = StationModel.Terminals.Count > 0 ? StationModel.Terminals.FirstOrDefault().CertificateThumbprint : string.Empty;

                    s.ChargingStationID = StationModel.ChargingStationID;
                    s.ChargingPoints = new List<ChargingPointModel>();
                    foreach (ChargingPoint chPoint in StationModel.ChargingPoints)
                    {
                        ChargingPointModel cp = new ChargingPointModel();
                        cp.Guid = chPoint.Guid;
                        cp.EvseId = chPoint.EvseId;
                        // Missing status values are shown as "-" so the model never carries null
                        // for MajorStatus or MinorStatus.
                        cp.MajorStatus = chPoint.MajorStatus == null ? "-" : chPoint.MajorStatus;
                        cp.MinorStatus = chPoint.MinorStatus == null ? "-" : chPoint.MinorStatus;
                        cp.TTL = chPoint.TTL;
                        cp.StationGuid = chPoint.StationGuid;
                        cp.Status = chPoint.Status;
                        cp.ProviderName = chPoint.ProviderName;
                        cp.PaymentOptions = chPoint.PaymentOptions;
                        cp.AuthenticationModes = chPoint.AuthenticationModes;

                        // A separate repository query runs for each charging point. Only rows for
                        // that point whose provider is "Hubject" are kept.
                        var regularHours = _unitOfWork.RegularHoursRepository.GetAll()
                            .Where(x => x.ChargingPointGuid == chPoint.Guid && x.ProviderName == "Hubject");
                        if (regularHours != null)
                        {
                            List<string> OpeningTimes = new List<string>();
                            foreach (RegularHour regularHour in regularHours)
                            {
                                // Is24Hours is set only when some row is flagged true and is never
                                // reset to false. Otherwise the model keeps its default value.
                                if (regularHour.Is24Hours == true)
                                {
                                    cp.Is24Hours = regularHour.Is24Hours;

                                }
                                // Rows missing any of the three fields are skipped, so a point can
                                // end up with an empty OpeningTimes list.
                                if (regularHour.periodBegin != null && regularHour.periodEnd != null && regularHour.WeekDaysAvailability != null)
                                {
                                    // Each entry has the form "days;begin-end". For example,
                                    // WeekDaysAvailability "Monday", periodBegin "08:00" and
                                    // periodEnd "18:00" give "Monday;08:00-18:00".
                                    OpeningTimes.Add(regularHour.WeekDaysAvailability + ";" + regularHour.periodBegin + "-" + regularHour.periodEnd);
                                }
                            }

                            cp.OpeningTimes = OpeningTimes;
                        }

                        s.ChargingPoints.Add(cp);
                    }

                    s.Terminals = new List<TerminalModel>();

                    // Each terminal is copied with its two pump collections, and each collection
                    // maps to its own model type.
                    foreach (var terminalModel in StationModel.Terminals)
                    {
                        TerminalModel t = new TerminalModel();
                        t.Guid = terminalModel.Guid;
                        t.IsLoggedIn = terminalModel.IsLoggedIn;
                        t.LogInTimeStamp = terminalModel.LogInTimeStamp;
                        t.LogOffTimeStamp = terminalModel.LogOffTimeStamp;
                        t.WorkstationID = terminalModel.WorkstationID;
                        t.StationGuid = terminalModel.StationGuid;
                        t.CertificateThumbprint = terminalModel.CertificateThumbprint;
                        t.PetroPointAccess = terminalModel.PetroPointAccess;
                        t.SendPingMessage = terminalModel.SendPingMessage;

                        t.Pumps = new List<PumpModel>();
                        t.VeltatroPumps = new List<VeltatroPumpModel>();
                        foreach (Pump pump in terminalModel.Pumps)
                        {
                            PumpModel p = new PumpModel();
                            p.Guid = pump.Guid;
                            p.PumpIdentifier = pump.PumpIdentifier;
                            p.PumpNumber = pump.PumpNumber;
                            t.Pumps.Add(p);
                        }
                        foreach (VeltatroPump pump in terminalModel.VeltatroPumps)
                        {
                            VeltatroPumpModel p = new VeltatroPumpModel();
                            p.Guid = pump.Guid;
                            p.PumpNo = pump.PumpNo;
                            p.Mode = pump.Mode;
                            p.State = pump.State;
                            t.VeltatroPumps.Add(p);
                        }
                        s.Terminals.Add(t);
                    }

                    s.Protocol = StationModel.Protocol;

                    ChargingModelList.Add(s);
                }
            }
            return ChargingModelList;
        }

        /// <summary>
        /// Requests an access token using the OAuth2 client-credentials grant, with the client id,
        /// secret and scope taken from app settings. Returns the token string, or null when the
        /// call fails, the body is empty or the JSON cannot be parsed.
        /// </summary>
        public String GetToken()
        {
            var clientToken = new RestClient(WebConfigurationManager.AppSettings["CeWTokenURL"]);
            clientToken.Timeout = -1;
            var requestToken = new RestRequest(Method.POST);
            requestToken.AddHeader("Content-Type", "application/x-www-form-urlencoded");
            requestToken.AddHeader("Cookie", "stsservicecookie=estsfd; fpc=ArqOFEsZjBFOvUBGdTHdbFGv6g4XAQAAAG906tYOAAAAy2stmAEAAADGdOrWDgAAAPyOTuYBAAAAXXXq1g4AAAA; x-ms-gateway-slice=prod");
            requestToken.AddParameter("client_id", WebConfigurationManager.AppSettings["CeWClientID"]);
            Log.WebAPI.Info("CarEWallet response GetToken1 clientId: " + WebConfigurationManager.AppSettings["CeWClientID"]);
            requestToken.AddParameter("client_secret", WebConfigurationManager.AppSettings["CeWClientSecret"]);
            // Only whether a secret is configured is logged, never the secret itself.
            Log.WebAPI.Info("CarEWallet response GetToken1 clientSecret configured: " + !string.IsNullOrEmpty(WebConfigurationManager.AppSettings["CeWClientSecret"]));
            requestToken.AddParameter("scope", WebConfigurationManager.AppSettings["CeWScope"]);
            requestToken.AddParameter("grant_type", "client_credentials");
            // The request runs synchronously. Transport errors surface through StatusCode and
            // Content rather than as exceptions.
            IRestResponse responseToken = clientToken.Execute(requestToken);
            Log.WebAPI.Info("CarEWallet GetToken1");
            Log.WebAPI.Info("CarEWallet response GetToken1 status code: " + responseToken.StatusCode);
            Log.WebAPI.Info("CarEWallet response GetToken1 content length: " + (responseToken.Content == null ? 0 : responseToken.Content.Length));
            var t = new Token();
            // Any status other than 200, or an empty body, ends the call with null before any
            // parsing is tried.
            if (responseToken.StatusCode != HttpStatusCode.OK || string.IsNullOrEmpty(responseToken.Content))
            {
                Log.WebAPI.Debug("CarEWallet GetToken endpoint couldn't be called " + responseToken.StatusCode);
                return null;
            }
            try
            {
                // Only JsonException is caught here. Any other exception from deserialization
                // reaches the caller.
                t = JsonConvert.DeserializeObject<Token>(responseToken.Content);
            }
            catch (JsonException ex)
            {
                Log.WebAPI.Debug("CarEWallet GetToken exception " + ex.Message);
                return null;
            }

            // A body that deserializes to null, such as the literal "null", also yields null.
            return t == null ? null : t.AccessToken;
        }

        /// <summary>
        /// Fetches the points of interest near a vehicle and returns them as an in-memory
        /// queryable. It returns an empty queryable when no token is obtained, when the endpoint
        /// does not answer 200, or when parsing fails.
        /// </summary>
        public IQueryable<CarEWalletPPoI> CarEWalletPPoI(string vehicle_identifier, int radius)
        {
            var token = GetToken();

            Log.WebAPI.Info("CarEWallet PPoI1 accessToken received: " + !string.IsNullOrEmpty(token));
            // Without a token the remote endpoint is not called at all.
            if (string.IsNullOrEmpty(token))
            {
                return new List<CarEWalletPPoI>().AsQueryable();
            }

            // The query string is built by concatenation, with the values appended as given. For
            // example, vehicle identifier "ABC" and radius 5000 produce
            // "?vehicle_identifier=ABC&radius=5000" after the configured base URL.
            String url = WebConfigurationManager.AppSettings["CeWpPOIURL"] + "?vehicle_identifier=" + vehicle_identifier + "&radius=" + radius;
            Log.WebAPI.Info("CarEWallet PPoI1 URL " + url);
            var client = new RestClient(url);
            client.Timeout = -1;
            var request = new RestRequest(Method.GET);
            // The token from GetToken is sent as a bearer token. It is fetched anew on every call
            // and is not cached.
            request.AddHeader("Authorization", "Bearer " + token);
            request.AddParameter("text/plain", "", ParameterType.RequestBody);
            IRestResponse response = client.Execute(request);
            Log.WebAPI.Info("CarEWallet PPoI1 response Error Message: " + response.ErrorMessage);
            Log.WebAPI.Info("CarEWallet PPoI1 response Error Exception: " + response.ErrorException);
            Log.WebAPI.Info("CarEWallet PPoI1 response status code: " + response.StatusCode);
            Log.WebAPI.Info("CarEWallet PPoI1 response: " + response.Content);
            var ppoi = new List<CarEWalletPPoI>();
            // Comparing the enum's name with "OK" is equivalent to checking for HttpStatusCode.OK.
            if (response.StatusCode.ToString() == "OK")
            {
                try
                {
                    ppoi = JsonConvert.DeserializeObject<List<CarEWalletPPoI>>(response.Content);
                    Log.WebAPI.Info("CarEwallet : " + response.Content);
                    // AsQueryable wraps the parsed list, so later LINQ runs in memory, not against
                    // a database.
                    return ppoi.AsQueryable();
                }
                catch (Exception ex)
                {
                    Log.WebAPI.Debug("CarEWallet pPOI exception " + ex.Message);
                    // When deserialization throws, ppoi has not been reassigned, so the empty list
                    // created earlier is returned.
                    return ppoi.AsQueryable();
                }
            }
            else
            {
                // On a non-200 response the body is logged at debug level and an empty result is
                // returned.
                Log.WebAPI.Debug("CarEWallet pPOI endpoint couldn't be called " + response.Content);
                return ppoi.AsQueryable();
            }
        }
    }
}
