/*
 * Creates and edits station records through the shared `_unitOfWork`, which holds every change
 * until `Save` is called. `AddNewStation` refuses a `CardAcceptorID` that is already stored.
 * Otherwise it builds the station and, depending on `Protocol`, its terminals or its article and
 * service mappings, then saves. For VELTATRO it also starts a session and removes the station
 * again if that fails. `EditStation` loads the station by its old `CardAcceptorID`, copies the new
 * values onto it, adjusts terminals, pumps or mappings by protocol, and saves only when the number
 * change is allowed. Both methods recompute `PopId` from the mandator and spread a non-empty
 * `ProviderLogo` to the mandator's stations with the same provider.
 */
using com.selvenex.services.mppa.businessLayer.Models;
using com.selvenex.services.mppa.businessLayer.Models.MPPAServer;
using com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.datamodel.Interfaces;
using com.selvenex.services.mppa.datamodel.UnitOfWork;
using com.selvenex.services.mppa.logger;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Validation;
using System.Linq;

namespace com.selvenex.services.mppa.businessLayer.Models.BusinessLogic
{
    public partial class StationClass
    {
        /// <summary>
        /// Add a new station
        /// </summary>
        /// <param name="station"></param>
        /// <returns></returns>
        public ResponseObject AddNewStation(StationModel station)
        {
            // The station gets its `Guid` here, before anything is stored, because the terminals
            // and mappings built below point at it through `StationGuid` before the station itself
            // is added to the repository.
            Station stationEntity = new Station();
            stationEntity.Guid = Guid.NewGuid();
            // All plain fields are copied from the model. `AuthToken`, `Terminals`, `Articles` and
            // `Services` are not stored on the station; the protocol branches below use them.
            stationEntity.CardAcceptorID = station.CardAcceptorID;
            stationEntity.VatNumber = station.VatNumber;
            stationEntity.Name = station.Name;
            stationEntity.Street1 = station.Street1;
            stationEntity.Street2 = station.Street2;
            stationEntity.Town = station.Town;
            stationEntity.Country = station.Country;
            stationEntity.PostCode = station.PostCode;
            stationEntity.Phone = station.Phone;
            stationEntity.Fax = station.Fax;
            stationEntity.Email = station.Email;
            stationEntity.GPSLat = station.GPSLat;
            stationEntity.GPSLong = station.GPSLong;
            stationEntity.TerminalID = station.TerminalID;
            stationEntity.Protocol = station.Protocol;
            stationEntity.AboveSite = station.AboveSite;
            stationEntity.MandatorGuid = station.MandatorGuid;
            stationEntity.IsActive = station.IsActive;
            stationEntity.ProviderName = station.ProviderName;
            stationEntity.ProviderLogo = station.ProviderLogo;
            stationEntity.UpdateSiteInfo = station.UpdateSiteInfo;
            stationEntity.TwintStationQRCode = station.TwintStationQRCode;
            stationEntity.MerchantID = station.MerchantID;

            // The response starts empty. Each path below sets `Success`, `Message` and `Exception`
            // before returning it.
            ResponseObject response = new ResponseObject();

            // Station numbers must be unique. If any stored station already has this
            // `CardAcceptorID`, the outer else branch answers `"stations.StationNumberExist"` and
            // nothing is added.
            Station stationExist = _unitOfWork.StationRepository.GetAll().Where(s => s.CardAcceptorID == stationEntity.CardAcceptorID).FirstOrDefault();

            if (stationExist == null)
            {
                // The protocol picks where terminals come from. VELTATRO gets one terminal built from
                // the station itself, NONE gets article and service mappings instead of terminals,
                // and any other protocol takes the caller's Terminals list.
                if (stationEntity.Protocol == "VELTATRO")
                {
                    // The mandator is found by the `MandatorGuid` from the request. The three
                    // branches repeat this lookup and the function lookup below.
                    var mandator = _unitOfWork.MandatorRepository.Find(station.MandatorGuid);

                    // The function is matched by its exact name text, and only the first match is
                    // used.
                    var function = _unitOfWork.FunctionRepository.GetAll().Where(f => f.FunctionName == "RYD Web Service Interface").FirstOrDefault();

                    // This is a query of links between this mandator and that function. `Count()`
                    // below runs it.
                    var mandatorFunction = _unitOfWork.MandatorFunctionRepository.GetAll().Where(fm => fm.MandatorGuid == mandator.Guid && fm.FunctionId == function.Id);

                    if (mandatorFunction.Count() > 0)
                    {
                        // `PopId` is the mandator's `ShortName` followed directly by the station
                        // number. For example, short name "AB" and `CardAcceptorID` "1234" give
                        // "AB1234". Without a link, `PopId` stays unset.
                        stationEntity.PopId = mandator.ShortName + stationEntity.CardAcceptorID;
                    }

                    // A VELTATRO station gets exactly one terminal whose WorkstationID equals the
                    // CardAcceptorID and whose thumbprint is the AuthToken. EditStation finds this
                    // terminal again by that WorkstationID.
                    Terminal terminal = new Terminal();
                    terminal.Guid = Guid.NewGuid();
                    terminal.IsLoggedIn = false;
                    // The same `AuthToken` is stored as the thumbprint and passed to
                    // `StartVeltatroSession` after saving.
                    terminal.CertificateThumbprint = station.AuthToken;
                    terminal.WorkstationID = station.CardAcceptorID;
                    terminal.StationGuid = stationEntity.Guid;
                    // Both option flags are left null for this terminal. The generic branch copies
                    // them from the request instead.
                    terminal.PetroPointAccess = null;
                    terminal.SendPingMessage = null;

                    // The terminal is only queued in the unit of work; nothing reaches the store
                    // until `Save`.
                    _unitOfWork.TerminalRepository.Add(terminal);
                }
                else if (station.Protocol == ProtocolTypeEnum.NONE.ToString())
                {
                    var mandator = _unitOfWork.MandatorRepository.Find(station.MandatorGuid);

                    var function = _unitOfWork.FunctionRepository.GetAll().Where(f => f.FunctionName == "RYD Web Service Interface").FirstOrDefault();

                    var mandatorFunction = _unitOfWork.MandatorFunctionRepository.GetAll().Where(fm => fm.MandatorGuid == mandator.Guid && fm.FunctionId == function.Id);

                    if (mandatorFunction != null && mandatorFunction.Count() > 0)
                    {
                        stationEntity.PopId = mandator.ShortName + stationEntity.CardAcceptorID;
                    }

                    // One mapping is made per article, with a new `Guid` and only the
                    // `ArticleName`. Names are not checked for duplicates, and a null or empty
                    // list adds no mappings.
                    if (station.Articles != null && station.Articles.Count() > 0)
                    {
                        foreach (var article in station.Articles)
                        {
                            ArticleStationMapping articleStationMapping = new ArticleStationMapping();
                            articleStationMapping.Guid = Guid.NewGuid();
                            articleStationMapping.ArticleName = article.ArticleName;
                            articleStationMapping.StationGuid = stationEntity.Guid;

                            _unitOfWork.ArticleStationMappingRepository.Add(articleStationMapping);
                        }
                    }

                    // Services follow the same rule as articles: one mapping each, keyed only by
                    // `ServiceName`, none for a null or empty list.
                    if (station.Services != null && station.Services.Count() > 0)
                    {
                        foreach (var service in station.Services)
                        {
                            ServiceStationMapping serviceStationMapping = new ServiceStationMapping();
                            serviceStationMapping.Guid = Guid.NewGuid();
                            serviceStationMapping.ServiceName = service.ServiceName;
                            serviceStationMapping.StationGuid = stationEntity.Guid;

                            _unitOfWork.ServiceStationMappingRepository.Add(serviceStationMapping);
                        }
                    }
                }
                else
                {
                    // Every protocol other than VELTATRO and NONE lands here, so terminal data
                    // always comes from the request.
                    var mandator = _unitOfWork.MandatorRepository.Find(station.MandatorGuid);

                    var function = _unitOfWork.FunctionRepository.GetAll().Where(f => f.FunctionName == "RYD Web Service Interface").FirstOrDefault();

                    var mandatorFunction = _unitOfWork.MandatorFunctionRepository.GetAll().Where(fm => fm.MandatorGuid == mandator.Guid && fm.FunctionId == function.Id);

                    if (mandatorFunction.Count() > 0)
                    {
                        stationEntity.PopId = mandator.ShortName + stationEntity.CardAcceptorID;
                    }

                    // Each request terminal becomes a new entity with a fresh `Guid` and
                    // `IsLoggedIn` false. A null or empty list leaves the station with no
                    // terminals.
                    if (station.Terminals != null && station.Terminals.Count() > 0)
                    {
                        foreach (var terminalItem in station.Terminals)
                        {
                            Terminal terminal = new Terminal();
                            terminal.Guid = Guid.NewGuid();
                            terminal.WorkstationID = terminalItem.WorkstationID;
                            terminal.CertificateThumbprint = terminalItem.CertificateThumbprint;
                            terminal.IsLoggedIn = false;
                            terminal.StationGuid = stationEntity.Guid;
                            terminal.PetroPointAccess = terminalItem.PetroPointAccess;
                            terminal.SendPingMessage = terminalItem.SendPingMessage;

                            _unitOfWork.TerminalRepository.Add(terminal);
                        }
                    }
                }
                // The station joins the unit of work after its dependents. The single `Save` below
                // writes them all together.
                _unitOfWork.StationRepository.Add(stationEntity);
                //add providerLogo to stations providing the same provider
                if (!String.IsNullOrEmpty(station.ProviderLogo))
                {
                    // The logo is copied to every station returned for this provider name and
                    // mandator. A null or empty logo leaves the other stations unchanged.
                    var stations = _unitOfWork.StationRepository.GetAll().Where(s => s.ProviderName == station.ProviderName && s.MandatorGuid == station.MandatorGuid);
                    foreach (var stationItem in stations)
                    {
                        stationItem.ProviderLogo = station.ProviderLogo;
                    }
                }

                try
                {
                    // Save runs before the VELTATRO session starts, so the session is only attempted
                    // for a station that is already stored.
                    _unitOfWork.Save();
                    // This check repeats the VELTATRO test from the branch above. It uses
                    // `station.Protocol`, which holds the same value copied into the entity.
                    if (station.Protocol.Equals("VELTATRO"))
                    {
                        var responseStatus = new MPPAServer.ResponseStatus();
                        // The placeholder status is replaced by the session result. Only an
                        // explicit failure status undoes the add.
                        responseStatus = StartVeltatroSession(station.CardAcceptorID, station.AuthToken);
                        if (responseStatus.Status == ResponseStatusEnum.failure)
                        {
                            // The already saved station is deleted and a second `Save` commits the
                            // removal. The method then returns early with
                            // `"stations.SessionNotStarted"`.
                            _unitOfWork.StationRepository.Delete(stationEntity);
                            _unitOfWork.Save();
                            response.Success = false;
                            response.Message = "stations.SessionNotStarted";
                            response.Exception = string.Empty;
                            return response;
                        }
                    }

                    // Success is reported only after `Save` completes and, for VELTATRO, the
                    // session did not report failure.
                    response.Success = true;
                    response.Message = "The station was successfully added";
                    response.Exception = string.Empty;
                }
                catch (DbUpdateException dbUEx)
                {
                    // Any `DbUpdateException` from either save is reported under the key
                    // `"stations.TerminalExist"`, with the inner exception text in `Exception`.
                    response.Success = false;
                    response.Message = "stations.TerminalExist";
                    response.Exception = dbUEx.InnerException.ToString();

                    Log.WebAPI.Error("-----------------------------------------------");
                    Log.WebAPI.Error("Station/AddNewStation");
                    Log.WebAPI.Error("A terminal with given details already exists.");
                    Log.WebAPI.Error("Message:" + dbUEx.Message);
                    Log.WebAPI.Error("Inner Exception:" + dbUEx.InnerException.ToString());
                }
                catch (DbEntityValidationException dbEx)
                {
                    // An entity validation failure maps to `"stations.CompleteEmptyFields"`, and
                    // the exception message is returned to the caller.
                    response.Success = false;
                    response.Message = "stations.CompleteEmptyFields";
                    response.Exception = dbEx.Message.ToString();

                    Log.WebAPI.Error("-----------------------------------------------");
                    Log.WebAPI.Error("Station/AddNewStation");
                    Log.WebAPI.Error("Please complete all the empty fields.");
                    Log.WebAPI.Error("Message:" + dbEx.Message);
                    Log.WebAPI.Error("Inner Exception:" + dbEx.InnerException?.ToString());
                }
                catch (Exception ex)
                {
                    // Any other exception gives `"stations.ErrorAddStation"`. `Exception` holds
                    // the inner exception text, or null when there is none.
                    response.Success = false;
                    response.Message = "stations.ErrorAddStation";
                    response.Exception = ex.InnerException?.ToString();

                    Log.WebAPI.Error("-----------------------------------------------");
                    Log.WebAPI.Error("Station/AddNewStation");
                    Log.WebAPI.Error("An error occured at adding a new station.");
                    Log.WebAPI.Error("Message:" + ex.Message);
                    Log.WebAPI.Error("Inner Exception:" + ex.InnerException?.ToString());
                }
            }
            else
            {
                // The number is already taken, so nothing was queued or saved.
                response.Success = false;
                response.Message = "stations.StationNumberExist";
                response.Exception = string.Empty;
            }
            // Every path returns from here, except the failed-session path, which returns earlier.
            return response;
        }

        /// <summary>
        /// Edit station
        /// </summary>
        /// <param name="station"></param>
        /// <returns></returns>
        public ResponseObject EditStation(StationModel station)
        {
            // Every outcome of the edit is reported in this object rather than by a thrown error
            // from the save step.
            ResponseObject response = new ResponseObject();

            TerminalClass terminalClass = new TerminalClass(new datamodel.MPPAEntities());

            // The station is found by `OldCardAcceptorId`, the number before the edit. If nothing
            // matches, no field is changed, `edited` stays false, and the method answers
            // `"stations.StationNumberExist"`.
            var oldStation = _unitOfWork.StationRepository.GetAll().Where(s => s.CardAcceptorID == station.OldCardAcceptorId).FirstOrDefault();

            // `edited` is the only gate to `Save`. It becomes true when the number is unchanged or
            // the new number is free.
            var edited = false;

            if (oldStation != null)
            {
                // With an unchanged number, the assignment changes nothing and only marks the edit
                // as allowed.
                if (oldStation.CardAcceptorID == station.CardAcceptorID)
                {
                    oldStation.CardAcceptorID = station.CardAcceptorID;
                    edited = true;
                }
                else
                {
                    // A new number is accepted only if no stored station holds it. If it is taken,
                    // `edited` stays false; the fields below are still set on the entity, but this
                    // method does not call `Save`.
                    var stationExist = _unitOfWork.StationRepository.GetAll().Where(s => s.CardAcceptorID == station.CardAcceptorID).FirstOrDefault();

                    if (stationExist == null)
                    {
                        oldStation.CardAcceptorID = station.CardAcceptorID;
                        edited = true;
                    }
                }
                // All remaining fields are overwritten from the model, so a null or empty value in
                // the request replaces the stored one.
                oldStation.VatNumber = station.VatNumber;
                oldStation.Name = station.Name;
                oldStation.Street1 = station.Street1;
                oldStation.Street2 = station.Street2;
                oldStation.Town = station.Town;
                oldStation.Country = station.Country;
                oldStation.PostCode = station.PostCode;
                oldStation.Phone = station.Phone;
                oldStation.Fax = station.Fax;
                oldStation.Email = station.Email;
                oldStation.MandatorGuid = station.MandatorGuid;
                oldStation.TerminalID = station.TerminalID;
                oldStation.Protocol = station.Protocol;
                oldStation.AboveSite = station.AboveSite;
                oldStation.GPSLat = station.GPSLat;
                oldStation.GPSLong = station.GPSLong;
                oldStation.IsActive = station.IsActive;
                oldStation.ProviderName = station.ProviderName;
                oldStation.ProviderLogo = station.ProviderLogo;
                oldStation.UpdateSiteInfo = station.UpdateSiteInfo;
                oldStation.TwintStationQRCode = station.TwintStationQRCode;
                oldStation.MerchantID = station.MerchantID;

                // The mandator comes from the freshly assigned `MandatorGuid`, so moving a station
                // to another mandator recomputes `PopId` for the new one.
                var mandator = _unitOfWork.MandatorRepository.Find(oldStation.MandatorGuid);

                var function = _unitOfWork.FunctionRepository.GetAll().Where(f => f.FunctionName == "RYD Web Service Interface").FirstOrDefault();

                var mandatorFunction = _unitOfWork.MandatorFunctionRepository.GetAll().Where(fm => fm.MandatorGuid == mandator.Guid && fm.FunctionId == function.Id);

                // Unlike `AddNewStation`, a missing link clears `PopId` to null.
                // `oldStation.CardAcceptorID` is the new number only if the change was accepted
                // above. For example, short name "AB" with an accepted number "5678" gives
                // "AB5678".
                if (mandatorFunction.Count() > 0)
                {
                    oldStation.PopId = mandator.ShortName + oldStation.CardAcceptorID;
                }
                else
                {
                    oldStation.PopId = null;
                }

                // The branches follow the new `Protocol`. Terminals or mappings that belong to a
                // different protocol are left as they are.
                if (station.Protocol == ProtocolTypeEnum.VELTATRO.ToString())
                {
                    // The VELTATRO terminal is found by the old station number, matching the
                    // WorkstationID rule in AddNewStation. Renaming it keeps the two in step.
                    var terminal = _unitOfWork.TerminalRepository.GetAll().Where(t => t.WorkstationID == station.OldCardAcceptorId).FirstOrDefault();

                    // If no terminal carries the old number, nothing is renamed and no terminal is
                    // created.
                    if (terminal != null)
                    {
                        terminal.WorkstationID = station.CardAcceptorID;
                        terminal.CertificateThumbprint = station.AuthToken;
                    }
                }
                else if (station.Protocol == ProtocolTypeEnum.IFSF.ToString())
                {
                    // In IFSF mode, a request terminal with an `OldWorkstationID` updates the
                    // terminal of that ID on this station. One without an `OldWorkstationID` is
                    // created as new.
                    if (station.Terminals != null)
                    {
                        foreach (var newTerminal in station.Terminals)
                        {
                            if (!string.IsNullOrEmpty(newTerminal.OldWorkstationID))
                            {
                                // The search is limited to this station's terminals, and
                                // `SingleOrDefault` expects at most one terminal with that
                                // `WorkstationID` per station.
                                Terminal modifiedTerminal = _unitOfWork.TerminalRepository
                                                                        .GetAll()
                                                                        .Where(t => t.WorkstationID == newTerminal.OldWorkstationID &&
                                                                                    t.StationGuid == oldStation.Guid)
                                                                       .SingleOrDefault();
                                if (modifiedTerminal == null)
                                {
                                    // An old ID that matches no terminal is skipped. No
                                    // replacement terminal is created for it.
                                    continue;
                                }
                                modifiedTerminal.WorkstationID = newTerminal.WorkstationID;
                                modifiedTerminal.CertificateThumbprint = newTerminal.CertificateThumbprint;
                                modifiedTerminal.PetroPointAccess = newTerminal.PetroPointAccess;
                                modifiedTerminal.SendPingMessage = newTerminal.SendPingMessage;
                                // For pumps sent with the terminal, only the pump QR code field is
                                // updated, each pump being matched by its `Guid`.
                                if (newTerminal.Pumps != null)
                                {
                                    foreach (var pump in newTerminal.Pumps)
                                    {
                                        Pump modifiedPump = _unitOfWork.PumpRepository
                                                                       .GetAll()
                                                                       .Where(p => p.Guid == pump.Guid)
                                                                       .SingleOrDefault();
                                        modifiedPump.TwintPumpQRCode = pump.TwintPumpQRCode;
                                    }
                                }
                            }
                            else
                            {
                                // A terminal without an old ID is added to this station with a new
                                // `Guid`. The other values come from the request.
                                Terminal newTerminalEntry = new Terminal();
                                newTerminalEntry.Guid = Guid.NewGuid();
                                newTerminalEntry.WorkstationID = newTerminal.WorkstationID;
                                newTerminalEntry.CertificateThumbprint = newTerminal.CertificateThumbprint;
                                newTerminalEntry.StationGuid = oldStation.Guid;
                                newTerminalEntry.PetroPointAccess = newTerminal.PetroPointAccess;
                                newTerminalEntry.SendPingMessage = newTerminal.SendPingMessage;
                                _unitOfWork.TerminalRepository.Add(newTerminalEntry);
                            }
                        }
                    }

                    // Deletions are matched the same way, by old ID within this station. Entries
                    // with no old ID or no matching terminal are ignored.
                    if (station.DeletedTerminals != null)
                    {
                        foreach (var deleteTerminal in station.DeletedTerminals)
                        {
                            if (!string.IsNullOrEmpty(deleteTerminal.OldWorkstationID))
                            {
                                var existingTerminal = _unitOfWork.TerminalRepository
                                                                        .GetAll()
                                                                        .Where(t => t.WorkstationID == deleteTerminal.OldWorkstationID &&
                                                                                    t.StationGuid == oldStation.Guid)
                                                                        .SingleOrDefault();
                                if (existingTerminal != null)
                                {

                                    // A terminal that has transactions stops the whole edit with
                                    // `"stations.ExistingTransactionAtEditing"`. This happens
                                    // before `Save`, so this method stores none of the changes
                                    // made so far.
                                    if (existingTerminal.Transactions.Any())
                                    {
                                        response.Success = false;
                                        response.Message = "stations.ExistingTransactionAtEditing";
                                        response.Exception = String.Empty;
                                        return response;
                                    }

                                    if (existingTerminal.Pumps.Any())
                                    {
                                        // `ToList()` iterates a copy, so deleting pumps does not
                                        // alter the collection being enumerated.
                                        foreach (var pump in existingTerminal.Pumps.ToList())
                                        {
                                            _unitOfWork.PumpRepository.Delete(pump);                                         
                                        }
                                    }

                                    // The terminal is removed after its pumps, so no queued pump
                                    // still refers to it.
                                    _unitOfWork.TerminalRepository.Delete(existingTerminal);
                                }
                            }
                        }
                    }
                }
                else if (station.Protocol == ProtocolTypeEnum.NONE.ToString())
                {
                    // In NONE mode, the mappings are replaced rather than merged. Every existing
                    // article and service mapping of the station is deleted first, then the
                    // request's lists are added.
                    if (oldStation.ArticleStationMappings.Any())
                    {
                        var articleStationMapping = _unitOfWork.ArticleStationMappingRepository.GetAll().Where(t => t.StationGuid == oldStation.Guid);

                        if (articleStationMapping != null)
                        {
                            foreach (var articleMap in articleStationMapping)
                            {
                                _unitOfWork.ArticleStationMappingRepository.Delete(articleMap);
                            }
                        }
                    }

                    if (oldStation.ServiceStationMappings.Any())
                    {
                        var serviceStationMapping = _unitOfWork.ServiceStationMappingRepository.GetAll().Where(t => t.StationGuid == oldStation.Guid);

                        if (serviceStationMapping != null)
                        {
                            foreach (var serviceMap in serviceStationMapping)
                            {
                                _unitOfWork.ServiceStationMappingRepository.Delete(serviceMap);
                            }
                        }
                    }

                    // New mappings get fresh `Guid` values. An empty or null list leaves the
                    // station with no article mappings at all.
                    if (station.Articles != null && station.Articles.Any())
                    {
                        foreach (var article in station.Articles)
                        {
                            ArticleStationMapping articleStationMapping = new ArticleStationMapping();
                            articleStationMapping.Guid = Guid.NewGuid();
                            articleStationMapping.ArticleName = article.ArticleName;
                            articleStationMapping.StationGuid = oldStation.Guid;

                            _unitOfWork.ArticleStationMappingRepository.Add(articleStationMapping);
                        }
                    }

                    // Services follow the same replace rule as articles. A null or empty list
                    // removes every service mapping.
                    if (station.Services != null && station.Services.Any())
                    {
                        foreach (var service in station.Services)
                        {
                            ServiceStationMapping serviceStationMapping = new ServiceStationMapping();
                            serviceStationMapping.Guid = Guid.NewGuid();
                            serviceStationMapping.ServiceName = service.ServiceName;
                            serviceStationMapping.StationGuid = oldStation.Guid;

                            _unitOfWork.ServiceStationMappingRepository.Add(serviceStationMapping);
                        }
                    }
                }

                //add providerLogo to stations providing the same provider
                if (!String.IsNullOrEmpty(station.ProviderLogo))
                {
                    // This works as in `AddNewStation`, using the request's provider name and
                    // mandator, which now match the edited station.
                    var stations = _unitOfWork.StationRepository.GetAll().Where(s => s.ProviderName == station.ProviderName && s.MandatorGuid == station.MandatorGuid);
                    foreach (var stationItem in stations)
                    {
                        stationItem.ProviderLogo = station.ProviderLogo;
                    }
                }
            }

            // Changes are written only when the number check passed. All entity changes queued
            // above are stored in this one `Save`.
            if (edited)
            {
                try
                {
                    _unitOfWork.Save();
                    response.Success = true;
                    response.Message = "The station was successfully edited";
                    response.Exception = string.Empty;
                }
                catch (DbEntityValidationException dbEx)
                {
                    // Validation errors map to `"stations.CompleteEmptyFields"`, as when adding a
                    // station.
                    response.Success = false;
                    response.Message = "stations.CompleteEmptyFields";
                    response.Exception = dbEx.Message.ToString();

                    Log.WebAPI.Error("-----------------------------------------------");
                    Log.WebAPI.Error("Station/EditStation");
                    Log.WebAPI.Error("Please complete all the empty fields.");
                    Log.WebAPI.Error("Message:" + dbEx.Message);
                    Log.WebAPI.Error("Inner Exception:" + dbEx.InnerException?.ToString());
                }
                catch (Exception ex)
                {
                    // Any other failure gives `"stations.ErrorEditStation"`, with the inner
                    // exception text or null.
                    response.Success = false;
                    response.Message = "stations.ErrorEditStation";
                    response.Exception = ex.InnerException?.ToString();

                    Log.WebAPI.Error("-----------------------------------------------");
                    Log.WebAPI.Error("Station/EditStation");
                    Log.WebAPI.Error("An error occured at editing a station.");
                    Log.WebAPI.Error("Message:" + ex.Message);
                    Log.WebAPI.Error("Inner Exception:" + ex.InnerException?.ToString());
                }
            }
            else
            {
                // A missing station and a new number that is already taken both end here under the
                // same message key.
                response.Success = false;
                response.Message = "stations.StationNumberExist";
                response.Exception = string.Empty;
            }

            // The early return for terminals with transactions is the only other exit from this
            // method.
            return response;
        }
    }
}
