/*
 * Reads station records through a unit of work and turns them into model trees of station,
 * terminals, pumps and products for web listings, single-station lookups and a mobile app, and it
 * also starts a session on a remote service. The listing methods walk each station's Terminals,
 * each terminal's Pumps and each pump's ProductPumpLinks. They copy fields into new model objects,
 * sort pumps by PumpNumber and sort stations by Name. Lookups that need the logged-in user or a
 * role build their own MPPAEntities context instead of sharing the one behind _unitOfWork.
 * StartVeltatroSession first reads the user and session, then calls the service client and logs
 * station details from GetStationByCardAcceptorId.
 */
using com.selvenex.services.mppa.businessLayer.Models.MPPAServer;
using com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.datamodel.UnitOfWork;
using com.selvenex.services.mppa.logger;
using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Linq;
using System.Web;

namespace com.selvenex.services.mppa.businessLayer.Models.BusinessLogic
{
    public partial class StationClass
    {
        /// <summary>
        /// The station and mandator reads in this class go through this unit of work. It is built
        /// once from the context given to the constructor, so those reads share that context.
        /// </summary>
        private UnitOfWork _unitOfWork;
        private CardClass _card;

        /// <summary>
        /// Wraps the given context in a new UnitOfWork. Collaborators created inside the methods
        /// (UserClass, AspNetRoleClass) each get their own new MPPAEntities, not this context.
        /// </summary>
        public StationClass(MPPAEntities _context)
        {
            _unitOfWork = new UnitOfWork(_context);
        }

        /// <summary>
        /// Builds the full tree for every station, with no filtering by user or mandator. Each
        /// station gets all its terminals, each terminal its pumps sorted by PumpNumber, and each
        /// pump its linked products. The result is an in-memory list sorted by Name and exposed as
        /// IQueryable, so further query operators run over the built models, not the database.
        /// </summary>
        public IQueryable<StationModel> GetStations()
        {
            // The logged-in user is read through a separate context. Nothing below filters on it,
            // so every station is returned whatever the user.
            UserClass userClass = new UserClass(new MPPAEntities());
            UserModel userModel = userClass.GetUserLoggedIn();

            var stations = _unitOfWork.StationRepository.GetAll();
            List<StationModel> stationModelList = new List<StationModel>();
            // If the repository yields null, control falls through to an empty queryable at the
            // end. The caller then gets zero stations rather than null.
            if (stations != null)
            {
                foreach (Station station in stations)
                {
                    List<TerminalModel> terminalModelList = new List<TerminalModel>();

                    StationModel stationModel = new StationModel();
                    // This full copy of station fields is repeated in
                    // GetStationsByMandatorAndRole. GetStation and GetStationByCardAcceptorId copy
                    // only a subset, so fields such as VatNumber or GPSLat stay at their defaults
                    // there.
                    stationModel.Guid = station.Guid;
                    stationModel.CardAcceptorID = station.CardAcceptorID;
                    stationModel.VatNumber = station.VatNumber;
                    stationModel.Name = station.Name;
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
                    stationModel.MandatorGuid = station.MandatorGuid;
                    stationModel.TerminalID = station.TerminalID;
                    stationModel.PopId = station.PopId;

                    // Null collections are skipped, so a station without loaded terminals still
                    // appears, with an empty Terminals list. The same applies to pumps without
                    // products.
                    if (station.Terminals != null)
                    {
                        foreach (Terminal terminal in station.Terminals)
                        {
                            List<PumpModel> pumpModelList = new List<PumpModel>();

                            TerminalModel terminalModel = new TerminalModel();
                            terminalModel.Guid = terminal.Guid;
                            terminalModel.IsLoggedIn = terminal.IsLoggedIn;
                            terminalModel.LogInTimeStamp = terminal.LogInTimeStamp;
                            terminalModel.LogOffTimeStamp = terminal.LogOffTimeStamp;
                            terminalModel.WorkstationID = terminal.WorkstationID;
                            // A missing station link maps to Guid.Empty, so consumers must treat
                            // Guid.Empty as no station rather than as a real key. Pumps map a
                            // missing terminal the same way.
                            terminalModel.StationGuid = terminal.StationGuid.HasValue ? terminal.StationGuid.Value : Guid.Empty;

                            if (terminal.Pumps != null)
                            {
                                foreach (Pump pump in terminal.Pumps)
                                {
                                    PumpModel pumpModel = new PumpModel();

                                    List<ProductModel> productModelList = new List<ProductModel>();

                                    pumpModel.Guid = pump.Guid;
                                    pumpModel.PumpIdentifier = pump.PumpIdentifier;
                                    pumpModel.PumpNumber = pump.PumpNumber;
                                    pumpModel.TerminalGuid = pump.TerminalGuid.HasValue ? pump.TerminalGuid.Value : Guid.Empty;
                                    if (pump.ProductPumpLinks != null)
                                    {
                                        foreach (ProductPumpLink link in pump.ProductPumpLinks)
                                        {
                                            ProductModel productModel = new ProductModel();

                                            // Each product is reached through its ProductPumpLink,
                                            // so a product linked to three pumps appears three
                                            // times, once under each pump. A null
                                            // AdditionalProductCode becomes 0, which a consumer
                                            // cannot tell apart from a real code 0.
                                            productModel.AdditionalProductCode = link.Product.AdditionalProductCode.HasValue ? link.Product.AdditionalProductCode.Value : 0;
                                            productModel.AdditionalProductText = link.Product.AdditionalProductInfo;
                                            productModel.ProductCode = link.Product.ProductCode;
                                            productModel.UnitMeasure = link.Product.UnitMeasure;
                                            // The price is sent as a string made by ToString on
                                            // the stored value, so its format follows the current
                                            // culture's number formatting.
                                            productModel.UnitPrice = link.Product.UnitPrice.ToString();

                                            productModelList.Add(productModel);
                                        }
                                    }

                                    pumpModel.Products = productModelList;

                                    pumpModelList.Add(pumpModel);
                                }
                            }

                            // Pumps are ordered per terminal. For example, pumps numbered 3, 1 and
                            // 2 come out as 1, 2, 3, and equal numbers keep their load order
                            // because OrderBy is a stable sort.
                            terminalModel.Pumps = pumpModelList.OrderBy(y => y.PumpNumber).ToList();

                            terminalModelList.Add(terminalModel);
                        }
                    }

                    stationModel.Terminals = terminalModelList;

                    stationModelList.Add(stationModel);
                }

                // The sort is by station Name only, ties keep repository order, and AsQueryable
                // wraps the in-memory list.
                var result = stationModelList.OrderBy(z => z.Name).AsQueryable();
                return result;
            }
            return new List<StationModel>().AsQueryable();
        }
        /// <summary>
        /// Finds the first station whose Guid equals the given value and copies only identity,
        /// address, card acceptor, mandator and terminal fields, with no terminals or pumps. When
        /// nothing matches it still returns a new, empty StationModel, so callers must check the
        /// Guid or Name rather than test for null.
        /// </summary>
        public StationModel GetStation(Guid? stationGuid)
        {
            Station station = _unitOfWork.StationRepository.GetAll().Where(s => s.Guid == stationGuid).FirstOrDefault();
            
            StationModel stationModel = new StationModel();
            
            // The not-found case is only written to the WebAPI log, as three lines with a
            // separator first. No exception is raised and no status is returned.
            if (station != null)
            {
                stationModel.Guid = station.Guid;
                stationModel.Name = station.Name;
                stationModel.Street1 = station.Street1;
                stationModel.Town = station.Town;
                stationModel.PostCode = station.PostCode;
                stationModel.CardAcceptorID = station.CardAcceptorID;
                stationModel.MandatorGuid = station.MandatorGuid;
                stationModel.TerminalID = station.TerminalID;
            }
            else
            {
                Log.WebAPI.Info("-----------------------------------------------");
                Log.WebAPI.Info("Station/GetStation");
                Log.WebAPI.Info("Station not found");
            }

            return stationModel;
        }

        /// <summary>
        /// Looks up the first station with the given card acceptor ID and builds a tree of
        /// terminals, pumps and products with fewer fields than GetStations. The code reads the
        /// result of FirstOrDefault and the mandator lookup directly, so it expects the ID to match
        /// a station whose mandator exists. StartVeltatroSession calls it with the TS number to get
        /// station details for its log.
        /// </summary>
        public StationModel GetStationByCardAcceptorId(string cardAcceptorId)
        {
            Station station = _unitOfWork.StationRepository.GetAll().Where(s => s.CardAcceptorID == cardAcceptorId).FirstOrDefault();
            StationModel stationModel = new StationModel();
            stationModel.Guid = station.Guid;
            stationModel.Name = station.Name;
            stationModel.Street1 = station.Street1;
            stationModel.Town = station.Town;
            stationModel.PostCode = station.PostCode;
            stationModel.CardAcceptorID = station.CardAcceptorID;
            stationModel.TerminalID = station.TerminalID;
            stationModel.MandatorGuid = station.MandatorGuid;
            // Protocol and AboveSite are copied only by this lookup; the listing methods leave
            // them unset.
            stationModel.Protocol = station.Protocol;
            stationModel.AboveSite = station.AboveSite;
            // The mandator name comes from a second query on the mandator repository.
            // SingleOrDefault expects at most one mandator per Guid and throws if there are
            // duplicates.
            stationModel.MandatorName = _unitOfWork.MandatorRepository.GetAll().Where(m => m.Guid == station.MandatorGuid).SingleOrDefault().Name;

            stationModel.Terminals = new List<TerminalModel>();

            // This loop has no null checks on Terminals, Pumps or ProductPumpLinks, and terminal
            // models carry only Guid, IsLoggedIn and pumps. Pumps are neither sorted nor given a
            // PumpNumber here.
            foreach (Terminal terminal in station.Terminals)
            {
                TerminalModel terminalModel = new TerminalModel();
                terminalModel.Guid = terminal.Guid;
                terminalModel.IsLoggedIn = terminal.IsLoggedIn;
                terminalModel.Pumps = new List<PumpModel>();
                foreach (Pump pump in terminal.Pumps)
                {
                    PumpModel pumpModel = new PumpModel();
                    pumpModel.Guid = pump.Guid;
                    pumpModel.PumpIdentifier = pump.PumpIdentifier;

                    // The pump is added to the terminal before its Products list is filled. This
                    // works because the list holds a reference, so the later product additions
                    // show through the terminal.
                    terminalModel.Pumps.Add(pumpModel);

                    pumpModel.Products = new List<ProductModel>();
                    foreach (ProductPumpLink link in pump.ProductPumpLinks)
                    {
                        ProductModel product = new ProductModel();
                        product.ProductCode = link.Product.ProductCode;
                        product.AdditionalProductText = link.Product.AdditionalProductInfo;
                        // This reads UnitPrice.Value, while the listing methods call ToString on
                        // the value itself. A product without a unit price therefore throws
                        // InvalidOperationException here.
                        product.UnitPrice = link.Product.UnitPrice.Value.ToString();

                        pumpModel.Products.Add(product);

                    }

                }

                stationModel.Terminals.Add(terminalModel);
            }

            return stationModel;
        }

        /// <summary>
        /// Returns station trees filtered by role: a global-admin role sees every station and any
        /// other role sees only stations of the given mandator. Both branches map fields, sort
        /// pumps by PumpNumber and sort stations by Name the same way GetStations does. The role is
        /// looked up by its string Guid through a separate context.
        /// </summary>
        public IQueryable<StationModel> GetStationsByMandatorAndRole(Guid mandatorGuid, string roleGuid)
        {
            List<StationModel> stationModelList = new List<StationModel>();

            // The role model is read directly after the lookup, so the roleGuid is expected to
            // identify an existing role.
            AspNetRoleClass aspRoleClass = new AspNetRoleClass(new MPPAEntities());
            AspNetRoleModel aspNetRoleModel = aspRoleClass.GetRoleByGuid(roleGuid);
            // Only an IsGlobalAdmin value of exactly true selects the all-stations branch, and
            // mandatorGuid is then ignored. For example, an admin role with any mandator sees all
            // stations, while a non-admin role with mandator M sees only stations whose
            // MandatorGuid is M.
            if (aspNetRoleModel.IsGlobalAdmin == true)
            {
                List<Station> globalAdminStations = _unitOfWork.StationRepository.GetAll().ToList();
                if (globalAdminStations != null)
                {
                    foreach (Station station in globalAdminStations)
                    {
                        List<TerminalModel> terminalModelList = new List<TerminalModel>();

                        StationModel stationModel = new StationModel();
                        stationModel.Guid = station.Guid;
                        stationModel.CardAcceptorID = station.CardAcceptorID;
                        stationModel.VatNumber = station.VatNumber;
                        stationModel.Name = station.Name;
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
                        stationModel.MandatorGuid = station.MandatorGuid;
                        stationModel.TerminalID = station.TerminalID;

                        if (station.Terminals != null)
                        {
                            foreach (Terminal terminal in station.Terminals)
                            {
                                List<PumpModel> pumpModelList = new List<PumpModel>();

                                TerminalModel terminalModel = new TerminalModel();
                                terminalModel.Guid = terminal.Guid;
                                terminalModel.IsLoggedIn = terminal.IsLoggedIn;
                                terminalModel.LogInTimeStamp = terminal.LogInTimeStamp;
                                terminalModel.LogOffTimeStamp = terminal.LogOffTimeStamp;
                                terminalModel.WorkstationID = terminal.WorkstationID;
                                terminalModel.StationGuid = terminal.StationGuid.HasValue ? terminal.StationGuid.Value : Guid.Empty;

                                if (terminal.Pumps != null)
                                {
                                    foreach (Pump pump in terminal.Pumps)
                                    {
                                        PumpModel pumpModel = new PumpModel();

                                        List<ProductModel> productModelList = new List<ProductModel>();

                                        pumpModel.Guid = pump.Guid;
                                        pumpModel.PumpIdentifier = pump.PumpIdentifier;
                                        pumpModel.PumpNumber = pump.PumpNumber;
                                        pumpModel.TerminalGuid = pump.TerminalGuid.HasValue ? pump.TerminalGuid.Value : Guid.Empty;
                                        if (pump.ProductPumpLinks != null)
                                        {
                                            foreach (ProductPumpLink link in pump.ProductPumpLinks)
                                            {
                                                ProductModel productModel = new ProductModel();

                                                productModel.AdditionalProductCode = link.Product.AdditionalProductCode.HasValue ? link.Product.AdditionalProductCode.Value : 0;
                                                productModel.AdditionalProductText = link.Product.AdditionalProductInfo;
                                                productModel.ProductCode = link.Product.ProductCode;
                                                productModel.UnitMeasure = link.Product.UnitMeasure;
                                                productModel.UnitPrice = link.Product.UnitPrice.ToString();

                                                productModelList.Add(productModel);
                                            }
                                        }

                                        pumpModel.Products = productModelList;

                                        pumpModelList.Add(pumpModel);
                                    }
                                }

                                terminalModel.Pumps = pumpModelList.OrderBy(y => y.PumpNumber).ToList();

                                terminalModelList.Add(terminalModel);
                            }
                        }

                        stationModel.Terminals = terminalModelList;

                        stationModelList.Add(stationModel);
                    }

                    var result = stationModelList.OrderBy(z => z.Name).AsQueryable();
                    return result;
                }

                return new List<StationModel>().AsQueryable();
            }

            // Non-admin path: the repository result is narrowed to stations of the given mandator
            // before mapping. A mandator with no stations yields an empty result.
            var mandatorStations = _unitOfWork.StationRepository.GetAll().Where(x => x.MandatorGuid == mandatorGuid);
            if (mandatorStations != null)
            {
                foreach (Station station in mandatorStations)
                {
                    List<TerminalModel> terminalModelList = new List<TerminalModel>();

                    StationModel stationModel = new StationModel();
                    stationModel.Guid = station.Guid;
                    stationModel.CardAcceptorID = station.CardAcceptorID;
                    stationModel.VatNumber = station.VatNumber;
                    stationModel.Name = station.Name;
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
                    stationModel.MandatorGuid = station.MandatorGuid;
                    stationModel.TerminalID = station.TerminalID;

                    if (station.Terminals != null)
                    {
                        foreach (Terminal terminal in station.Terminals)
                        {
                            List<PumpModel> pumpModelList = new List<PumpModel>();

                            TerminalModel terminalModel = new TerminalModel();
                            terminalModel.Guid = terminal.Guid;
                            terminalModel.IsLoggedIn = terminal.IsLoggedIn;
                            terminalModel.LogInTimeStamp = terminal.LogInTimeStamp;
                            terminalModel.LogOffTimeStamp = terminal.LogOffTimeStamp;
                            terminalModel.WorkstationID = terminal.WorkstationID;
                            terminalModel.StationGuid = terminal.StationGuid.HasValue ? terminal.StationGuid.Value : Guid.Empty;

                            if (terminal.Pumps != null)
                            {
                                foreach (Pump pump in terminal.Pumps)
                                {
                                    PumpModel pumpModel = new PumpModel();

                                    List<ProductModel> productModelList = new List<ProductModel>();

                                    pumpModel.Guid = pump.Guid;
                                    pumpModel.PumpIdentifier = pump.PumpIdentifier;
                                    pumpModel.PumpNumber = pump.PumpNumber;
                                    pumpModel.TerminalGuid = pump.TerminalGuid.HasValue ? pump.TerminalGuid.Value : Guid.Empty;
                                    if (pump.ProductPumpLinks != null)
                                    {
                                        foreach (ProductPumpLink link in pump.ProductPumpLinks)
                                        {
                                            ProductModel productModel = new ProductModel();

                                            productModel.AdditionalProductCode = link.Product.AdditionalProductCode.HasValue ? link.Product.AdditionalProductCode.Value : 0;
                                            productModel.AdditionalProductText = link.Product.AdditionalProductInfo;
                                            productModel.ProductCode = link.Product.ProductCode;
                                            productModel.UnitMeasure = link.Product.UnitMeasure;
                                            productModel.UnitPrice = link.Product.UnitPrice.ToString();

                                            productModelList.Add(productModel);
                                        }
                                    }

                                    pumpModel.Products = productModelList;

                                    pumpModelList.Add(pumpModel);
                                }
                            }

                            terminalModel.Pumps = pumpModelList.OrderBy(y => y.PumpNumber).ToList();

                            terminalModelList.Add(terminalModel);
                        }
                    }

                    stationModel.Terminals = terminalModelList;

                    stationModelList.Add(stationModel);
                }

                var result = stationModelList.OrderBy(z => z.Name).AsQueryable();
                return result;
            }

            // This return is reached only if the mandator query itself is null, which again gives
            // zero stations.
            return new List<StationModel>().AsQueryable();


        }

        /// <summary>
        /// Builds a flat view for the mobile app. Only stations of the mandator with at least one
        /// logged-in terminal are returned, and each station carries a single Pumps list merged
        /// from its logged-in terminals instead of a terminal tree. Each pump carries its
        /// terminal's WorkstationId, so the app can still tell which terminal a pump belongs to.
        /// </summary>
        public IQueryable<StationModelForMobile> GetStationsForMobileApp(Guid mandatorGuid)
        {
            // The Any condition keeps a station as soon as one terminal is logged in. The loop
            // below then drops the station's logged-out terminals, so only their pumps are left
            // out.
            var mandatorStations = _unitOfWork.StationRepository.GetAll().Where(x => x.MandatorGuid == mandatorGuid && x.Terminals.Any(t => t.IsLoggedIn));
            List<StationModelForMobile> stationModelList = new List<StationModelForMobile>();
            if (mandatorStations != null)
            {
                foreach (Station station in mandatorStations)
                {
                    StationModelForMobile stationModel = new StationModelForMobile();
                    stationModel.Guid = station.Guid;
                    stationModel.CardAcceptorID = station.CardAcceptorID;
                    stationModel.VATNumber = station.VatNumber;
                    stationModel.Name = station.Name;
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
                    stationModel.MandatorGuid = station.MandatorGuid;

                    // One list per station collects pumps across all its terminals. For example,
                    // terminal A with pumps 1 and 2 and terminal B with pump 3 give a station list
                    // of three pumps.
                    List<PumpModel> pumpModelList = new List<PumpModel>();

                    if (station.Terminals != null)
                    {
                        foreach (Terminal terminal in station.Terminals)
                        {
                            // The login check is repeated per terminal, because the station filter
                            // above does not remove logged-out terminals from station.Terminals.
                            if (terminal.IsLoggedIn)
                            {
                                TerminalModel terminalModel = new TerminalModel();
                                terminalModel.Guid = terminal.Guid;
                                terminalModel.IsLoggedIn = terminal.IsLoggedIn;
                                terminalModel.LogInTimeStamp = terminal.LogInTimeStamp;
                                terminalModel.LogOffTimeStamp = terminal.LogOffTimeStamp;
                                terminalModel.WorkstationID = terminal.WorkstationID;
                                terminalModel.StationGuid = terminal.StationGuid.HasValue ? terminal.StationGuid.Value : Guid.Empty;

                                if (terminal.Pumps != null)
                                {
                                    foreach (Pump pump in terminal.Pumps)
                                    {
                                        PumpModel pumpModel = new PumpModel();

                                        List<ProductModel> productModelList = new List<ProductModel>();

                                        pumpModel.Guid = pump.Guid;
                                        pumpModel.PumpIdentifier = pump.PumpIdentifier;
                                        pumpModel.PumpNumber = pump.PumpNumber;
                                        pumpModel.TerminalGuid = pump.TerminalGuid.HasValue ? pump.TerminalGuid.Value : Guid.Empty;
                                        // Only the mobile view copies WorkstationID onto each
                                        // pump. This is the only terminal link left once pumps are
                                        // merged to the station level.
                                        pumpModel.WorkstationId = terminal.WorkstationID;
                                        if (pump.ProductPumpLinks != null)
                                        {
                                            foreach (ProductPumpLink link in pump.ProductPumpLinks)
                                            {
                                                ProductModel productModel = new ProductModel();

                                                productModel.AdditionalProductCode = link.Product.AdditionalProductCode.HasValue ? link.Product.AdditionalProductCode.Value : 0;
                                                productModel.AdditionalProductText = link.Product.AdditionalProductInfo;
                                                productModel.ProductCode = link.Product.ProductCode;
                                                productModel.UnitMeasure = link.Product.UnitMeasure;
                                                productModel.UnitPrice = link.Product.UnitPrice.ToString();

                                                productModelList.Add(productModel);
                                            }
                                        }

                                        pumpModel.Products = productModelList;

                                        pumpModelList.Add(pumpModel);
                                    }
                                }

                                terminalModel.Pumps = pumpModelList;
                            }
                        }
                    }

                    // The merged pumps are sorted by PumpNumber across terminals. For example,
                    // A:2, A:1 and B:1 become 1, 1, 2, with the two pumps numbered 1 in load
                    // order. Stations are then sorted by Name.
                    stationModel.Pumps = pumpModelList.OrderBy(y => y.PumpNumber).ToList();

                    stationModelList.Add(stationModel);
                }
            }

            var result = stationModelList.OrderBy(z => z.Name).AsQueryable();
            return result;
        }

        /// <summary>
        /// Starts a session through MPPAServicesClient for the logged-in user and logs the request
        /// and result to the socket log. The TSNumber is passed to the service and also used as the
        /// card acceptor ID for the station lookup. The service's ResponseStatus is returned as is.
        /// If the call itself throws, the returned status carries code 1046 and failure.
        /// </summary>
        public ResponseStatus StartVeltatroSession(string TSNumber, string AuthToken)
        {

            // The user, session and username lookups run before the try. Any exception from them,
            // such as a user without a website session, reaches the caller instead of becoming
            // code 1046.
            UserClass userClass = new UserClass(new MPPAEntities());
            UserModel userModel = userClass.GetUserLoggedIn();

            // The session AID is used only as a prefix on every log line below, so each line of
            // one start attempt can be matched up.
            var session = userClass.GetUserWebSiteSession(userModel.Id);
            string AID = session.AID;

            var username = userModel.UserName;
            // The user is loaded again by username. It supplies the Id passed to the service and
            // the mandator fields used in the log.
            UserModel user = userClass.GetUserInfoByUsername(username);

            ResponseStatus response = new ResponseStatus();
            // The flag separates a failed service call from a later failure in the lookup or
            // logging. Only the first case replaces the response with code 1046.
            bool serverResponded = false;
            MPPAServicesClient client = new MPPAServicesClient();
            try
            {
                // The user's Id goes to the service along with the TS number and token; the last
                // two arguments are fixed at -1 and null.
                response = client.StartVeltatroSession(TSNumber, AuthToken, user.Id, -1, null);
                serverResponded = true;

                // The lookup is inside the try. If it throws after the server call returned, the
                // catch only logs it and keeps the server's response.
                var stationModel = GetStationByCardAcceptorId(TSNumber);
                // A user whose MandatorGuid equals Guid.Empty is logged as Guest instead of by
                // mandator name.
                Guid guest = Guid.Empty;



                Log.Socket.Info("-----------------------------------------------");
                Log.Socket.Info("AID: " + AID + "  Start Veltatro Session");
                Log.Socket.Info("AID: " + AID + "  User:" + username);
                Log.Socket.Info("AID: " + AID + "  User Mandator:" + (user.MandatorGuid == guest ? "Guest" : user.MandatorName));
                Log.Socket.Info("AID: " + AID + "  Station Name:" + stationModel.Name);
                Log.Socket.Info("AID: " + AID + "  Station Mandator:" + stationModel.MandatorName);
                Log.Socket.Info("AID: " + AID + "  Card Acceptor ID:" + stationModel.CardAcceptorID);
                Log.Socket.Info("AID: " + AID + "  Response Status:" + response.Status);
                Log.Socket.Info("AID: " + AID + "  Response Status Code:" + response.Code);


            }
            catch (Exception ex)
            {
                // An exception before the server responded ends up as failure code 1046. Only the
                // exception message is logged, without the stack trace.
                if (!serverResponded)
                {
                    response.Code = "1046";
                    response.Status = ResponseStatusEnum.failure;
                }
                Log.Socket.Info("There was an exception when sending message to the server at Start Session " + ex.Message);
            }


            // If the service call threw, this is a new ResponseStatus with only Code and Status
            // set. Otherwise it is the object the service returned.
            return response;
        }

    }
}
