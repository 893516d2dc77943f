/*
 * Maps terminal rows to TerminalModel objects and creates, edits, deletes and swaps terminals
 * through a single UnitOfWork built from the context passed to the constructor. The read methods
 * copy entity fields into models, and GetTerminal also nests each pump's products with prices
 * formatted by the mandator's decimal setting. The write methods change tracked entities and then
 * call Save once, reporting the result as a JObject whose "success" value is the string "true" or
 * "false" and whose "message" is a key such as "stations.MachineNumberExist". OrderTerminals swaps
 * the settings, pumps and transactions of two terminals and reports through a ResponseObject
 * instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.selvenex.services.mppa.businessLayer.Models;
using com.selvenex.services.mppa.businessLayer.Models.Models;
using com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.datamodel.UnitOfWork;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Validation;
using Newtonsoft.Json.Linq;
using com.selvenex.services.mppa.logger;

namespace com.selvenex.services.mppa.businessLayer.Models.BusinessLogic
{
    public class TerminalClass
    {
        /// <summary>
        /// The unitOfWork that will be used to achieve the requested data.
        /// </summary>
        UnitOfWork _unitOfWork;

        /// <summary>
        /// The constructor for the Terminal Class
        /// </summary>
        /// <param name="_context">Receives the dataAccessLayer</param>
        public TerminalClass(MPPAEntities _context)
        {
            // Every repository call in the class goes through this unit of work, so entity changes
            // stay pending until Save is called on it.
            _unitOfWork = new UnitOfWork(_context);
        }


        /// <summary>
        /// Gets the all the terminals for a specific station and also the date about the pumps linked to these terminals.
        /// </summary>
        /// <param name="StationGuid">The station whose terminals we need to check</param>
        /// <returns>Returns a list with all the terminals for a station</returns>
        public List<TerminalModel> GetTerminals(Guid StationGuid)
        {
            // Only terminals whose StationGuid equals the argument are kept; an unknown station
            // gives an empty list, not null.
            System.Linq.IQueryable<Terminal> stationTerminals = _unitOfWork.TerminalRepository.GetAll().Where(t => t.StationGuid == StationGuid);
            List<TerminalModel> terminals = new List<TerminalModel>();

            // The Count check runs before the loop enumerates the same query, so a station with no
            // terminals skips straight to the empty return.
            if (stationTerminals != null && stationTerminals.Count() > 0)
            {
                foreach (Terminal t in stationTerminals)
                {
                    TerminalModel terminal = new TerminalModel();
                    terminal.Guid = t.Guid;
                    terminal.WorkstationID = t.WorkstationID;
                    terminal.CertificateThumbprint = t.CertificateThumbprint;
                    terminal.EnviromentInUse = t.EnviromentInUse;
                    terminal.IsLoggedIn = t.IsLoggedIn;
                    terminal.LogInTimeStamp = t.LogInTimeStamp;
                    terminal.LogOffTimeStamp = t.LogOffTimeStamp;
                    terminal.PetroPointAccess = t.PetroPointAccess;
                    terminal.StationGuid = t.StationGuid;
                    terminal.SendPingMessage = t.SendPingMessage;
                    // Station name and protocol are read through the Station navigation property,
                    // so each terminal needs a linked station here.
                    terminal.StationName = t.Station.Name;
                    terminal.StationProtocol = t.Station.Protocol;
                    // Pumps starts as an empty list so callers get an empty collection rather than
                    // null for a terminal with no pumps.
                    terminal.Pumps = new List<PumpModel>();

                    //The list of pumps linked to the terminal we're currently in 
                    if (t.Pumps.Any())
                    {
                        ICollection<Pump> pumps = t.Pumps;
                        foreach (Pump tPump in pumps)
                        {
                            // Only the identifier fields of each pump are copied; TerminalGuid and
                            // products are left unset, unlike in GetTerminal.
                            PumpModel pump = new PumpModel();
                            pump.Guid = tPump.Guid;
                            pump.PumpIdentifier = tPump.PumpIdentifier;
                            pump.PumpNumber = tPump.PumpNumber;
                            terminal.Pumps.Add(pump);
                        }
                    }
                    //Add the terminal to the result list
                    terminals.Add(terminal);
                }
            }

            // Terminals come back in the order the query returns them; no sorting is applied.
            return terminals;
        }

        /// <summary>
        /// Adds a new terminal or returns a message when a problem occurred.
        /// </summary>
        /// <param name="newTerminal">The terminal that we want to add</param>
        /// <returns>Returns a message to define if the terminal was succesfully added or not.</returns>
        public JObject AddNewTerminal(TerminalModel newTerminal)
        {
            // Holds the response; on success or any caught exception it gets success, message and
            // exception properties.
            JObject jobject = new JObject();

            //Check if there are other terminals with the same stationGuid and workstation id.
            System.Linq.IQueryable<Station> station = _unitOfWork.StationRepository.GetAll().Where(x => x.Terminals.Any(y => y.WorkstationID == newTerminal.WorkstationID && y.StationGuid == newTerminal.StationGuid));

            //Checks if already exist a terminal with the same station guid and the same number
            if (station.Count() > 0)
            {
                // The duplicate case returns only success and message, with no exception property,
                // before anything is added to the repository.
                jobject.Add(new JProperty("success", "false"));
                jobject.Add(new JProperty("message", "stations.MachineNumberExist"));
                return jobject;
            }

            //Create a new Terminal that'll be added.
            Terminal terminal = new Terminal();
            // A fresh Guid is generated here, so any Guid on the incoming model is ignored.
            terminal.Guid = Guid.NewGuid();
            // A new terminal always starts logged out with no login or logoff timestamps and no
            // pumps.
            terminal.IsLoggedIn = false;
            terminal.LogInTimeStamp = null;
            terminal.LogOffTimeStamp = null;
            terminal.StationGuid = newTerminal.StationGuid;
            terminal.WorkstationID = newTerminal.WorkstationID;
            terminal.Pumps = new List<Pump>();
            terminal.CertificateThumbprint = newTerminal.CertificateThumbprint;
            terminal.PetroPointAccess = newTerminal.PetroPointAccess;
            terminal.SendPingMessage = newTerminal.SendPingMessage;
            // The terminal is only staged here; nothing reaches the database until Save in the try
            // block.
            _unitOfWork.TerminalRepository.Add(terminal);

            try
            {
                _unitOfWork.Save();
                jobject.Add(new JProperty("success", "true"));
                jobject.Add(new JProperty("message", "The Terminal was successfully added"));
                jobject.Add(new JProperty("exception", ""));
                return jobject;
            }
            catch (DbUpdateException exception)
            {
                // A DbUpdateException from Save is reported as "stations.TerminalExist"; this
                // catch has to come before the general Exception catch, which would otherwise take
                // it.
                jobject.Add(new JProperty("success", "false"));
                jobject.Add(new JProperty("message", "stations.TerminalExist"));
                // Unlike the general catch below, this reads InnerException directly rather than
                // through Convert.ToString.
                jobject.Add(new JProperty("exception", exception.InnerException.ToString()));
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Terminal/AddNewTerminal");
                Log.WebAPI.Error("A terminal with given details already exists.");
                Log.WebAPI.Error("Message:" + exception.Message);
                Log.WebAPI.Error("Inner Exception:" + exception.InnerException.ToString());
                return jobject;
            }
            catch (Exception exception)
            {
                // Any other failure from Save gives "stations.ErrorAddTerminal"; Convert.ToString
                // returns an empty string when InnerException is null.
                jobject.Add(new JProperty("success", "false"));
                jobject.Add(new JProperty("message", "stations.ErrorAddTerminal"));
                jobject.Add(new JProperty("exception", Convert.ToString(exception.InnerException)));
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("An error occured at adding a new terminal.");
                Log.WebAPI.Error("Terminal/AddNewTerminal");
                Log.WebAPI.Error("Message:" + exception.Message);
                Log.WebAPI.Error("Inner Exception:" + Convert.ToString(exception.InnerException));
                return jobject;
            }
        }

        /// <summary>
        /// Edit an existing terminal or returns a message when something went wrong
        /// </summary>
        /// <param name="terminal">The terminal that we'll edit</param>
        /// <returns>returns a message if the terminal has been successfully edited or not.</returns>
        public JObject EditTerminal(TerminalModel terminal)
        {
            JObject jobject = new JObject();

            //The old version of the terminal that we want to edit
            Terminal oldTerminal = _unitOfWork.TerminalRepository.Find(terminal.Guid);

            //try to get the terminal which has the changed POS Number and if it find it it'll return error code because we cant have 2 Terminals with the same POS number 
            Terminal terminalWithSameWorkstationId = _unitOfWork.TerminalRepository.GetAll().Where(t => t.WorkstationID == terminal.WorkstationID 
                && t.StationGuid == oldTerminal.StationGuid && terminal.WorkstationID != oldTerminal.WorkstationID).SingleOrDefault();

            //checks if already exist a terminal with the same workstation id on the same station
            if (terminalWithSameWorkstationId != null)
            {
                // The rejected edit leaves oldTerminal untouched, so no change is pending when
                // this returns.
                jobject.Add(new JProperty("success", "false"));
                jobject.Add(new JProperty("message", "stations.MachineNumberExist"));
                return jobject;
            }
            //update the oldTerminal's new Parameters.
            oldTerminal.WorkstationID = terminal.WorkstationID;
            // Only these four fields are editable here; station, login state, timestamps and pumps
            // keep their stored values.
            oldTerminal.CertificateThumbprint = terminal.CertificateThumbprint;
            oldTerminal.PetroPointAccess = terminal.PetroPointAccess;
            oldTerminal.SendPingMessage = terminal.SendPingMessage;

            try
            {
                // Save commits the field changes made to the tracked oldTerminal above.
                _unitOfWork.Save();
                jobject.Add(new JProperty("success", "true"));
                jobject.Add(new JProperty("message", "The terminal was successfully edited"));
                jobject.Add(new JProperty("exception", ""));
                return jobject;
            }
            catch (DbEntityValidationException exception)
            {
                // Entity validation failures during Save are reported as
                // "stations.CompleteEmptyFields", with the exception message rather than the inner
                // exception in the response.
                jobject.Add(new JProperty("success", "false"));
                jobject.Add(new JProperty("message", "stations.CompleteEmptyFields"));
                jobject.Add(new JProperty("exception", exception.Message.ToString()));
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Terminal/EditTerminal");
                Log.WebAPI.Error("Please complete all the empty fields.");
                Log.WebAPI.Error("Message:" + exception.Message);
                Log.WebAPI.Error("Inner Exception:" + Convert.ToString(exception.InnerException));
                return jobject;
            }
            catch (Exception exception)
            {
                // Any other failure from Save is reported as "stations.ErrorEditTerminal", with
                // the inner exception text, empty if there is none.
                jobject.Add(new JProperty("success", "false"));
                jobject.Add(new JProperty("message", "stations.ErrorEditTerminal"));
                jobject.Add(new JProperty("exception", Convert.ToString(exception.InnerException)));
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Terminal/EditTerminal");
                Log.WebAPI.Error("An error occured at editing a terminal.");
                Log.WebAPI.Error("Message:" + exception.Message);
                Log.WebAPI.Error("Inner Exception:" + Convert.ToString(exception.InnerException));
                return jobject;
            }
        }

        /// <summary>
        /// Deletes a terminal from the DB or returns an error message when something goes wrong 
        /// </summary>
        /// <param name="terminalGuid">the terminal that we want to delete</param>
        /// <returns>Returns a message if the termina has been successfully deleted or not</returns>
        public JObject DeleteTerminal(Guid terminalGuid)
        {
            // The terminal is loaded before the try block, but every use of it is inside the try,
            // so errors from those uses go to the catch.
            Terminal terminalToBeDeleted = _unitOfWork.TerminalRepository.Find(terminalGuid);
            JObject jobject = new JObject();

            try
            {
                // A terminal that has any transaction is never deleted; the response says so and
                // nothing is staged.
                if (terminalToBeDeleted.Transactions.Any())
                {
                    jobject.Add(new JProperty("success", "false"));
                    jobject.Add(new JProperty("message", "stations.ExistingTrasanctionForTerminal"));
                    jobject.Add(new JProperty("exception", ""));
                    return jobject;
                }
                else
                {
                    if (terminalToBeDeleted.Pumps.Any())
                    {
                        // Pumps are deleted from the last index down, so earlier indices stay
                        // valid if each Delete also removes the pump from the Pumps collection.
                        for (int i = terminalToBeDeleted.Pumps.Count() - 1; i >= 0; i--)
                        {
                            Pump pump = terminalToBeDeleted.Pumps.ElementAt(i);
                            _unitOfWork.PumpRepository.Delete(pump);
                        }
                    }
                    // The pumps and the terminal are removed in one Save, so either all of these
                    // deletes are committed or none are.
                    _unitOfWork.TerminalRepository.Delete(terminalToBeDeleted);
                    _unitOfWork.Save();
                    jobject.Add(new JProperty("success", "true"));
                    jobject.Add(new JProperty("message", "stations.SuccessDeleteTerminalMessage"));
                    jobject.Add(new JProperty("exception", ""));
                    return jobject;
                }
            }
            catch (Exception exception)
            {
                // Any exception, including a failed Save, is reported as
                // "stations.FailedToDeleteTerminal" and logged.
                jobject.Add(new JProperty("success", "false"));
                jobject.Add(new JProperty("message", "stations.FailedToDeleteTerminal"));
                jobject.Add(new JProperty("exception", Convert.ToString(exception.InnerException)));
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Terminal/DeleteTerminal");
                Log.WebAPI.Error("An error occured at deleting a terminal.");
                Log.WebAPI.Error("Message:" + exception.Message);
                Log.WebAPI.Error("Inner Exception:" + Convert.ToString(exception.InnerException));
                return jobject;
            }
        }

        /// <summary>
        /// Gets a terminal using a given Guid.
        /// </summary>
        /// <param name="terminalGuid">The guid of the terminal.</param>
        /// <returns>returns all the info of a terminal and all the pumps and products linked to this terminal</returns>

        public TerminalModel GetTerminal(Guid terminalGuid)
        {
            Terminal terminal = _unitOfWork.TerminalRepository.Find(terminalGuid);

            // The decimal setting comes from the mandator that owns the terminal's station, so
            // every price in the result follows that one setting.
            Guid mandatorGuidUsedToGetNumberOfDecimalsForPricesOnPumpsForAStation = terminal.Station.MandatorGuid;
            Mandator mandatorUsedToGetNumberOfDecimalsForPricesOnPumpsForAStation = _unitOfWork.MandatorRepository.Find(mandatorGuidUsedToGetNumberOfDecimalsForPricesOnPumpsForAStation);
            string numberOfDecimals = mandatorUsedToGetNumberOfDecimalsForPricesOnPumpsForAStation.NumberOfDecimals;

            List<PumpModel> pumps = new List<PumpModel>();

            // A null Pumps collection gives an empty pump list in the result.
            if (terminal.Pumps != null)
            {
                foreach (Pump terminalPump in terminal.Pumps)
                {
                    PumpModel pump = new PumpModel();

                    pump.Guid = terminalPump.Guid;
                    pump.PumpIdentifier = terminalPump.PumpIdentifier;
                    pump.PumpNumber = terminalPump.PumpNumber;
                    // A pump with no terminal link gets Guid.Empty as its TerminalGuid.
                    pump.TerminalGuid = terminalPump.TerminalGuid ?? Guid.Empty;
                    List<ProductModel> products = new List<ProductModel>();
                    if (terminalPump.ProductPumpLinks != null)
                    {
                        foreach (ProductPumpLink ppl in terminalPump.ProductPumpLinks)
                        {
                            ProductModel product = new ProductModel();
                            // A missing additional product code becomes 0.
                            product.AdditionalProductCode = ppl.Product.AdditionalProductCode.HasValue ? ppl.Product.AdditionalProductCode.Value : 0;
                            product.AdditionalProductText = ppl.Product.AdditionalProductInfo;
                            product.ProductCode = ppl.Product.ProductCode;
                            product.UnitMeasure = ppl.Product.UnitMeasure;
                            product.Sequence = ppl.Sequence;
                            // With "2" the price is cut to two decimals, not rounded. Example: a
                            // UnitPrice of 1.2399 times 100 is 123.99, truncated to 123, divided
                            // by 100 gives "1.23".
                            if (numberOfDecimals == "2")
                            {
                                product.UnitPrice = (Math.Truncate(ppl.Product.UnitPrice.Value * 100) / 100).ToString();
                            }
                            else if (numberOfDecimals == "3")
                            {
                                // With "3" the stored price is used as is; any other setting
                                // leaves UnitPrice at its default.
                                product.UnitPrice = ppl.Product.UnitPrice.ToString();
                            }
                            products.Add(product);
                        }
                        // Products are sorted by their link Sequence. Products stays unset when
                        // ProductPumpLinks is null.
                        pump.Products = products.OrderBy(s => s.Sequence).ToList();
                    }
                    pumps.Add(pump);
                }
            }

            // The model leaves out PetroPointAccess, SendPingMessage, EnviromentInUse and the
            // station name, and a null StationGuid becomes Guid.Empty.
            TerminalModel newTerminal = new TerminalModel
            {
                Guid = terminal.Guid,
                IsLoggedIn = terminal.IsLoggedIn,
                LogInTimeStamp = terminal.LogInTimeStamp,
                LogOffTimeStamp = terminal.LogOffTimeStamp,
                StationGuid = terminal.StationGuid ?? Guid.Empty,
                WorkstationID = terminal.WorkstationID,
                Pumps = pumps.OrderBy(y => y.PumpNumber).ToList(),
                CertificateThumbprint = terminal.CertificateThumbprint
            };

            return newTerminal;
        }

        public TerminalModel GetTerminalByWorkstationId(string workstationId)
        {
            // All terminals with this workstation ID are loaded with ToList, and the first one is
            // taken, so if several stations share an ID the one returned depends on the query
            // order.
            Terminal terminalFromDB = _unitOfWork.TerminalRepository.GetAll().Where(t => t.WorkstationID.Equals(workstationId)).ToList().FirstOrDefault();
            if (terminalFromDB == null)
            {
                // Callers must handle null for an unknown workstation ID.
                return null;
            }

            // Only identity, login state, station and thumbprint are copied; no pumps are
            // included.
            TerminalModel terminal = new TerminalModel
            {
                Guid = terminalFromDB.Guid,
                IsLoggedIn = terminalFromDB.IsLoggedIn,
                LogInTimeStamp = terminalFromDB.LogInTimeStamp,
                LogOffTimeStamp = terminalFromDB.LogOffTimeStamp,
                StationGuid = terminalFromDB.StationGuid ?? Guid.Empty,
                WorkstationID = terminalFromDB.WorkstationID,
                CertificateThumbprint = terminalFromDB.CertificateThumbprint
            };

            return terminal;
        }


        public TerminalModel GetTerminalByWorkstationAndCardAcceptorId(string workstationId, string cardAcceptorId)
        {
            // Both conditions must hold: the workstation ID and the CardAcceptorID of the
            // terminal's station. This narrows the lookup by workstation ID alone to one station.
            Terminal terminalFromDB = _unitOfWork.TerminalRepository.GetAll().Where(t => t.WorkstationID.Equals(workstationId) && t.Station.CardAcceptorID.Equals(cardAcceptorId)).ToList().FirstOrDefault();
            if (terminalFromDB == null)
            {
                // Null means no terminal matched the workstation and card acceptor pair.
                return null;
            }

            // Same field set as GetTerminalByWorkstationId, with no pumps and no EnviromentInUse.
            TerminalModel terminal = new TerminalModel
            {
                Guid = terminalFromDB.Guid,
                IsLoggedIn = terminalFromDB.IsLoggedIn,
                LogInTimeStamp = terminalFromDB.LogInTimeStamp,
                LogOffTimeStamp = terminalFromDB.LogOffTimeStamp,
                StationGuid = terminalFromDB.StationGuid ?? Guid.Empty,
                WorkstationID = terminalFromDB.WorkstationID,
                CertificateThumbprint = terminalFromDB.CertificateThumbprint
            };

            return terminal;
        }

        public TerminalModel GetTerminalByPumpAndCardAcceptorId(int pumpNo, string cardAcceptorId)
        {
            // All terminals of the stations with this CardAcceptorID are loaded first, then
            // checked one by one for the pump.
            List<Terminal> terminalsFromDB = _unitOfWork.TerminalRepository.GetAll().Where(t => t.Station.CardAcceptorID.Equals(cardAcceptorId)).ToList();

            foreach (Terminal terminal in terminalsFromDB)
            {
                // One pump query per terminal; the first terminal in list order that owns a pump
                // with this number wins.
                var pump = _unitOfWork.PumpRepository.GetAll().Where(p => p.PumpNumber == pumpNo && p.TerminalGuid == terminal.Guid).FirstOrDefault();

                if (pump != null)
                {
                    TerminalModel terminalObj = new TerminalModel
                    {
                        Guid = terminal.Guid,
                        IsLoggedIn = terminal.IsLoggedIn,
                        LogInTimeStamp = terminal.LogInTimeStamp,
                        LogOffTimeStamp = terminal.LogOffTimeStamp,
                        StationGuid = terminal.StationGuid ?? Guid.Empty,
                        WorkstationID = terminal.WorkstationID,
                        CertificateThumbprint = terminal.CertificateThumbprint,
                        EnviromentInUse = terminal.EnviromentInUse
                    };

                    // Unlike the other lookups, this model also carries EnviromentInUse.
                    return terminalObj;
                }
            }

            // Null means no terminal at that card acceptor owns a pump with this number.
            return null;
        }

        public ResponseObject OrderTerminals(OrderTerminalsModel terminals)
        {
            // This second context reads each terminal's stored values before any change. The
            // tracked entities in the unit of work are changed before the second terminal copies
            // from the first, so reading the first one's values from them would return the values
            // already swapped.
            MPPAEntities context = new MPPAEntities();

            ResponseObject response = new ResponseObject();

            //The first terminal object.
            Guid firstTerminalGuid = terminals.FirstTerminal.Guid;
            // Both terminals are loaded through the unit of work, so the changes below are tracked
            // and committed by its Save.
            Terminal firstTerminal = _unitOfWork.TerminalRepository.GetAll().FirstOrDefault(t => t.Guid == firstTerminalGuid);

            //The second terminal object.
            Guid secondTerminalGuid = terminals.SecondTerminal.Guid;
            Terminal secondTerminal = _unitOfWork.TerminalRepository.GetAll().FirstOrDefault(t => t.Guid == secondTerminalGuid);

            //Change the first Terminal
            if (firstTerminal != null)
            {
                // Example: first terminal A has workstation "1" and pump P1, second terminal B has
                // "2" and pump P2. After the swap A holds "2" and P2, B holds "1" and P1, so
                // everything tied to workstation "1" now sits under B's Guid.
                Terminal tempTerminal = context.Terminals.FirstOrDefault(t => t.Guid == secondTerminalGuid);
                firstTerminal.WorkstationID = tempTerminal.WorkstationID;
                firstTerminal.CertificateThumbprint = tempTerminal.CertificateThumbprint;
                firstTerminal.EnviromentInUse = tempTerminal.EnviromentInUse;
                firstTerminal.IsLoggedIn = tempTerminal.IsLoggedIn;
                firstTerminal.LogInTimeStamp = tempTerminal.LogInTimeStamp;
                firstTerminal.LogOffTimeStamp = tempTerminal.LogOffTimeStamp;
                firstTerminal.PetroPointAccess = tempTerminal.PetroPointAccess;
                firstTerminal.SendPingMessage = tempTerminal.SendPingMessage;

                // Pumps and transactions move with the settings, so each workstation keeps its
                // pump and transaction history under the other Guid.
                foreach (Pump pump in firstTerminal.Pumps)
                {
                    pump.TerminalGuid = secondTerminalGuid;
                }

                foreach (Transaction trans in firstTerminal.Transactions)
                {
                    trans.TerminalGuid = secondTerminalGuid;
                }
            }

            //Change the second terminal
            if (secondTerminal != null)
            {
                Terminal tempTerminal = context.Terminals.FirstOrDefault(t => t.Guid == firstTerminalGuid);
                secondTerminal.WorkstationID = tempTerminal.WorkstationID;
                secondTerminal.CertificateThumbprint = tempTerminal.CertificateThumbprint;
                secondTerminal.EnviromentInUse = tempTerminal.EnviromentInUse;
                secondTerminal.IsLoggedIn = tempTerminal.IsLoggedIn;
                secondTerminal.LogInTimeStamp = tempTerminal.LogInTimeStamp;
                secondTerminal.LogOffTimeStamp = tempTerminal.LogOffTimeStamp;
                secondTerminal.PetroPointAccess = tempTerminal.PetroPointAccess;
                secondTerminal.SendPingMessage = tempTerminal.SendPingMessage;

                foreach (Pump pump in secondTerminal.Pumps)
                {
                    pump.TerminalGuid = firstTerminalGuid;
                }

                foreach (Transaction trans in secondTerminal.Transactions)
                {
                    trans.TerminalGuid = firstTerminalGuid;
                }
            }

            try
            {
                // Both terminals, their pumps and their transactions are committed by this one
                // Save.
                _unitOfWork.Save();
                response.Success = true;
            }
            catch (Exception ex)
            {
                // A failed Save is logged with both Guids and reported only through Success =
                // false, with no message.
                Log.WebAPI.Error("There was an error when changing the terminals " + terminals.FirstTerminal.Guid + " and " + terminals.SecondTerminal.Guid);
                Log.WebAPI.Error(ex.Message);
                response.Success = false;
            }

            return response;
        }
    }
}
