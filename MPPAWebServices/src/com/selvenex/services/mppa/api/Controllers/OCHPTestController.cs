/*
 * Exposes OCHP roaming operations (service endpoints, roaming authorisation list, EVSE status,
 * select/control/release of an EVSE, and CDRs) as cookie-authorised Web API actions. Each action
 * builds a new MPPAEntities context, passes it to a new OCHPHelperClass, and returns the helper's
 * response object unchanged. The asynchronous helper calls are read through .Result, so the
 * request thread waits until the helper finishes. SelectEvse also works out which contract id to
 * send for the signed-in user by looking at the cards linked to that user. The small model classes
 * at the end are the request bodies the POST actions bind.
 */
using com.selvenex.services.mppa.businessLayer.Models;
using com.selvenex.services.mppa.businessLayer.Models.BusinessLogic;
using com.selvenex.services.mppa.businessLayer.Models.OCHPDirect;
using com.selvenex.services.mppa.businessLayer.Models.XMLModels;
using com.selvenex.services.mppa.api.App_Start;
using com.selvenex.services.mppa.datamodel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Web.Http;
using Microsoft.AspNet.Identity;

namespace com.selvenex.services.mppa.api.Controllers
{
    public class OCHPController : ApiController
    {
        /// <summary>
        /// Each action assigns a fresh context here before using it, and Web API creates a
        /// controller per request, so no context is carried from one request to the next.
        /// </summary>
        private MPPAEntities _context;
        [HttpGet]
        [CookieAuthorize]
        public List<EvseStatus> OCHPTest()
        {
            _context = new MPPAEntities();

            OCHPHelperClass helper = new OCHPHelperClass(_context);

            string[] evses = new string[] { "DELNDEABLTEST01", "DELNDE000201", "DELNDE000401" }; //test
            return null;
        }

        [HttpGet]
        [CookieAuthorize]
        public AddServiceEndpointsResponse AddEndpoint()
        {
            _context = new MPPAEntities();

            OCHPHelperClass helper = new OCHPHelperClass(_context);

            // The helper returns a task; reading .Result below waits for it, and a failure inside
            // the helper surfaces as an exception from that property rather than as an awaited
            // one.
            var addServiceEndpoint = helper.AddServiceEndpointAsync();
            AddServiceEndpointsResponse result = addServiceEndpoint.Result;

            return result;
        }
        [HttpGet]
        [CookieAuthorize]
        public GetServiceEndpointsResponse GetEndpoint()
        {
            _context = new MPPAEntities();

            OCHPHelperClass helper = new OCHPHelperClass(_context);

            var getServiceEndpoint = helper.GetServiceEndpointAsync();
            GetServiceEndpointsResponse result = getServiceEndpoint.Result;

            return result;
        }
        [HttpGet]
        [CookieAuthorize]
        public GetRoamingAuthorisationListResponse GetRoamingAuthorization()
        {
            _context = new MPPAEntities();

            OCHPHelperClass helper = new OCHPHelperClass(_context);

            var getRoamingAuthorization = helper.GetRoamingAuthorisationListAsync();
            // Same blocking pattern as the endpoint actions: the roaming list is returned once the
            // helper task has completed.
            return getRoamingAuthorization.Result;
        }

        [HttpPost]
        [CookieAuthorize]
        public EnvelopeGetStatusXML GetEvseStatus([FromBody]EvseIdModel evseIdList)
        {
            // A missing body or a null EvseId array yields an empty envelope instead of an error,
            // so callers always get the same response type.
            if (evseIdList != null && evseIdList.EvseId != null)
            {
                _context = new MPPAEntities();

                OCHPHelperClass helper = new OCHPHelperClass(_context);

                // The whole array is handed over in one call, so several EVSEs can be queried at
                // once.
                EnvelopeGetStatusXML result = helper.GetEvseStatus(evseIdList.EvseId);


                return result;
            }
            else
                return new EnvelopeGetStatusXML();
        }

        [HttpPost]
        [CookieAuthorize]
        public EnvelopeSelectEvseXML SelectEvse([FromBody]SelectEvseIdModel selectEvseModel)
        {
            // An empty or missing EvseId skips all lookups and falls through to the empty envelope
            // at the end.
            if (!string.IsNullOrEmpty(selectEvseModel.EvseId))
            {
                _context = new MPPAEntities();

                OCHPHelperClass helper = new OCHPHelperClass(_context);

                string userName = User.Identity.GetUserName();
                // The user is found by the user name from the authenticated identity;
                // FirstOrDefault gives null when no row matches.
                var user = _context.AspNetUsers.Where(x => x.UserName == userName).FirstOrDefault();
                var userCards = _context.AspNetUsers_Cards.Where(x => x.UserId == user.Id);
                // The card flagged IsDefault is preferred over any other card of the user.
                var userCard = userCards.Where(x => x.IsDefault == true).FirstOrDefault();
                string ContractId = String.Empty;

                // When a default card exists but has no ContractId, ContractId stays empty; the
                // other cards are only searched when there is no default card at all.
                if (userCard != null)
                {
                    if (!string.IsNullOrEmpty(userCard.Card.ContractId))
                    {
                        ContractId = userCard.Card.ContractId;
                    } 
                }
                else
                {
                    // Fallback: the first of the user's cards that carries a non-empty ContractId.
                    var card = userCards.Where(x => !string.IsNullOrEmpty(x.Card.ContractId)).FirstOrDefault();
                    if (card != null)
                    {
                        ContractId = card.Card.ContractId;
                    }
                }
                // Stays an empty envelope when no user row was found, so that case returns no body
                // content.
                EnvelopeSelectEvseXML result = new EnvelopeSelectEvseXML();
                if (user != null)
                {
                    if (!string.IsNullOrEmpty(ContractId))
                    {
                        // The EVSE id, the resolved contract id and the user's Id are passed on;
                        // for example a default card with ContractId "X" sends "X" here.
                        result = helper.SelectEvseMock(selectEvseModel.EvseId, ContractId, user.Id);
                    }
                    else
                    {
                        // Builds the full nested envelope by hand so that the "No ContractId"
                        // result has the same shape as a helper response and clients can read
                        // ResultCodeField in both cases.
                        result = new EnvelopeSelectEvseXML();
                        result.Body = new BodySelectEvseXML();
                        result.Body.SelectEvseResponse = new SelectEvseResponseSelectEvseXML();
                        result.Body.SelectEvseResponse.Result = new ResultSelectEvseXML();
                        result.Body.SelectEvseResponse.Result.ResultCode = new ResultCodeSelectEvseXML();
                        result.Body.SelectEvseResponse.Result.ResultCode.ResultCodeField = "No ContractId";
                        result.Body.SelectEvseResponse.Result.ResultDescription = "User has no ContractId on his card";
                    }
                }
                   return result;
            }
            return new EnvelopeSelectEvseXML();

        }

        [HttpPost]
        [CookieAuthorize]
        public EnvelopeControlEvseXML ControlEvse([FromBody]ControlEvseIdModel controlEvseModel)
        {
            _context = new MPPAEntities();

            string userName = User.Identity.GetUserName();
            // The user is looked up by the identity's user name so that the database Id, not the
            // name, is passed to the helper.
            var user = _context.AspNetUsers.Where(x => x.UserName == userName).FirstOrDefault();

            OCHPHelperClass helper = new OCHPHelperClass(_context);

            // Only DirectId and Operation from the body are forwarded, together with the user's
            // Id.
            EnvelopeControlEvseXML result = helper.ControlEvseMock(controlEvseModel.DirectId, controlEvseModel.Operation, user.Id);

            return result;
        }

        [HttpPost]
        [CookieAuthorize]
        public EnvelopeReleaseEvseXML ReleaseEvse([FromBody]ReleaseEvseIdModel releaseEvseModel)
        {
            // An empty DirectId returns an empty envelope without creating a context.
            if (!string.IsNullOrEmpty(releaseEvseModel.DirectId))
            {
                _context = new MPPAEntities();

                OCHPHelperClass helper = new OCHPHelperClass(_context);

                EnvelopeReleaseEvseXML result = helper.ReleaseEvseMock(releaseEvseModel.DirectId);

                return result;
            }
            return new EnvelopeReleaseEvseXML();

        }

        [HttpGet]
        [CookieAuthorize]
        public GetCDRsResponse GetCdr()
        {
            _context = new MPPAEntities();

            OCHPHelperClass helper = new OCHPHelperClass(_context);

            // Same pattern as the other task-based calls: the CDR response is read through
            // .Result.
            var getCdr = helper.GetCdr();
            GetCDRsResponse result = getCdr.Result;

            return result;
        }
        [HttpPost]
        [CookieAuthorize]
        public AddCDRsResponse AddCdr()
        {
            _context = new MPPAEntities();

            OCHPHelperClass helper = new OCHPHelperClass(_context);

            var addCdr = helper.AddCdr();
            AddCDRsResponse result = addCdr.Result;

            return result;
        }
        [HttpPost]
        [CookieAuthorize]
        public ConfirmCDRsResponse ConfirmCdr()
        {
            _context = new MPPAEntities();

            OCHPHelperClass helper = new OCHPHelperClass(_context);

            var confirmCdr = helper.ConfirmCdr();
            ConfirmCDRsResponse result = confirmCdr.Result;

            return result;
        }

    }

    /// <summary>
    /// Request body for GetEvseStatus; an array so one call can ask about several EVSEs.
    /// </summary>
    public class EvseIdModel
    {
        public string[] EvseId { get; set; }
    }
    public class SelectEvseIdModel
    {
        public string EvseId { get; set; }
    }
    /// <summary>
    /// Request body for ControlEvse; DirectId and Operation are the values forwarded to the helper.
    /// </summary>
    public class ControlEvseIdModel
    {
        public string DirectId { get; set; }
        public string Operation { get; set; }
        public string MaxPower { get; set; }
        public string MaxEnergy { get; set; }
    }
    /// <summary>
    /// Request body for ReleaseEvse; only DirectId is read.
    /// </summary>
    public class ReleaseEvseIdModel
    {
        public string DirectId { get; set; }
    }
}
