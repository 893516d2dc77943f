/*
 * Reads and updates which functions a mandator has enabled, through one unit of work built over
 * the context passed to the constructor. The two GetFunctions overloads turn function records into
 * display models. They leave out mobile functions and derive a sub-category from substrings of
 * each function name; the mandator overload also marks assigned functions and copies two mandator
 * settings. ChangeFunctionStatus adds or removes mandator-function links, applies side effects to
 * cards, stations, terminals and users for certain function names, and commits everything with one
 * Save at the end. TransactionsPermissions and GetAllThirdParties only read data.
 */
using com.selvenex.services.mppa.businessLayer.Models.Models;
using com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.datamodel.UnitOfWork;
using com.selvenex.services.mppa.logger;
using System;
using System.Collections.Generic;
using System.Linq;

namespace com.selvenex.services.mppa.businessLayer.Models.BusinessLogic
{
    public class FunctionClass
    {
        /// <summary>
        /// Shared by every method of the instance, so changes tracked by ChangeFunctionStatus and
        /// the reads of the other methods go through the same unit of work and its context.
        /// </summary>
        private UnitOfWork _unitOfWork;

        public FunctionClass(MPPAEntities _context)
        {
            // The unit of work wraps the caller's context rather than creating its own, so the
            // caller decides the context's lifetime.
            _unitOfWork = new UnitOfWork(_context);
        }

        /// <summary>
        /// Builds the function list as seen by one mandator: IsSelected is true when a
        /// mandator-function link exists for that mandator and function. On any exception it logs
        /// the error and returns the models built so far, possibly none, rather than throwing.
        /// </summary>
        public List<FunctionModel> GetFunctions(Guid mandatorGuid)
        {
            List<FunctionModel> listFunctions = new List<FunctionModel>();
            try
            {
                IQueryable<Function> functions = _unitOfWork.FunctionRepository.GetAll();
                // FirstOrDefault yields null for an unknown GUID. The first model then throws when
                // it reads the mandator's settings, and the catch returns an empty list.
                Mandator mandator = _unitOfWork.MandatorRepository.GetAll().FirstOrDefault(m => m.Guid == mandatorGuid);
                // Only the query is built here; it is filtered and evaluated again inside the loop
                // for each function.
                IQueryable<MandatorFunction> mandatorFunctions = _unitOfWork.MandatorFunctionRepository.GetAll();

                foreach (Function function in functions)
                {
                    // Comparing a nullable bool with false is true only for a stored false, so
                    // functions whose IsMobileFunction is null are skipped here. The parameterless
                    // overload keeps them.
                    if (function.IsMobileFunction == false)
                    {
                        // Because only stored false values reach this point, IsMobile always comes
                        // out false in this overload.
                        FunctionModel model = new FunctionModel()
                        {
                            Name = function.FunctionName,
                            IsMobile = (!function.IsMobileFunction.HasValue ? false : function.IsMobileFunction.Value),
                            IsSelected = mandatorFunctions.Where(f => f.MandatorGuid == mandatorGuid && f.FunctionId == function.Id).Any(),
                            Category = function.Category
                        };
                        // The checks run in order and a later match overwrites SubCategory. For
                        // example, a name containing both "Transaction" and "3rd" ends up in
                        // "Selvenex3rdParty". PetroPoint and Ping are exclusive, with PetroPoint
                        // winning.
                        if (model.Name.Contains(SubCategoryEnum.PetroPoint.ToString()))
                        {
                            model.SubCategory = "PetroPoint IoT Cloud";
                            model.IsSubCategory = true;
                        }
                        else if (model.Name.Contains(SubCategoryEnum.Ping.ToString()))
                        {
                            model.SubCategory = "Send Ping Message";
                            model.IsSubCategory = true;
                        }

                        // Runs after the PetroPoint and Ping check and overwrites it. A name
                        // containing both Ping and News ends up in Messages.
                        if (model.Name.Contains(NotificationEnum.PushNotification.ToString()) || model.Name.Contains(NotificationEnum.News.ToString()))
                        {
                            model.IsSubCategory = true;
                            model.SubCategory = "Messages";
                        }

                        if (model.Name.Contains("Transaction"))
                        {
                            model.SubCategory = "Transaction";
                            model.IsSubCategory = true;
                        }

                        if (model.Name.Contains("3rd"))
                        {
                            model.IsSubCategory = true;
                            model.SubCategory = "Selvenex3rdParty";
                        }

                        if (model.Name.Contains(SubCategoryEnum.Charging.ToString()))
                        {
                            model.IsSubCategory = true;
                            model.SubCategory = SubCategoryEnum.Charging.ToString();
                        }

                        if (model.Name.Contains(SubCategoryEnum.QRCode.ToString()))
                        {
                            model.IsSubCategory = true;
                            model.SubCategory = SubCategoryEnum.QRCode.ToString();
                        }

                        // The same two mandator values are copied onto every model, so the caller
                        // can read them from any entry of the list.
                        model.ReserveStationDistance = mandator.ReserveStationDistance;

                        model.AssignUsersTimer = mandator.AssignUsersTimer;
                        listFunctions.Add(model);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Function/GetFunctions");
                Log.WebAPI.Error("An error occured at getting the functions.");
                Log.WebAPI.Error("Message:" + ex.Message);
                Log.WebAPI.Error("Inner Exception:" + ex.InnerException?.ToString());
            }

            // Models come out in the order the function query enumerates.
            return listFunctions;
        }

        /// <summary>
        /// Catalogue view with no mandator context: every model has IsSelected false and carries
        /// the function Id, which the mandator overload does not set. Errors are logged and the
        /// models built so far are returned.
        /// </summary>
        public List<FunctionModel> GetFunctions()
        {
            List<FunctionModel> listFunctions = new List<FunctionModel>();
            try
            {
                IQueryable<Function> functions = _unitOfWork.FunctionRepository.GetAll();
                foreach (Function function in functions)
                {
                    // Keeps functions whose IsMobileFunction is false or null. Only those stored
                    // as true are excluded, unlike the mandator overload.
                    if (!(function.IsMobileFunction == true))
                    {
                        FunctionModel model = new FunctionModel()
                        {
                            Id = function.Id,
                            Name = function.FunctionName,
                            IsSelected = false,
                            Category = function.Category
                        };

                        // Same sub-category chain as the mandator overload. Later matches
                        // overwrite earlier ones, and IsMobile is left at its default.
                        if (model.Name.Contains(SubCategoryEnum.PetroPoint.ToString()))
                        {
                            model.SubCategory = "PetroPoint IoT Cloud";
                            model.IsSubCategory = true;
                        }
                        else if (model.Name.Contains(SubCategoryEnum.Ping.ToString()))
                        {
                            model.SubCategory = "Send Ping Message";
                            model.IsSubCategory = true;
                        }
                        //Notification and News Messages are one unique option
                        if (model.Name.Contains(NotificationEnum.PushNotification.ToString()) || model.Name.Contains(NotificationEnum.News.ToString()))
                        {
                            model.IsSubCategory = true;
                            model.SubCategory = "Messages";
                        }

                        // A name containing both News and Transaction becomes Transaction, because
                        // this check runs after the Messages one.
                        if (model.Name.Contains("Transaction"))
                        {
                            model.SubCategory = "Transaction";
                            model.IsSubCategory = true;
                        }

                        if (model.Name.Contains("3rd"))
                        {
                            model.IsSubCategory = true;
                            model.SubCategory = "Selvenex3rdParty";
                        }
                        if (model.Name.Contains(SubCategoryEnum.Charging.ToString()))
                        {
                            model.IsSubCategory = true;
                            model.SubCategory = SubCategoryEnum.Charging.ToString();
                        }

                        if (model.Name.Contains(SubCategoryEnum.QRCode.ToString()))
                        {
                            model.IsSubCategory = true;
                            model.SubCategory = SubCategoryEnum.QRCode.ToString();
                        }
                        // Unlike the mandator overload, ReserveStationDistance and
                        // AssignUsersTimer are not filled in here.
                        listFunctions.Add(model);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Function/GetFunctions");
                Log.WebAPI.Error("An error occured at getting the functions.");
                Log.WebAPI.Error("Message:" + ex.Message);
                Log.WebAPI.Error("Inner Exception:" + ex.InnerException?.ToString());
            }

            return listFunctions;
        }

        /// <summary>
        /// Each entry names a function and whether the mandator wants it. Assignments are added or
        /// deleted only when the wanted state differs from the stored one, and the side effects for
        /// special names run only on such a change. The two local flags decide after the loop
        /// whether terminal PetroPoint and Ping settings are reset to null. All tracked changes are
        /// committed together by the single Save near the end.
        /// </summary>
        public ResponseObject ChangeFunctionStatus(FunctionMandatorListModel functionsList)
        {
            // Both flags start true and are cleared when an entry named with the -All or
            // -Individual variant is selected, whether newly added or already assigned. A
            // deselected variant does not clear its flag.
            bool IsPetroPointDefaultFunctionEnabled = true;
            bool IsRydPingDefaultFunctionEnabled = true;
            ResponseObject responseObject = new ResponseObject();

            try
            {
                // The mandator is taken from the first entry only; it is used for station and user
                // side effects, the final terminal reset and the two settings. An empty Functions
                // list throws here, and the catch answers function.notChanged.
                Guid mandatorGuid = functionsList.Functions.FirstOrDefault().MandatorGuid;
                Mandator mandator = _unitOfWork.MandatorRepository.Find(mandatorGuid);
                foreach (FunctionMandatorModel function in functionsList.Functions)
                {
                    // Looks the function up by its exact name and uses the first match if several
                    // exist.
                    IQueryable<Function> existingFunctions = _unitOfWork.FunctionRepository.GetAll().Where(f => f.FunctionName.Equals(function.Name));

                    if (existingFunctions != null && existingFunctions.Any())
                    {
                        Function existingFunction = existingFunctions.FirstOrDefault();
                        // Link for this function and the mandator given on the entry itself, which
                        // may differ from the first entry's mandator.
                        IQueryable<MandatorFunction> mandatorFunctions = _unitOfWork.MandatorFunctionRepository.GetAll().Where(f => f.FunctionId == existingFunction.Id && f.MandatorGuid == function.MandatorGuid);

                        //Remove functios if exists in mandator functions
                        if (function.IsSelected == false)
                        {
                            // A deselected function that is not currently assigned is left alone,
                            // so its removal side effects do not run.
                            if (mandatorFunctions != null && mandatorFunctions.Any())
                            {
                                //Displaying PIN Request (Reset)
                                if (function.Name == "Show PIN Request")
                                {
                                    IQueryable<Card> cardsNoPlate = _unitOfWork.CardRepository.GetAll().Where(m => m.MandatorGuid == function.MandatorGuid);
                                    // Only cards without a VINGuid get RequestPIN set to true.
                                    // Cards linked to a vehicle keep their current value.
                                    foreach (Card card in cardsNoPlate)
                                    {
                                        if (!card.VINGuid.HasValue)
                                        {
                                            card.RequestPIN = true;
                                        }

                                    }
                                }
                                //Remove option RYD Web Service Interface (Remove POPIDs)
                                if (function.Name == "RYD Web Service Interface")
                                {
                                    IQueryable<Station> stationList = _unitOfWork.StationRepository.GetAll().Where(s => s.MandatorGuid == mandator.Guid);
                                    foreach (Station stationResult in stationList)
                                    {
                                        // Clearing PopId undoes the value built when this function
                                        // is added.
                                        stationResult.PopId = null;
                                    }
                                }

                                //Remove option PayLane (Remove Username and password of Mandator)
                                if (function.Name == "PayLane")
                                {
                                    mandator.APIpasswordBlik = null;
                                    mandator.APIusernameBlik = null;
                                }
                                //Remove option AutomaticLinkingCustomerNumber (turn false automaticLinking for all users)
                                if (function.Name == "AutomaticLinkingCustomerNumber")
                                {
                                    IQueryable<AspNetUser> mandatorUsers = _unitOfWork.UserRepository.GetAll().Where(us => us.MandatorGuid == mandator.Guid);
                                    foreach (AspNetUser mandatorUser in mandatorUsers)
                                    {
                                        mandatorUser.AutomaticLinking = false;
                                    }
                                }
                                // Removes only the first matching link. Any further duplicate
                                // links for the same mandator and function remain.
                                _unitOfWork.MandatorFunctionRepository.Delete(mandatorFunctions.FirstOrDefault());
                            }
                        }
                        //Add option from function list if not exists in mandator functions
                        else if (mandatorFunctions == null || !mandatorFunctions.Any())
                        {
                            //Deactivate PIN request for the cards of the mandator
                            if (function.Name == "Show PIN Request")
                            {
                                // Adding this function sets RequestPIN to false on all of the
                                // mandator's cards, including vehicle-linked ones that the removal
                                // branch does not touch.
                                IQueryable<Card> cardsNoPlate = _unitOfWork.CardRepository.GetAll().Where(m => m.MandatorGuid == function.MandatorGuid);

                                foreach (Card card in cardsNoPlate)
                                {
                                    card.RequestPIN = false;
                                }
                            }
                            //Add MandatorShortname to stations
                            if (function.Name == "RYD Web Service Interface")
                            {
                                IQueryable<Station> stationList = _unitOfWork.StationRepository.GetAll().Where(s => s.MandatorGuid == mandator.Guid);
                                foreach (Station stationResult in stationList)
                                {
                                    // The short name and card acceptor ID are joined as text, so a
                                    // short name AB and an acceptor ID that prints as 0042 give
                                    // AB0042.
                                    stationResult.PopId = mandator.ShortName + stationResult.CardAcceptorID;
                                }
                            }

                            //Functions for PP changes
                            if (function.Name == "PetroPoint IoT Cloud-All")
                            {
                                IQueryable<Station> stationList = _unitOfWork.StationRepository.GetAll().Where(s => s.MandatorGuid == function.MandatorGuid);
                                foreach (Station station in stationList)
                                {
                                    ICollection<Terminal> terminalList = station.Terminals;
                                    foreach (Terminal terminal in terminalList)
                                    {
                                        // The -All variant grants PetroPoint access on every
                                        // terminal of every station of the mandator. The
                                        // -Individual variant below sets it to false everywhere,
                                        // so it can then be granted terminal by terminal.
                                        terminal.PetroPointAccess = true;
                                    }
                                }
                                // Clearing the flag stops the reset after the loop from
                                // overwriting the values just written.
                                IsPetroPointDefaultFunctionEnabled = false;
                            }

                            if (function.Name == "PetroPoint IoT Cloud-Individual")
                            {
                                IQueryable<Station> stationList = _unitOfWork.StationRepository.GetAll().Where(s => s.MandatorGuid == function.MandatorGuid);
                                foreach (Station station in stationList)
                                {
                                    ICollection<Terminal> terminalList = station.Terminals;
                                    foreach (Terminal terminal in terminalList)
                                    {
                                        terminal.PetroPointAccess = false;
                                    }
                                }
                                IsPetroPointDefaultFunctionEnabled = false;
                            }

                            //Functions for Ping changes
                            if (function.Name == "Send Ping Message-All")
                            {
                                IQueryable<Station> stationList = _unitOfWork.StationRepository.GetAll().Where(s => s.MandatorGuid == function.MandatorGuid);
                                foreach (Station station in stationList)
                                {
                                    ICollection<Terminal> terminalList = station.Terminals;
                                    foreach (Terminal terminal in terminalList)
                                    {
                                        // Ping handling mirrors PetroPoint: -All turns Ping
                                        // messages on for every terminal and -Individual turns
                                        // them off everywhere.
                                        terminal.SendPingMessage = true;
                                    }
                                }
                                IsRydPingDefaultFunctionEnabled = false;
                            }

                            if (function.Name == "Send Ping Message-Individual")
                            {
                                IQueryable<Station> stationList = _unitOfWork.StationRepository.GetAll().Where(s => s.MandatorGuid == function.MandatorGuid);
                                foreach (Station station in stationList)
                                {
                                    ICollection<Terminal> terminalList = station.Terminals;
                                    foreach (Terminal terminal in terminalList)
                                    {
                                        terminal.SendPingMessage = false;
                                    }
                                }
                                IsRydPingDefaultFunctionEnabled = false;
                            }
                            //Function RYD (turn on automatic linking for all users)
                            if (function.Name == "AutomaticLinkingCustomerNumber")
                            {
                                IQueryable<AspNetUser> mandatorUsers = _unitOfWork.UserRepository.GetAll().Where(us => us.MandatorGuid == mandator.Guid);
                                foreach (AspNetUser mandatorUser in mandatorUsers)
                                {
                                    mandatorUser.AutomaticLinking = true;
                                }
                            }
                            // The link is added only after the side effects, and all of it is
                            // persisted together by the Save at the end.
                            MandatorFunction mandatorFunction = new MandatorFunction()
                            {
                                FunctionId = existingFunction.Id,
                                MandatorGuid = function.MandatorGuid
                            };

                            _unitOfWork.MandatorFunctionRepository.Add(mandatorFunction);
                        }
                        else
                        {
                            //Function already assigned: keep the current terminal settings
                            if (function.Name == "PetroPoint IoT Cloud-All")
                            {
                                // An already assigned variant still counts as chosen. Its flag is
                                // cleared so the terminal values set earlier survive the reset
                                // below.
                                IsPetroPointDefaultFunctionEnabled = false;
                            }
                            if (function.Name == "PetroPoint IoT Cloud-Individual")
                            {
                                IsPetroPointDefaultFunctionEnabled = false;
                            }
                            //Functions for Ping changes
                            if (function.Name == "Send Ping Message-All")
                            {
                                IsRydPingDefaultFunctionEnabled = false;
                            }
                            if (function.Name == "Send Ping Message-Individual")
                            {
                                IsRydPingDefaultFunctionEnabled = false;
                            }
                        }
                    }
                    else
                    {
                        // An unknown function name ends the call here before Save, so changes made
                        // for earlier entries are not saved by this call.
                        responseObject = new ResponseObject() { Success = false, Message = "function.notFound" };
                        return responseObject;
                    }
                }
                // Runs only when neither PetroPoint variant was selected. For example, if both
                // arrive with IsSelected false, every terminal of the mandator gets
                // PetroPointAccess null.
                if (IsPetroPointDefaultFunctionEnabled)
                {
                    IQueryable<Station> stationList = _unitOfWork.StationRepository.GetAll().Where(s => s.MandatorGuid == mandatorGuid);
                    foreach (Station station in stationList)
                    {
                        ICollection<Terminal> terminalList = station.Terminals;
                        foreach (Terminal terminal in terminalList)
                        {
                            terminal.PetroPointAccess = null;
                        }
                    }
                }
                // Same rule for Ping: with neither Ping variant selected, every terminal's
                // SendPingMessage becomes null.
                if (IsRydPingDefaultFunctionEnabled)
                {
                    IQueryable<Station> stationList = _unitOfWork.StationRepository.GetAll().Where(s => s.MandatorGuid == mandatorGuid);
                    foreach (Station station in stationList)
                    {
                        ICollection<Terminal> terminalList = station.Terminals;
                        foreach (Terminal terminal in terminalList)
                        {
                            terminal.SendPingMessage = null;
                        }
                    }
                }
                // The two settings are overwritten on every successful call, even when no function
                // changed, and they are saved in the same Save as the links.
                mandator.ReserveStationDistance = functionsList.ReserveStationDistance;
                mandator.AssignUsersTimer = functionsList.AssignUsersTimer;
                _unitOfWork.Save();
                responseObject = new ResponseObject() { Success = true, Message = "FUNCTIONS_CHANGED" };
                return responseObject;
            }
            catch (Exception ex)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Function/ChangeFunctionStatus");
                Log.WebAPI.Error("An error occured at changing the function status.");
                Log.WebAPI.Error("Message:" + ex.Message);
                Log.WebAPI.Error("Inner Exception:" + ex.InnerException?.ToString());
                // Any exception, including one from Save, answers function.notChanged. The caller
                // cannot tell which entry failed.
                responseObject = new ResponseObject() { Success = false, Message = "function.notChanged" };
                return responseObject;
            }
        }

        /// <summary>
        /// Each permission flag is set from a separate function lookup. Success ends up true when
        /// at least one permission, third party or CA mandator is found, and stays false otherwise.
        /// </summary>
        public FilterTransactionModel TransactionsPermissions(GuidModel MandatorGuid)
        {
            FilterTransactionModel response = new FilterTransactionModel()
            {
                Success = false,
                PSPPermission = false,
                CarEWalletPermission = false,
                RydPermission = false,
                WEATPermission = false,
                ThirdPartyList = new List<string>(),
                CAMandators = new List<CAMandatorList>()
            };

            try
            {
                IQueryable<Function> functions = _unitOfWork.FunctionRepository.GetAll();
                IQueryable<MandatorFunction> mandatorFunctions = _unitOfWork.MandatorFunctionRepository.GetAll();
                //PSP
                Function pspFunction = functions.Where(func => func.FunctionName == "Payment Service Provider (PSP)").SingleOrDefault();
                if (pspFunction != null)
                {
                    MandatorFunction pspMF = mandatorFunctions.Where(mf => mf.FunctionId == pspFunction.Id && mf.MandatorGuid == MandatorGuid.ModelGuid).SingleOrDefault();
                    if (pspMF != null)
                    {
                        response.Success = true;
                        response.PSPPermission = true;
                    }
                    //Validation for PSP 
                    else
                    {
                        // Without an assignment, PSP is still granted if the mandator has at least
                        // one transaction marked IsPSP. For example, an unassigned mandator with
                        // one such transaction gets PSPPermission true.
                        IQueryable<TransactionView> transactionsWithPSP = _unitOfWork.TransactionViewRepository.GetAll().Where(t => t.MandatorGuid == MandatorGuid.ModelGuid && t.IsPSP == true);
                        if (transactionsWithPSP.Count() > 0)
                        {
                            response.Success = true;
                            response.PSPPermission = true;
                        }
                    }
                }
                //CarEWallet
                Function carEWalletFunction = functions.Where(f => f.FunctionName == FunctionsEnum.CarEWallet.ToString()).SingleOrDefault();
                if (carEWalletFunction != null)
                {
                    MandatorFunction toggleCarEWalletMF = mandatorFunctions.Where(mf => mf.FunctionId == carEWalletFunction.Id && mf.MandatorGuid == MandatorGuid.ModelGuid).SingleOrDefault();
                    if (toggleCarEWalletMF != null)
                    {
                        response.Success = true;
                        response.CarEWalletPermission = true;
                    }
                }
                //RYD
                Function rydFunction = functions.Where(f => f.FunctionName.StartsWith(FunctionsEnum.RYD.ToString())).SingleOrDefault();
                if (rydFunction != null)
                {
                    MandatorFunction rydMF = mandatorFunctions.Where(mf => mf.FunctionId == rydFunction.Id && mf.MandatorGuid == MandatorGuid.ModelGuid).SingleOrDefault();
                    if (rydMF != null)
                    {
                        response.Success = true;
                        response.RydPermission = true;
                    }
                }
                //3rd
                IQueryable<Function> thirdPartyFunctions = functions.Where(f => f.FunctionName.Contains("3rd"));
                if (thirdPartyFunctions != null && thirdPartyFunctions.Count() > 0)
                {
                    List<string> thirdPartyNames = new List<string>();
                    foreach (Function thirdPartyFunction in thirdPartyFunctions)
                    {
                        MandatorFunction thirdPartyMF = mandatorFunctions.Where(mf => mf.FunctionId == thirdPartyFunction.Id && mf.MandatorGuid == MandatorGuid.ModelGuid).SingleOrDefault();
                        if (thirdPartyMF != null)
                        {
                            // Keeps the text after the first 3rd. marker, so 3rd.Example yields
                            // Example. A name containing 3rd without the dot has no second part
                            // and throws, ending in the catch.
                            string thirdPartyName = thirdPartyFunction.FunctionName.Split(new[] { "3rd." }, StringSplitOptions.None)[1];
                            thirdPartyNames.Add(thirdPartyName);
                        }
                    }
                    // ThirdPartyList keeps its empty default unless at least one third-party
                    // function is assigned.
                    if (thirdPartyNames.Count() > 0)
                    {
                        response.Success = true;
                        response.ThirdPartyList = thirdPartyNames;
                    }
                }
                //CA
                IQueryable<Function> caFunctions = functions.Where(f => f.FunctionName.Contains("CA."));
                if (caFunctions != null && caFunctions.Count() > 0)
                {
                    List<CAMandatorList> mandatorList = new List<CAMandatorList>();
                    foreach (Function caFunction in caFunctions)
                    {
                        MandatorFunction caMF = mandatorFunctions.Where(mf => mf.FunctionId == caFunction.Id && mf.MandatorGuid == MandatorGuid.ModelGuid).SingleOrDefault();
                        if (caMF != null)
                        {
                            // Replace strips every CA. occurrence, so CA.Example is looked up as a
                            // mandator named Example.
                            string mandatorName = caFunction.FunctionName.Replace("CA.", string.Empty);
                            Mandator mandator = _unitOfWork.MandatorRepository.GetAll().Where(m => m.Name == mandatorName).FirstOrDefault();
                            // If no mandator carries that name, mandator is null here and the
                            // exception sends the call to the catch.
                            mandatorList.Add(new CAMandatorList() { Guid = mandator.Guid, Name = mandator.Name });
                        }
                    }
                    if (mandatorList.Count() > 0)
                    {
                        response.Success = true;
                        response.CAMandators = mandatorList;
                    }
                }
                //WEAT
                Function weatFunction = functions.Where(f => f.FunctionName.StartsWith(FunctionsEnum.WEAT.ToString())).SingleOrDefault();
                if (weatFunction != null)
                {
                    MandatorFunction weatMF = mandatorFunctions.Where(mf => mf.FunctionId == weatFunction.Id && mf.MandatorGuid == MandatorGuid.ModelGuid).SingleOrDefault();
                    if (weatMF != null)
                    {
                        response.Success = true;
                        response.WEATPermission = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Only Success is reset. Flags and lists filled before the failure are still
                // returned.
                response.Success = false;
                Log.WebAPI.Error("There was an error when trying to define if a mandator has psp function= " + ex.Message.ToString());
            }
            return response;
        }

        /// <summary>
        /// Returns the MobileApplicationId of every third-party record in query order, keeping
        /// duplicates. Unlike the other methods it has no catch, so failures reach the caller.
        /// </summary>
        public List<string> GetAllThirdParties()
        {
            List<string> thirdPartyList = new List<string>();
            IQueryable<ThirdParty> thirdParties = _unitOfWork.ThirdPartyRepository.GetAll();
            foreach (ThirdParty thirdParty in thirdParties)
            {
                thirdPartyList.Add(thirdParty.MobileApplicationId);
            }
            return thirdPartyList;
        }
    }
}
