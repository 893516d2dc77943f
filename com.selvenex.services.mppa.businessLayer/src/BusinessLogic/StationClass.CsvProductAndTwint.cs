/*
 * Imports a mandator's stations from a CSV file and answers three station queries: stations that
 * offer a product, one station found by its Twint station QR code, and a mandator's stations that
 * have a Twint QR code. The import creates or updates stations keyed by card acceptor ID and turns
 * the flag columns into article and service mappings. It then saves once and clears the mandator's
 * import flag. All methods read through the class's _unitOfWork, and the product query also opens
 * its own UserClass and CardClass contexts. Query results are built as in-memory lists of models,
 * sorted, and returned as IQueryable.
 */
using com.selvenex.services.mppa.businessLayer.Models.Models;
using com.selvenex.services.mppa.logger;
using com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.datamodel.UnitOfWork;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Configuration;
using System.Net.Http;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using System.IO;
using LumenWorks.Framework.IO.Csv;
using System.Data;
using System.Globalization;
using RestSharp;
using System.CodeDom.Compiler;
using System.Device.Location;
using System.Xml.Serialization;

namespace com.selvenex.services.mppa.businessLayer.Models.BusinessLogic
{
    public partial class StationClass
    {
        /// <summary>
        /// Expected column layout: 0 card acceptor ID, 2 name and provider, 3 street, 4 post code,
        /// 5 town, 6 country, 7 latitude, 8 longitude, then article flags up to the last four
        /// columns, which are service flags. Column 1 is not read. Each flag column's header
        /// becomes the article or service name. Example: with 15 columns, 9 and 10 are articles and
        /// 11 to 14 are services.
        /// </summary>
        public void UploadCsvStations(string filePath, Guid mandatorGuid)
        {
            Log.FileImport.Debug("Start import csv file for mandator " + mandatorGuid);
            DataTable csvTable = new DataTable();
            try
            {
                // The true argument makes the reader treat the first row as headers, which become
                // the DataTable column names used as article and service names below.
                using (CsvReader csvReader = new CsvReader(new StreamReader(System.IO.File.OpenRead(filePath)), true))
                {
                    // The whole file is loaded before any repository work, and the reader is
                    // disposed before the row loop starts.
                    csvTable.Load(csvReader);
                }
                foreach (DataRow row in csvTable.Rows)
                {
                    string cardAcceptorID = row.ItemArray[0].ToString();
                    // The match is on card acceptor ID alone, without the mandator, so a station
                    // of any mandator with that ID takes the update branch.
                    var oldStation = _unitOfWork.StationRepository.GetAll().FirstOrDefault(s => s.CardAcceptorID == cardAcceptorID);
                    if (oldStation == null)
                    {
                        // Name and ProviderName both come from column 2. An empty coordinate cell
                        // gives null, and any other text is parsed with the invariant culture, so
                        // "47.37" reads as 47.37 whatever the server locale. Text that is not a
                        // number throws, and the catch block handles it.
                        Station stationEntity = new Station
                        {
                            Guid = Guid.NewGuid(),
                            CardAcceptorID = row.ItemArray[0].ToString(),
                            Name = row.ItemArray[2].ToString(),
                            ProviderName = row.ItemArray[2].ToString(),
                            Street1 = row.ItemArray[3].ToString(),
                            PostCode = row.ItemArray[4].ToString(),
                            Town = row.ItemArray[5].ToString(),
                            Country = row.ItemArray[6].ToString(),
                            GPSLat = row.ItemArray[7].ToString() != "" ? Convert.ToDecimal(row.ItemArray[7], CultureInfo.InvariantCulture) : (decimal?)null,
                            GPSLong = row.ItemArray[8].ToString() != "" ? Convert.ToDecimal(row.ItemArray[8], CultureInfo.InvariantCulture) : (decimal?)null,
                            Protocol = ProtocolTypeEnum.NONE.ToString(),
                            MandatorGuid = mandatorGuid,
                            IsActive = true,
                        };
                        // A new station takes the logo of any existing station with the same
                        // provider name, if that station has one.
                        var procesLogo = _unitOfWork.StationRepository.GetAll().FirstOrDefault(s => s.ProviderName == stationEntity.ProviderName);
                        if (procesLogo != null && procesLogo.ProviderLogo != null)
                        {
                            stationEntity.ProviderLogo = procesLogo.ProviderLogo;
                        }

                        // A flag cell of "1" adds a mapping, and "0" or an empty cell adds
                        // nothing. Other text, such as "x", makes Convert.ToInt32 throw and ends
                        // the import in the catch block.
                        for (int i = 9; i < csvTable.Columns.Count - 4; i++)
                        {
                            bool hasArticle = row.ItemArray[i].ToString() != "" ? Convert.ToBoolean(Convert.ToInt32(row.ItemArray[i])) : false;
                            if (hasArticle)
                            {
                                stationEntity.ArticleStationMappings.Add(new ArticleStationMapping { Guid = Guid.NewGuid(), ArticleName = csvTable.Columns[i].ToString() });
                            }

                        }
                        // The last four columns are read as service flags.
                        for (int i = csvTable.Columns.Count - 4; i < csvTable.Columns.Count; i++)
                        {
                            bool hasService = row.ItemArray[i].ToString() != "" ? Convert.ToBoolean(Convert.ToInt32(row.ItemArray[i])) : false;
                            if (hasService)
                            {
                                stationEntity.ServiceStationMappings.Add(new ServiceStationMapping { Guid = Guid.NewGuid(), ServiceName = csvTable.Columns[i].ToString() });
                            }
                        }
                        // Add only stages the station; nothing is written until the Save after the
                        // loop.
                        _unitOfWork.StationRepository.Add(stationEntity);
                    }
                    else
                    {
                        // The stored Name, mandator and IsActive of an existing station stay as
                        // they are; only provider, address and coordinates are overwritten.
                        oldStation.ProviderName = row.ItemArray[2].ToString();
                        oldStation.Street1 = row.ItemArray[3].ToString();
                        oldStation.PostCode = row.ItemArray[4].ToString();
                        oldStation.Town = row.ItemArray[5].ToString();
                        oldStation.Country = row.ItemArray[6].ToString();
                        oldStation.GPSLat = row.ItemArray[7].ToString() != "" ? Convert.ToDecimal(row.ItemArray[7], CultureInfo.InvariantCulture) : (decimal?)null;
                        oldStation.GPSLong = row.ItemArray[8].ToString() != "" ? Convert.ToDecimal(row.ItemArray[8], CultureInfo.InvariantCulture) : (decimal?)null;
                        // Article and service mappings are synced only for stations whose protocol
                        // is NONE; stations with any other protocol keep their mappings as they
                        // are.
                        if (oldStation.Protocol == ProtocolTypeEnum.NONE.ToString())
                        {
                            // Sync rule: a set flag adds the mapping when the station lacks it,
                            // and a clear flag deletes an existing one. If two mappings with the
                            // same name exist for one station, SingleOrDefault throws.
                            for (int i = 9; i < csvTable.Columns.Count - 4; i++)
                            {
                                bool hasArticle = row.ItemArray[i].ToString() != "" ? Convert.ToBoolean(Convert.ToInt32(row.ItemArray[i])) : false;
                                string articleName = csvTable.Columns[i].ToString();
                                if (hasArticle)
                                {
                                    var oldArticle = _unitOfWork.ArticleStationMappingRepository.GetAll().SingleOrDefault(a => a.ArticleName == articleName && a.StationGuid == oldStation.Guid);
                                    if (oldArticle == null)
                                    {
                                        oldStation.ArticleStationMappings.Add(new ArticleStationMapping { Guid = Guid.NewGuid(), ArticleName = articleName });
                                    }
                                }
                                else if (!hasArticle)
                                {
                                    var article = _unitOfWork.ArticleStationMappingRepository.GetAll().SingleOrDefault(a => a.ArticleName == articleName && a.StationGuid == oldStation.Guid);
                                    if (article != null)
                                    {
                                        _unitOfWork.ArticleStationMappingRepository.Delete(article);
                                    }
                                }
                            }
                            // Service columns follow the same add or delete rule as the article
                            // columns above.
                            for (int i = csvTable.Columns.Count - 4; i < csvTable.Columns.Count; i++)
                            {
                                bool hasService = row.ItemArray[i].ToString() != "" ? Convert.ToBoolean(Convert.ToInt32(row.ItemArray[i])) : false;
                                string serviceName = csvTable.Columns[i].ToString();
                                if (hasService)
                                {
                                    var oldService = _unitOfWork.ServiceStationMappingRepository.GetAll().SingleOrDefault(a => a.ServiceName == serviceName && a.StationGuid == oldStation.Guid);
                                    if (oldService == null)
                                    {
                                        oldStation.ServiceStationMappings.Add(new ServiceStationMapping { Guid = Guid.NewGuid(), ServiceName = serviceName });
                                    }
                                }
                                else if (!hasService)
                                {
                                    var service = _unitOfWork.ServiceStationMappingRepository.GetAll().SingleOrDefault(a => a.ServiceName == serviceName && a.StationGuid == oldStation.Guid);
                                    if (service != null)
                                    {
                                        _unitOfWork.ServiceStationMappingRepository.Delete(service);
                                    }
                                }
                            }
                        }
                    }
                }
                // One Save covers every row, so an exception in any row means this save is never
                // reached.
                _unitOfWork.Save();

                // After a successful import the mandator's IsStationsImport is set back to null.
                var mandator = _unitOfWork.MandatorRepository.Find(mandatorGuid);
                if (mandator != null)
                {
                    mandator.IsStationsImport = null;
                    _unitOfWork.Save();
                }
                Log.FileImport.Debug("Finish import csv file for mandator " + mandatorGuid);
                // The uploaded file is deleted both here after success and in the catch block
                // after a failure.
                System.IO.File.Delete(filePath);
            }
            catch (Exception ex)
            {
                System.IO.File.Delete(filePath);
                Log.FileImport.Error("Error when uploading the csv file for mandator " + mandatorGuid);
                Log.FileImport.Error(ex);
                // A unit of work of its own, so the rows staged before the failure are not saved with the flag.
                var unitOfWork = new UnitOfWork(new MPPAEntities());
                var mandator = unitOfWork.MandatorRepository.Find(mandatorGuid);
                if (mandator != null)
                {
                    mandator.IsStationsImport = null;
                    unitOfWork.Save();
                }
            }
        }

        /// <summary>
        /// For each mandator in product.mandatorGuids, this takes stations with at least one
        /// logged-in terminal and, when the user's card has a VIN, narrows them to the car e-wallet
        /// pPOI matches. It maps each station to a short model and keeps only stations where a pump
        /// of a logged-in terminal is linked to the requested product code. A null mandatorGuids
        /// gives an empty result.
        /// </summary>
        public IQueryable<MixedStationShortModel> GetStationsBasedOnProduct(ProductForGettingStationsModel product)
        {
            List<MixedStationShortModel> result = new List<MixedStationShortModel>();
            UserClass userClass = new UserClass(new MPPAEntities());
            // The logged-in user's Id is used for the card lookup and for the IsFavorite flag.
            UserModel userinfo = userClass.GetUserLoggedIn();
            if (product.mandatorGuids != null)
            {
                foreach (Guid mandator in product.mandatorGuids)
                {

                    // The query is deferred and filtered to the current mandator; it runs when
                    // enumerated below.
                    IQueryable<Station> stations = _unitOfWork.StationRepository.GetAll().Where(s => s.MandatorGuid == mandator && s.Terminals.Any(t => t.IsLoggedIn));

                    Guid emptyMandatorGuid = Guid.Empty;
                    // The card is looked up again for each mandator, each time with a new context
                    // stored in the _card field.
                    _card = new CardClass(new MPPAEntities());
                    CardModel myuserscard = _card.GetCardByUserId(userinfo.Id);
                    Dictionary<string, string> stationppois = new Dictionary<string, string>();
                    Dictionary<string, string> stationproviders = new Dictionary<string, string>();
                    if (myuserscard != null && myuserscard.VIN != null)
                    {
                        List<Station> stationsForThisVin = new List<Station>();
                        // If the CeWRadius app setting is missing or not an integer, TryParse
                        // leaves the radius at 0.
                        string ppoiRadiusString = WebConfigurationManager.AppSettings["CeWRadius"];
                        int ppoiRadius;
                        int.TryParse(ppoiRadiusString, out ppoiRadius);
                        var ppois = CarEWalletPPoI(myuserscard.VIN, ppoiRadius);
                        Log.WebAPI.Info("CarEWallet radius1 " + ppoiRadius);
                        if (ppois != null)
                        {
                            // A pPOI matches a station when its site_id equals the station's
                            // CardAcceptorID. If the same site_id appears twice, Add throws, the
                            // exception is logged and swallowed, and the first pPOI and provider
                            // IDs stay in the maps.
                            foreach (var ppoi in ppois)
                            {
                                foreach (var sa in stations)
                                {
                                    if (ppoi.site_id == sa.CardAcceptorID)
                                    {
                                        stationsForThisVin.Add(sa);
                                        try
                                        {
                                            stationppois.Add(ppoi.site_id, ppoi.ppoi_id);
                                        }
                                        catch (Exception e)
                                        {
                                            Log.WebAPI.Info("CarEWallet adding a station to the stations map exception " + e.Message);
                                        }
                                        try
                                        {
                                            stationproviders.Add(ppoi.site_id, ppoi.provider_id);
                                        }
                                        catch (Exception e)
                                        {
                                            Log.WebAPI.Info("CarEWallet adding a provider to the provider map exception " + e.Message);
                                        }
                                        Log.WebAPI.Info("CarEWallet ppoi logic" + (ppoi.site_id != null ? ppoi.site_id : (" pPOI provider id " + ppoi.provider_id != null ? ppoi.provider_id : "")));
                                    }
                                }
                            }
                        }
                        // The mandator's stations are replaced only when at least one matches;
                        // with no matches the unfiltered list is kept.
                        if (stationsForThisVin != null && stationsForThisVin.Any())
                        {
                            stations = stationsForThisVin.AsQueryable();
                        }
                    }

                    if (stations != null)
                    {
                        foreach (Station station in stations)
                        {
                            var shortModel = new MixedStationShortModel
                            {
                                Guid = station.Guid,
                                CardAcceptorID = station.CardAcceptorID,
                                Name = station.Name,
                                Street1 = station.Street1,
                                Town = station.Town,
                                PostCode = station.PostCode,
                                GPSLat = station.GPSLat,
                                GPSLong = station.GPSLong,
                                Protocol = station.Protocol,
                                IsFavorite = station.FavoriteStations.Where(s => s.UserId == userinfo.Id).Any(),
                            };
                            // The pPOI ID is attached by card acceptor ID, so only stations
                            // matched above get a CeWpPOIID.
                            if (myuserscard != null && myuserscard.VIN != null)
                            {
                                if (stationppois != null && stationppois.Any())
                                {
                                    foreach (var ppoi in stationppois)
                                    {
                                        if (ppoi.Key == station.CardAcceptorID)
                                        {
                                            shortModel.CeWpPOIID = ppoi.Value;
                                            break;
                                        }
                                    }
                                }
                            }
                            // The mandator is looked up again for each station. Its Amount goes
                            // through Convert.ToInt32 to become the whole-number pre-authorisation
                            // amount.
                            var mand = _unitOfWork.MandatorRepository.GetAll().Where(m => m.Guid == mandator).FirstOrDefault();
                            if (mand != null)
                            {
                                shortModel.MandatorName = mand.Name;
                                shortModel.MandatorLogo = mand.MandatorLogo;
                                shortModel.PreAuthAmount = Convert.ToInt32(mand.Amount);
                                shortModel.Currency = mand.CurrencyCode;
                                shortModel.MandatorCurrency = mand.MandatorCurrency;
                            }
                            // Type rule: a set StationGuid means ChargingStation. Otherwise, for a
                            // non-empty mandator GUID and a type other than MixtStation, a null
                            // type becomes StandardStation and any other stored value becomes
                            // LNGStation. Example: StationType "ChargingStation" with a null
                            // StationGuid yields LNGStation. An empty mandator GUID or a
                            // MixtStation keeps the stored type.
                            if (station.StationGuid != null)
                            {
                                shortModel.Type = StationTypeEnum.ChargingStation.ToString();
                            }
                            else
                            {
                                shortModel.Type = 
                                    station.MandatorGuid != emptyMandatorGuid && station.StationType != StationTypeEnum.MixtStation.ToString() ? 
                                    station.StationType == null ? StationTypeEnum.StandardStation.ToString() : StationTypeEnum.LNGStation.ToString() : 
                                    station.StationType;
                            }

                            // VELTATRO stations and charging stations are Outdoor. Other stations
                            // take the setting of their first logged-in terminal, where null or
                            // Outdoor gives Outdoor and anything else gives Indoor. A station with
                            // no terminals is Outdoor.
                            if (station.Protocol != ProtocolTypeEnum.VELTATRO.ToString())
                            {
                                if (station.StationType == StationTypeEnum.ChargingStation.ToString())
                                    shortModel.EnviromentInUse = StationEnviromentEnum.Outdoor.ToString();
                                else
                                {
                                    if (station.Terminals.FirstOrDefault() != null)
                                    {
                                        if (station.Terminals.FirstOrDefault(t => t.IsLoggedIn).EnviromentInUse == null ||
                                            station.Terminals.FirstOrDefault(t => t.IsLoggedIn).EnviromentInUse == StationEnviromentEnum.Outdoor.ToString())
                                            shortModel.EnviromentInUse = StationEnviromentEnum.Outdoor.ToString();
                                        else
                                            shortModel.EnviromentInUse = StationEnviromentEnum.Indoor.ToString();
                                    }
                                    else
                                        shortModel.EnviromentInUse = StationEnviromentEnum.Outdoor.ToString();
                                }
                            }
                            else if (station.Protocol == ProtocolTypeEnum.VELTATRO.ToString())
                                shortModel.EnviromentInUse = StationEnviromentEnum.Outdoor.ToString();

                            // All pumps of logged-in terminals are scanned without stopping early,
                            // and one matching ProductCode is enough to include the station.
                            bool hasProduct = false;
                            foreach (Terminal terminal in station.Terminals)
                            {
                                if (terminal.IsLoggedIn)
                                {
                                    foreach (var p in terminal.Pumps)
                                    {
                                        if (p.ProductPumpLinks != null)
                                        {
                                            foreach (var pr in p.ProductPumpLinks)
                                            {
                                                if (pr.Product.ProductCode == product.ProductCode)
                                                {
                                                    hasProduct = true;
                                                }

                                            }
                                        }
                                    }
                                }

                            }
                            if (hasProduct)
                            {
                                result.Add(shortModel);
                            }
                        }
                    }
                }
            }

            // Favourites come first, because true sorts before false when descending, then the
            // list is ordered by town and by street.
            IQueryable<MixedStationShortModel> orderedResult = result.OrderByDescending(y => y.IsFavorite).ThenBy(z => z.Town).ThenBy(x => x.Street1).AsQueryable();
            return orderedResult;
        }

        /// <summary>
        /// Returns the first station whose Twint station QR code equals the argument exactly, or
        /// null when none does. It includes every terminal and pump, whether logged in or not.
        /// </summary>
        public StationModel GetStationByTwintQRCode(string twintStationQRCode)
        {
            Station station = _unitOfWork.StationRepository.GetAll().Where(s => s.TwintStationQRCode == twintStationQRCode).FirstOrDefault();
            if (station == null)
            {
                return null;
            }
            else
            {
                StationModel result= new StationModel
                {
                    Guid = station.Guid,
                    Name = station.Name,
                    Street1 = station.Street1,
                    Town = station.Town,
                    PostCode = station.PostCode,
                    CardAcceptorID = station.CardAcceptorID,
                    MerchantLogo = _unitOfWork.MandatorRepository.GetAll().Where(m => m.Guid == station.MandatorGuid).FirstOrDefault().MerchantLogo,
                    TwintStationQRCode = station.TwintStationQRCode,
                    Terminals = new List<TerminalModel>()
                };
                foreach (var terminal in station.Terminals)
                {
                    TerminalModel terminalModel = new TerminalModel
                    {
                        Guid = terminal.Guid,
                        IsLoggedIn = terminal.IsLoggedIn,
                        WorkstationID = terminal.WorkstationID,
                        Pumps = new List<PumpModel>(),
                    };
                    foreach (var pump in terminal.Pumps)
                    {
                        PumpModel pumpModel = new PumpModel
                        {
                            Guid = pump.Guid,
                            PumpIdentifier = pump.PumpIdentifier,
                            PumpNumber = pump.PumpNumber,
                            TwintPumpQRCode = pump.TwintPumpQRCode,
                        };
                        terminalModel.Pumps.Add(pumpModel);
                    }
                    result.Terminals.Add(terminalModel);
                }
                return result;
            }
        }

        /// <summary>
        /// Lists the mandator's stations that have a non-empty Twint QR code. Terminals carry only
        /// their Guid, pumps are ordered by PumpNumber within each terminal, and stations are
        /// ordered by name.
        /// </summary>
        public IQueryable<StationModel> GetTwintStationsByMandatorId(Guid mandatorGuid)
        {
            var stations = _unitOfWork.StationRepository.GetAll().Where(x => x.MandatorGuid == mandatorGuid && !string.IsNullOrEmpty(x.TwintStationQRCode));
            var stationModels = new List<StationModel>();
            if (stations != null)
            {
                foreach (var station in stations)
                {
                    var stationterminals = new List<TerminalModel>();
                    StationModel stationModel = new StationModel 
                    { 
                        Guid = station.Guid, 
                        MerchantID = station.MerchantID,
                        Name = station.Name,
                        MandatorGuid = station.MandatorGuid,
                        TwintStationQRCode = station.TwintStationQRCode,
                    };
                    if (station.Terminals != null)
                    {
                        foreach (var terminal in station.Terminals)
                        {
                            var terminalpumps = new List<PumpModel>();
                            TerminalModel terminalModel = new TerminalModel
                            {
                                Guid = terminal.Guid,
                            };
                            if (terminal.Pumps != null)
                            {
                                foreach (var pump in terminal.Pumps)
                                {
                                    PumpModel pumpModel = new PumpModel
                                    {
                                        Guid = pump.Guid,
                                        PumpIdentifier = pump.PumpIdentifier,
                                        PumpNumber = pump.PumpNumber,
                                        TwintPumpQRCode = pump.TwintPumpQRCode,
                                    };
                                    terminalpumps.Add(pumpModel);
                                }
                            }
                            terminalModel.Pumps = terminalpumps.OrderBy(y => y.PumpNumber).ToList();
                            stationterminals.Add(terminalModel);
                        }
                    }
                    stationModel.Terminals = stationterminals;
                    stationModels.Add(stationModel);
                }
                var result = stationModels.OrderBy(z => z.Name).AsQueryable();
                return result;
            }
            // A null query result gives an empty queryable instead of null.
            return new List<StationModel>().AsQueryable();
            
        }
    }

}
