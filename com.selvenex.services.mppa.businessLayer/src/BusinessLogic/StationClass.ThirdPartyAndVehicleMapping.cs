/*
 * Serves station data to third-party mobile apps and stores vehicle-to-product mappings for fuel
 * products. The two read methods build the function name "3rd." plus the app id and collect the
 * mandators linked to that function. They then gather those mandators' stations, letting mandators
 * that also hold VELTATRO see VELTATRO-protocol stations. The list call returns brand, site id and
 * GPS; the single call adds time zone, pumps and products. The two write methods open their own
 * MPPAEntities context instead of the unit of work, walk stations, terminals, pumps and
 * product-pump links to replace or update VehicleProductMapping rows, and save once at the end,
 * returning a message key in a ResponseObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.datamodel.UnitOfWork;
using com.selvenex.services.mppa.businessLayer.Models.Models;
using com.selvenex.services.mppa.logger;
using System.Configuration;
namespace com.selvenex.services.mppa.businessLayer.Models.BusinessLogic
{
    public partial class StationClass
    {
        public IQueryable<StationsModelForThirdParty> GetStationsForThirdParty(String MobileApplicationId)
        {
            // For app id "abc" the lookup is for function "3rd.abc"; an unknown app gets an empty
            // list rather than null.
            string functionName = "3rd." + MobileApplicationId;
            // If several functions share the name, only the first one found is used.
            var function = _unitOfWork.FunctionRepository.GetAll().Where(f => f.FunctionName == functionName).FirstOrDefault();
            if(function == null)
            {
                return new List<StationsModelForThirdParty>().AsQueryable();
            }
            else
            {
                // Mandators that also hold the VELTATRO function see their VELTATRO-protocol stations even
                // without a logged-in terminal.
                var functionVELTATRO = _unitOfWork.FunctionRepository.GetAll().Where(f => f.FunctionName == "VELTATRO").FirstOrDefault();
                // Each mandator linked to the app function appears once per link row, so a
                // mandator linked twice has its stations added twice.
                var list = _unitOfWork.MandatorFunctionRepository.GetAll().Where(fm => fm.FunctionId == function.Id);
                List<Guid?> mandators = new List<Guid?>();
                // Copying the guids out runs the link query once, before the per-mandator station
                // queries below.
                foreach (var x in list)
                {
                    mandators.Add(x.MandatorGuid);
                }
                List<Station> listOfGuids = new List<Station>();
                foreach (var mandatorGuid in mandators)
                {
                    IQueryable<Station> data;
                    // A mandator counts as VELTATRO-enabled only when a link row matches both the
                    // VELTATRO function id and this mandator guid.
                    var checkMandatorVELTATRO = _unitOfWork.MandatorFunctionRepository.GetAll().Where(fm => fm.FunctionId == functionVELTATRO.Id && fm.MandatorGuid == mandatorGuid).FirstOrDefault();
                    if(checkMandatorVELTATRO != null)
                    {
                        data = _unitOfWork.StationRepository.GetAll().Where(x => x.MandatorGuid == mandatorGuid && (x.Terminals.Any(t => t.IsLoggedIn) || x.Protocol == "VELTATRO"));
                    }
                    else
                    {
                        // For other mandators, VELTATRO stations are hidden and a logged-in terminal
                        // is required.
                        data = _unitOfWork.StationRepository.GetAll().Where(x => x.MandatorGuid == mandatorGuid && x.Protocol != "VELTATRO" && x.Terminals.Any(t => t.IsLoggedIn));
                    }
                    // AddRange runs the station query now, so every station is loaded into memory
                    // mandator by mandator.
                    listOfGuids.AddRange(data);
                }
                List<StationsModelForThirdParty> listOfStations = new List<StationsModelForThirdParty>();
                if (listOfGuids != null)
                {
                    foreach (var x in listOfGuids)
                    {
                        var stationModel = new StationsModelForThirdParty();
                        // The brand shown is the ShortName of the station's mandator, read once
                        // per station.
                        var mandatorRecord = _unitOfWork.MandatorRepository.GetAll().Where(m => m.Guid == x.MandatorGuid).FirstOrDefault();
                        stationModel.BrandName = mandatorRecord.ShortName;
                        // The third-party SiteId is the station's CardAcceptorID.
                        stationModel.SiteId = x.CardAcceptorID;
                        GPSModel GPSModel = new GPSModel();
                        GPSModel.GPSLat = x.GPSLat;
                        GPSModel.GPSLong = x.GPSLong;
                        stationModel.GPS = GPSModel;
                        listOfStations.Add(stationModel);
                    }
                    // The result is an in-memory list wrapped as IQueryable, so further LINQ on it
                    // does not reach the database.
                    return listOfStations.AsQueryable();
                }
                else
                {
                    return new List<StationsModelForThirdParty>().AsQueryable();
                }
            }
        }
        /// <summary>
        /// Returns null when the app function is unknown or when no visible station with this
        /// SiteId has a logged-in terminal. Unlike the list call, VELTATRO stations here also need a
        /// logged-in terminal.
        /// </summary>
        public StationModelForThirdParty GetStationForThirdParty(String MobileApplicationId, String SiteId)
        {
            string functionName = "3rd." + MobileApplicationId;
            var function = _unitOfWork.FunctionRepository.GetAll().Where(f => f.FunctionName == functionName).FirstOrDefault();
            if (function == null)
            {
                return null;
            }
            else
            {
                var functionVELTATRO = _unitOfWork.FunctionRepository.GetAll().Where(f => f.FunctionName == "VELTATRO").FirstOrDefault();
                var list = _unitOfWork.MandatorFunctionRepository.GetAll().Where(fm => fm.FunctionId == function.Id);
                List<Guid?> mandators = new List<Guid?>();
                foreach (var x in list)
                {
                    mandators.Add(x.MandatorGuid);
                }
                List<Station> listOfGuids = new List<Station>();
                foreach (var mandatorGuid in mandators)
                {
                    IQueryable<Station> data;
                    // Same per-mandator VELTATRO check as in the list call, deciding which station
                    // filter applies below.
                    var checkMandatorVELTATRO = _unitOfWork.MandatorFunctionRepository.GetAll().Where(fm => fm.FunctionId == functionVELTATRO.Id && fm.MandatorGuid == mandatorGuid).FirstOrDefault();
                    if (checkMandatorVELTATRO != null)
                    {
                        // VELTATRO-enabled mandators keep every station at this point; the
                        // logged-in terminal check comes later, at the SiteId search.
                        data = _unitOfWork.StationRepository.GetAll().Where(x => x.MandatorGuid == mandatorGuid);
                    }
                    else
                    {
                        // Other mandators lose their VELTATRO-protocol stations before the SiteId
                        // search.
                        data = _unitOfWork.StationRepository.GetAll().Where(x => x.MandatorGuid == mandatorGuid && x.Protocol != "VELTATRO");
                    }
                    listOfGuids.AddRange(data);
                }
                var stationModel = new StationModelForThirdParty();
                if (listOfGuids != null)
                {
                    // The first collected station with this CardAcceptorID and a logged-in
                    // terminal wins, so if two mandators share a site id, mandator order decides
                    // which one is returned.
                    var station = listOfGuids.Where(s => s.CardAcceptorID == SiteId && s.Terminals.Any(t => t.IsLoggedIn)).FirstOrDefault();

                    if (station == null)
                    {
                        return null;
                    }
                    var mandatorRecord = _unitOfWork.MandatorRepository.GetAll().Where(m => m.Guid == station.MandatorGuid).FirstOrDefault();
                    stationModel.SiteId = station.CardAcceptorID;
                    stationModel.BrandName = mandatorRecord.ShortName;
                    TimeZoneModelForThirdParty timezone = new TimeZoneModelForThirdParty();
                    // The offset and region come from the server's local settings, not from the
                    // station record.
                    TimeZone localZone = TimeZone.CurrentTimeZone;

                    TimeSpan currentOffset = localZone.GetUtcOffset(DateTime.Now);
                    // TimeSpan.Hours keeps only whole hours, so an offset of +5:30 is reported as
                    // 5 and the minutes are dropped.
                    timezone.GMTOffset = currentOffset.Hours;
                    // Value holds the display name of the server's current region, not a time zone
                    // identifier.
                    timezone.Value = System.Globalization.RegionInfo.CurrentRegion.DisplayName;
                    stationModel.TimeZone = timezone;
                    // If the station has no terminal collection, Pumps stays unset and
                    // EnviromentInUse falls through to Outdoor below.
                    if(station.Terminals !=null)
                    {
                        List<PumpModelForThirdParty> pumps = new List<PumpModelForThirdParty>();
                        foreach(var terminal in station.Terminals)
                        {
                            // Only logged-in terminals contribute pumps, and any one of them
                            // reporting Indoor marks the whole station Indoor.
                            if (terminal.IsLoggedIn)
                            {
                                if(terminal.EnviromentInUse == StationEnviromentEnum.Indoor.ToString())
                                {
                                    stationModel.EnviromentInUse = StationEnviromentEnum.Indoor.ToString();
                                }
                                if(terminal.Pumps !=null)
                                {
                                    foreach (var pump in terminal.Pumps)
                                    {
                                        PumpModelForThirdParty pumpmodel = new PumpModelForThirdParty();
                                        List<ProductModelForThirdParty> productsmodel = new List<ProductModelForThirdParty>();

                                        pumpmodel.PumpNumber = pump.PumpNumber;
                                        pumpmodel.PumpIdentifier = pump.PumpIdentifier;
                                        // A pump whose link collection is null is left out of the
                                        // list; a pump with an empty collection is added with no
                                        // products.
                                        if (pump.ProductPumpLinks != null)
                                        {
                                            foreach (var pp in pump.ProductPumpLinks)
                                            {
                                                ProductModelForThirdParty productModel = new ProductModelForThirdParty();
                                                productModel.ProductCode = pp.Product.ProductCode;
                                                productModel.UnitPrice = pp.Product.UnitPrice;
                                                productModel.UnitMeasure = pp.Product.UnitMeasure;
                                                // Currency and tax percentage come from the
                                                // mandator, so every product of the station shares
                                                // them.
                                                productModel.Currency = mandatorRecord.ThirdPartyCurrency;
                                                productModel.TaxPercentage = mandatorRecord.TaxPercentage;
                                                // AdditionalProductCode is sent as text.
                                                productModel.AdditionalProductCode = pp.Product.AdditionalProductCode.ToString();
                                                productModel.AdditionalProductText = pp.Product.AdditionalProductInfo;
                                                productModel.Sequence = pp.Sequence;
                                                productsmodel.Add(productModel);
                                            }
                                            pumpmodel.Products = productsmodel;
                                            pumps.Add(pumpmodel);
                                        }
                                    }
                                }
                            }
                        }
                        // Pumps from all logged-in terminals end up in one flat list, in terminal
                        // order.
                        stationModel.Pumps = pumps.ToList();
                    }
                    // Any value other than Indoor, including none set, becomes Outdoor.
                    if(stationModel.EnviromentInUse != StationEnviromentEnum.Indoor.ToString())
                    {
                        stationModel.EnviromentInUse = StationEnviromentEnum.Outdoor.ToString();
                    }
                    return stationModel;
                }
                else
                {
                    return null;
                }
            }
        }

        public ResponseObject AddVehicleMapping(List<VehicleProductMappingModel> VehicleProductMappingModels)
        {
            ResponseObject response = new ResponseObject();
            // Changes are tracked in this new context and only written by the single SaveChanges
            // at the end.
            MPPAEntities _context = new MPPAEntities();

            // Null or empty input returns a ResponseObject with its default values and saves
            // nothing.
            if (VehicleProductMappingModels != null && VehicleProductMappingModels.Any())
            {
                // ApplyToAll and MandatorGuid are read from the first model only; the values on
                // the other models are ignored.
                bool applyToAll = VehicleProductMappingModels.FirstOrDefault().ApplyToAll;
                Guid mandatorguid = VehicleProductMappingModels.FirstOrDefault().MandatorGuid;
                if (applyToAll)
                {
                    // Each model's DeletedVideoPath is a semicolon-separated list of URLs to
                    // remove from disk.
                    foreach (var x in VehicleProductMappingModels)
                    {
                        if (!string.IsNullOrEmpty(x.DeletedVideoPath))
                        {

                            List<string> VideoPaths = x.DeletedVideoPath.Split(';').ToList();
                            foreach (string url in VideoPaths)
                            {
                                string urlPattern = System.Web.Configuration.WebConfigurationManager.AppSettings["AssetsUrl"].ToString();
                                string pathPattern = System.Web.Configuration.WebConfigurationManager.AppSettings["AssetsPath"].ToString();

                                string absolutpath = System.Web.HttpContext.Current.Server.MapPath(pathPattern);
                                // The AssetsUrl text is replaced by the mapped AssetsPath folder,
                                // so a URL made of AssetsUrl and a file name becomes that folder
                                // and the same file name.
                                string full= url.Replace(urlPattern, absolutpath);
                                // A file is deleted only if it exists and its resolved path lies
                                // inside the assets folder; delete errors are logged and the loop
                                // goes on.
                                if (IsPathInsideAssetsFolder(full, absolutpath) && System.IO.File.Exists(full))
                                {
                                    try
                                    {
                                        // Files are deleted before the database save, so a later
                                        // save failure does not bring them back.
                                        System.IO.File.Delete(full);
                                    }
                                    catch (Exception ex)
                                    {
                                        Log.WebAPI.Error("There was an error at deleting an video " + ex.Message);
                                    }
                                }
                            }
                        }

                    }
                    // In apply-to-all mode only the mandator's IFSF-protocol stations are changed.
                    var records = _context.Stations.Where(s => s.MandatorGuid == mandatorguid && s.Protocol=="IFSF");
                    foreach(var station in records)
                    {
                        
                        var terminalRecords = _context.Terminals.Where(t => t.StationGuid == station.Guid);
                        if(terminalRecords!=null)
                        {
                            foreach(var terminal in terminalRecords)
                            {
                                // Only pumps whose identifier is "LNG" are handled, on terminals
                                // that have at least one such pump.
                                if(terminal.Pumps.Any(t=>t.PumpIdentifier=="LNG"))
                                {
                                    foreach(var pump in terminal.Pumps)
                                    {
                                        if (pump.PumpIdentifier == "LNG")
                                        {
                                            if(pump.ProductPumpLinks.Any())
                                            {
                                                foreach(var pp in pump.ProductPumpLinks)
                                                {
                                                    Product obj = pp.Product;
                                                    if(obj.VehicleProductMappings.Any())
                                                    {
                                                        // The product's existing mappings are removed first,
                                                        // so the request replaces them rather than adding to
                                                        // them.
                                                        _context.VehicleProductMappings.RemoveRange(obj.VehicleProductMappings);
                                                    }
                                                    foreach (var product in VehicleProductMappingModels)
                                                    {
                                                        // A model matches a product when ProductCode equals
                                                        // and AdditionalProductInfo equals the model's
                                                        // AdditionalProductText.
                                                        if (obj.ProductCode == product.ProductCode && obj.AdditionalProductInfo == product.AdditionalProductText)
                                                        {
                                                            // A matching model with an empty VehicleType adds
                                                            // nothing, so it only clears the product's mappings.
                                                            if (!string.IsNullOrEmpty(product.VehicleType))
                                                            {
                                                                VehicleProductMapping newObj = new VehicleProductMapping
                                                                {
                                                                    Guid = Guid.NewGuid(),
                                                                    VehicleType = product.VehicleType,
                                                                    LogoVehicle = product.LogoVehicle,
                                                                    VideoPath = product.VideoPath,
                                                                    ProductGuid = obj.Guid
                                                                };
                                                                _context.VehicleProductMappings.Add(newObj);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Without ApplyToAll only the first model's station is changed, every pump is
                    // handled whatever its identifier, and no video files are deleted.
                    var stationGuid = VehicleProductMappingModels.FirstOrDefault().StationGuid;
                    var terminalRecords = _context.Terminals.Where(t => t.StationGuid == stationGuid);
                    if (terminalRecords != null)
                    {
                        foreach (var terminal in terminalRecords)
                        {
                            if(terminal.Pumps.Any())
                            {
                                foreach(var pump in terminal.Pumps)
                                {
                                    if(pump.ProductPumpLinks.Any())
                                    {
                                        foreach(var link in pump.ProductPumpLinks)
                                        {
                                            Product obj = link.Product;
                                            if(obj.VehicleProductMappings.Any())
                                            {
                                                // As above, existing mappings of each linked product
                                                // are removed before matching models are added back.
                                                _context.VehicleProductMappings.RemoveRange(obj.VehicleProductMappings);
                                            }
                                            foreach (var product in VehicleProductMappingModels)
                                            {
                                                if (obj.ProductCode == product.ProductCode && obj.AdditionalProductInfo == product.AdditionalProductText)
                                                {
                                                    if (!string.IsNullOrEmpty(product.VehicleType))
                                                    {
                                                        VehicleProductMapping newObj = new VehicleProductMapping
                                                        {
                                                            Guid = Guid.NewGuid(),
                                                            VehicleType = product.VehicleType,
                                                            LogoVehicle = product.LogoVehicle,
                                                            VideoPath = product.VideoPath,
                                                            ProductGuid = obj.Guid
                                                        };
                                                        _context.VehicleProductMappings.Add(newObj);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                try
                {
                    // Removals and additions are saved together; any exception yields Success
                    // false with the error key, and the exception itself is not logged.
                    _context.SaveChanges();
                    response.Success = true;
                    response.Message = "stations.MappingSaved";
                }
                catch (Exception)
                {
                    response.Success = false;
                    response.Message = "stations.ErrorMapping";
                }
            }
            return response;
        }
        public ResponseObject AddVehicleMappingForAllStations(VehicleVideosForAllStationsModel VehicleVideos)
        {
            ResponseObject response = new ResponseObject();
            MPPAEntities _context = new MPPAEntities();
            // Unlike the apply-to-all branch above, stations of every protocol are included here.
            var stationsRecord = _context.Stations.Where(s => s.MandatorGuid == VehicleVideos.MandatorGuid);
            // The try covers the station enumeration too, so a query failure also returns the
            // error key.
            try
            {
                foreach (var station in stationsRecord)
                {
                    var terminalRecords = _context.Terminals.Where(t => t.StationGuid == station.Guid);
                    if (terminalRecords != null)
                    {
                        foreach (var terminal in terminalRecords)
                        {
                            if (terminal.Pumps.Any(t => t.PumpIdentifier == "LNG"))
                            {
                                foreach (var pump in terminal.Pumps)
                                {
                                    if (pump.PumpIdentifier == "LNG")
                                    {
                                        if (pump.ProductPumpLinks.Any())
                                        {
                                            foreach (var ppl in pump.ProductPumpLinks)
                                            {
                                                Product product = ppl.Product;
                                                // Vehicle types are compared case-insensitively,
                                                // e.g. "Truck" matches "truck"; only the first
                                                // existing mapping is updated and none is created.
                                                var vehicleproductmapping = _context.VehicleProductMappings.Where(v => v.ProductGuid == product.Guid && v.VehicleType.ToLower() == VehicleVideos.VehicleType.ToLower()).FirstOrDefault();
                                                if (vehicleproductmapping != null)
                                                {
                                                    // Only the video path changes; vehicle type and logo
                                                    // stay as stored.
                                                    vehicleproductmapping.VideoPath = VehicleVideos.VideoPath;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                _context.SaveChanges();
                response.Success = true;
                response.Message = "stations.MappingSaved";
            }
            catch (Exception)
            {
                response.Success = false;
                response.Message = "stations.ErrorMapping";
            }
            return response;
        }
        private static bool IsPathInsideAssetsFolder(string path, string folder)
        {
            try
            {
                // The folder is resolved and given exactly one trailing separator, so a folder
                // "assets" does not also match a sibling "assets2".
                string basePath = System.IO.Path.GetFullPath(folder).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
                // GetFullPath resolves ".." segments before the comparison, so a path that climbs
                // out of the folder fails the prefix test.
                string fullPath = System.IO.Path.GetFullPath(path);
                return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                // Any path that GetFullPath rejects is treated as outside the folder, so no file
                // is deleted.
                return false;
            }
        }
    }
}
