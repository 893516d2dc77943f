/*
 * Talks to OCHP services through generated WCF clients, opening a new client from a configured
 * endpoint name for each call and disposing it when the call returns. Clearing-house operations
 * are wrapped in Task.Run and return tasks. Operator calls run synchronously and copy the replies
 * into the Envelope…XML objects. The database context is read for unsent charge records and for
 * card contract ids, and AddCdr writes the uploaded flag back through it. No state outlives a call
 * apart from that context.
 */
using com.selvenex.services.mppa.businessLayer.Models.OCHPDirect;
using com.selvenex.services.mppa.businessLayer.Models.XMLModels;
using com.selvenex.services.mppa.datamodel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Configuration;

namespace com.selvenex.services.mppa.businessLayer.Models.BusinessLogic
{
    /// <summary>
    /// OCHP 1.4 calls: CDRs and roaming authorisations at the clearing house (endpoint "OCHP_14"),
    /// OCHP-direct endpoint registration (endpoint "OCHP_14direct") and direct charging control at
    /// an operator (endpoint "Operator_OCHPdirect_02"). Endpoint addresses come from Web.config.
    /// </summary>
    public class OCHPHelperClass
    {
        /// <summary>
        /// These are endpoint configuration names that select client settings in the application's
        /// configuration, not addresses.
        /// </summary>
        private const string OCHPEndpoint = "OCHP_14";
        private const string OCHPDirectEndpoint = "OCHP_14direct";
        private const string OperatorEndpoint = "Operator_OCHPdirect_02";

        /// <summary>
        /// Also used inside the Task.Run bodies of AddCdr and ConfirmCdr; because an Entity
        /// Framework context is not thread-safe, tasks from one instance should not run at the same
        /// time.
        /// </summary>
        private MPPAEntities _context;

        public OCHPHelperClass(MPPAEntities context)
        {
            _context = context;
        }

        /// <summary>
        /// Registers this provider's OCHP-direct endpoint (AppSettings OCHPDirectProviderUrl and
        /// OCHPDirectAccessToken) at the clearing house.
        /// The *Async methods run the synchronous operations on the thread pool: Mono's WCF client
        /// sends the Task-based operations with the DataContractSerializer and expects "...AsyncResponse".
        /// </summary>
        public Task<AddServiceEndpointsResponse> AddServiceEndpointAsync()
        {
            // A missing AppSettings key gives a null url or token, which goes into the request
            // unchanged; the namespace is fixed.
            ProviderEndpoint providerEndpoint = new ProviderEndpoint();
            providerEndpoint.url = WebConfigurationManager.AppSettings["OCHPDirectProviderUrl"];
            providerEndpoint.namespaceUrl = DirectEndpointNamespaceUrl.httpochpeu13;
            providerEndpoint.accessToken = WebConfigurationManager.AppSettings["OCHPDirectAccessToken"];

            AddServiceEndpointsRequest request = new AddServiceEndpointsRequest();
            request.providerEndpointArray = new ProviderEndpoint[] { providerEndpoint };
            // Only the provider endpoint is registered; the operator list is an empty array, not
            // null.
            request.operatorEndpointArray = new OperatorEndpoint[0];

            // The request is built and the settings are read on the calling thread; only the
            // service call runs on the pool.
            return Task.Run(() =>
            {
                using (OCHP_14directClient client = new OCHP_14directClient(OCHPDirectEndpoint))
                {
                    return ((OCHP_14direct)client).AddServiceEndpoints(request);
                }
            });
        }

        /// <summary>
        /// Reads the endpoints registered at the clearing house, using an empty request.
        /// </summary>
        public Task<GetServiceEndpointsResponse> GetServiceEndpointAsync()
        {
            return Task.Run(() =>
            {
                using (OCHP_14directClient client = new OCHP_14directClient(OCHPDirectEndpoint))
                {
                    return ((OCHP_14direct)client).GetServiceEndpoints(new GetServiceEndpointsRequest());
                }
            });
        }

        /// <summary>
        /// Fetches the roaming authorisation list with an empty request, so no filter is sent.
        /// </summary>
        public Task<GetRoamingAuthorisationListResponse> GetRoamingAuthorisationListAsync()
        {
            return Task.Run(() =>
            {
                using (OCHP_14Client client = new OCHP_14Client(OCHPEndpoint))
                {
                    return ((OCHP_14)client).GetRoamingAuthorisationList(new GetRoamingAuthorisationListRequest());
                }
            });
        }

        /// <summary>
        /// Uploads the charge detail records kept in OCHPCdrInfoes that were not uploaded yet, each with
        /// status "new" and its Guid as CdrId, and marks them uploaded.
        /// </summary>
        public Task<AddCDRsResponse> AddCdr()
        {
            // The query runs on the calling thread, and these same tracked objects are flagged
            // after the upload.
            List<OCHPCdrInfo> cdrInfos = _context.OCHPCdrInfoes.Where(c => !c.Uploaded).ToList();

            AddCDRsRequest request = new AddCDRsRequest();
            // With no pending rows, an empty array is still sent.
            request.cdrInfoArray = cdrInfos.Select(ToCDRInfo).ToArray();

            return Task.Run(() =>
            {
                using (OCHP_14Client client = new OCHP_14Client(OCHPEndpoint))
                {
                    AddCDRsResponse response = ((OCHP_14)client).AddCDRs(request);
                    // Rows are flagged only after AddCDRs returns; if the call throws, none are
                    // flagged and the next AddCdr sends them again with the same CdrId.
                    cdrInfos.ForEach(c => c.Uploaded = true);
                    _context.SaveChanges();
                    return response;
                }
            });
        }

        /// <summary>
        /// The records at the clearing house that still wait for confirmation (status "new").
        /// </summary>
        public Task<GetCDRsResponse> GetCdr()
        {
            // Runs the same request that ConfirmCdr uses, on the thread pool.
            return Task.Run(() => GetWaitingCdrs());
        }

        /// <summary>
        /// Approves the waiting records whose contract id is on one of our cards and declines the others.
        /// </summary>
        public Task<ConfirmCDRsResponse> ConfirmCdr()
        {
            return Task.Run(() =>
            {
                // Fetched again here, so the set confirmed is whatever is waiting at that moment;
                // a null array counts as none.
                CDRInfo[] cdrInfos = GetWaitingCdrs().cdrInfoArray ?? new CDRInfo[0];

                string[] contractIds = cdrInfos.Select(c => c.contractId).ToArray();
                // One query with Contains checks all contract ids at once and returns only those
                // found in Cards.
                List<string> knownContractIds = _context.Cards.Where(c => contractIds.Contains(c.ContractId)).Select(c => c.ContractId).ToList();

                ConfirmCDRsRequest request = new ConfirmCDRsRequest();
                // Every waiting record lands in exactly one list: with records for contracts A and
                // B where only A is on a card, A is approved and B is declined.
                request.approved = cdrInfos.Where(c => knownContractIds.Contains(c.contractId))
                    .Select(c => new ConfirmCDRsRequestApproved { cdrId = c.CdrId, evseId = c.evseId }).ToArray();
                request.declined = cdrInfos.Where(c => !knownContractIds.Contains(c.contractId))
                    .Select(c => new ConfirmCDRsRequestDeclined { cdrId = c.CdrId, evseId = c.evseId }).ToArray();

                using (OCHP_14Client client = new OCHP_14Client(OCHPEndpoint))
                {
                    return ((OCHP_14)client).ConfirmCDRs(request);
                }
            });
        }

        /// <summary>
        /// Asks only for records in status new; GetCdr and ConfirmCdr share it.
        /// </summary>
        private GetCDRsResponse GetWaitingCdrs()
        {
            GetCDRsRequest request = new GetCDRsRequest();
            request.cdrStatus = new CdrStatusType();
            request.cdrStatus.CdrStatusType1 = CdrStatusTypeCdrStatusType.@new;

            using (OCHP_14Client client = new OCHP_14Client(OCHPEndpoint))
            {
                return ((OCHP_14)client).GetCDRs(request);
            }
        }

        /// <summary>
        /// The reply is an items array described by itemsElementName; only EvseStatusType items are
        /// kept, other kinds are dropped, and a null array gives an empty Evse list.
        /// </summary>
        public EnvelopeGetStatusXML GetEvseStatus(string[] evseIds)
        {
            using (Operator_OCHPdirect_02Client client = new Operator_OCHPdirect_02Client(OperatorEndpoint))
            {
                ItemsChoiceType[] itemsElementName;
                object[] items = client.GetEvseStatus(evseIds, out itemsElementName);

                EnvelopeGetStatusXML result = new EnvelopeGetStatusXML();
                result.Body = new BodyGetStatusXML();
                result.Body.GetEvseStatusResponse = new GetEvseStatusResponseGetStatusXML();
                result.Body.GetEvseStatusResponse.Evse = (items ?? new object[0]).OfType<EvseStatusType>()
                    .Select(e => new EvseGetStatusXML { EvseId = e.evseId, MajorStatus = e.majorStatus, MinorStatus = e.minorStatus, Ttl = ToTtlXML(e.ttl) })
                    .ToList();
                return result;
            }
        }

        /// <summary>
        /// Selects (reserves) the EVSE at its operator for the given contract. userId is the caller's
        /// user; the OCHP-direct request carries no user.
        /// </summary>
        public EnvelopeSelectEvseXML SelectEvseMock(string evseId, string contractId, string userId)
        {
            using (Operator_OCHPdirect_02Client client = new Operator_OCHPdirect_02Client(OperatorEndpoint))
            {
                string directId;
                DateTimeType ttl;
                // The third argument is sent as null; the operator returns the direct id and a ttl
                // through out parameters, and both are copied into the result.
                DirectResult directResult = client.SelectEvse(evseId, contractId, null, out directId, out ttl);

                EnvelopeSelectEvseXML result = new EnvelopeSelectEvseXML();
                result.Body = new BodySelectEvseXML();
                result.Body.SelectEvseResponse = new SelectEvseResponseSelectEvseXML();
                result.Body.SelectEvseResponse.Result = ToResultXML(directResult);
                result.Body.SelectEvseResponse.DirectId = directId;
                result.Body.SelectEvseResponse.Ttl = ToTtlXML(ttl);
                return result;
            }
        }

        /// <summary>
        /// operation is one of start, change, end (DirectOperationOperation).
        /// </summary>
        public EnvelopeControlEvseXML ControlEvseMock(string directId, string operation, string userId)
        {
            DirectOperation directOperation = new DirectOperation();
            // Parsing ignores case, so "Start" or "START" works; unknown or null text throws
            // before any client is opened.
            directOperation.operation = (DirectOperationOperation)Enum.Parse(typeof(DirectOperationOperation), operation, true);

            using (Operator_OCHPdirect_02Client client = new Operator_OCHPdirect_02Client(OperatorEndpoint))
            {
                DateTimeType ttl;
                // directId is passed by ref, so the id the operator returns replaces the one given
                // and is the one the result carries; the remaining numeric, flag and null
                // arguments are always sent as fixed values.
                DirectResult directResult = client.ControlEvse(ref directId, directOperation, 0, 0, false, 0, 0, null, out ttl);

                EnvelopeControlEvseXML result = new EnvelopeControlEvseXML();
                result.Body = new BodyControlEvseXML();
                result.Body.ControlEvseResponse = new ControlEvseResponseControlEvseXML();
                result.Body.ControlEvseResponse.Result = ToResultXML(directResult);
                result.Body.ControlEvseResponse.DirectId = directId;
                result.Body.ControlEvseResponse.Ttl = ToTtlXML(ttl);
                return result;
            }
        }

        /// <summary>
        /// Releases a selection by direct id; as in ControlEvseMock, the returned id and ttl are
        /// copied into the result.
        /// </summary>
        public EnvelopeReleaseEvseXML ReleaseEvseMock(string directId)
        {
            using (Operator_OCHPdirect_02Client client = new Operator_OCHPdirect_02Client(OperatorEndpoint))
            {
                DateTimeType ttl;
                DirectResult directResult = client.ReleaseEvse(ref directId, out ttl);

                EnvelopeReleaseEvseXML result = new EnvelopeReleaseEvseXML();
                result.Body = new BodyReleaseEvseXML();
                result.Body.ReleaseEvseResponse = new ReleaseEvseResponseReleaseEvseXML();
                result.Body.ReleaseEvseResponse.Result = ToResultXML(directResult);
                result.Body.ReleaseEvseResponse.DirectId = directId;
                result.Body.ReleaseEvseResponse.Ttl = ToTtlXML(ttl);
                return result;
            }
        }

        /// <summary>
        /// The row's Guid becomes the CdrId and the status is always new; the end time goes through
        /// ToDateTimeType.
        /// </summary>
        private static CDRInfo ToCDRInfo(OCHPCdrInfo cdrInfo)
        {
            CDRInfo info = new CDRInfo();
            info.CdrId = cdrInfo.Guid.ToString();
            info.evseId = cdrInfo.EvseId;
            info.contractId = cdrInfo.ContractId;
            info.status = new CdrStatusType();
            info.status.CdrStatusType1 = CdrStatusTypeCdrStatusType.@new;
            info.endDateTime = ToDateTimeType(cdrInfo.EndDateTime);
            info.duration = cdrInfo.Duration;
            info.houseNumber = cdrInfo.HouseNumber;
            info.address = cdrInfo.Address;
            info.zipCode = cdrInfo.ZipCode;
            info.city = cdrInfo.City;
            return info;
        }

        private static DateTimeType ToDateTimeType(DateTime dateTime)
        {
            // The clock value is written as it is, followed by a literal Z, with no conversion to
            // UTC: a local time of 14:05:09 is sent as …T14:05:09Z whatever the DateTime's Kind.
            return new DateTimeType { DateTime = dateTime.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'") };
        }

        /// <summary>
        /// Used for select, control and release replies alike; the result code enum is sent by its
        /// name.
        /// </summary>
        private static ResultSelectEvseXML ToResultXML(DirectResult directResult)
        {
            ResultSelectEvseXML result = new ResultSelectEvseXML();
            result.ResultCode = new ResultCodeSelectEvseXML();
            result.ResultCode.ResultCodeField = directResult.resultCode.resultCode.ToString();
            result.ResultDescription = directResult.resultDescription;
            return result;
        }

        private static TtlSelectEvseXML ToTtlXML(DateTimeType ttl)
        {
            // A null ttl stays null, so no Ttl object is built.
            return ttl == null ? null : new TtlSelectEvseXML { DateTime = ttl.DateTime };
        }
    }
}
