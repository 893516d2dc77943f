/*
 * Serves the "goods" view of a station's pumps, found by a POP id, and starts pump acquisition.
 * Both GET actions find the station through StationClass and read its mandator for the tax class.
 * They ask PumpClass for each pump's status and turn that pump's transactions from the last day
 * into options with price, tax and quantity details. The PUT action reserves a pump through
 * MPPAServicesClient and, if the reservation answers OK, authorizes a payment capped by the
 * request's purchase limit; otherwise it aborts. Each action builds its own MPPAEntities context,
 * and all three require the cookie role held in Role.
 */
using com.selvenex.services.mppa.api.App_Start;
using com.selvenex.services.mppa.api.Models;
using com.selvenex.services.mppa.api.MPPAServer;
using com.selvenex.services.mppa.businessLayer.Models;
using com.selvenex.services.mppa.businessLayer.Models.BusinessLogic;
using com.selvenex.services.mppa.businessLayer.Models.MPPAServer;
using com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.datamodel.UnitOfWork;
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using log4net;
using System.Drawing;
using System.Net.Http.Headers;
using static System.Net.Mime.MediaTypeNames;
using Image = System.Drawing.Image;
using PointOfPurchaseModel = com.selvenex.services.mppa.businessLayer.Models.PointOfPurchaseModel;
using PumpModel = com.selvenex.services.mppa.businessLayer.Models.PumpModel;
using Newtonsoft.Json;
using Terminal = com.selvenex.services.mppa.datamodel.Terminal;
using com.selvenex.services.mppa.logger;
using System.Collections.Generic;
using System.Linq;
using MPPAServicesClient = com.selvenex.services.mppa.api.MPPAServer.MPPAServicesClient;

namespace com.selvenex.services.mppa.api.Controllers
{
    /// <summary>
    /// This class manages the calls for Point Of Purchase (Queries and Commands).
    /// </summary>
    [RoutePrefix("api/pop")]
    public class PointOfPurchaseController : ApiController
    {
        /// <summary>
        /// Role name passed to CookieAuthorize on every action, so a change here changes access to
        /// all three routes at once.
        /// </summary>
        public const string Role = "RYD";

        [CookieAuthorize(Role)]
        [HttpGet]
        [Route("{popid:minlength(1)}/goods")]
        public PointOfPurchaseModel GetPointOfPurchase(string popid)
        {
            // One context per request, shared by the station, mandator and pump helpers and by the
            // Transactions query below.
            MPPAEntities _context = new MPPAEntities();
            StationClass stationclass = new StationClass(_context);
            MandatorClass mandatorclass = new MandatorClass(_context);
            StationModel stationmodel = stationclass.GetStationByPopId(popid);
            PointOfPurchaseModel popm = new PointOfPurchaseModel();

            // An unknown POP id yields an empty model with no data, not an error status.
            if (stationmodel != null)
            {
                AttributesModel attributes = new AttributesModel();
                attributes.options = new List<OptionsModel>();
                popm.data = new List<DataModel>();

                List<DataModel> pumpModellist = new List<DataModel>();
                DataModel pumpModel = new DataModel();

                // The mandator supplies only the tax percentage reported as taxClass for every
                // option.
                MandatorModel mandator = mandatorclass.GetMandator(stationmodel.MandatorGuid);

                // Builds one DataModel per pump across all terminals of the station, in terminal
                // order and then pump order.
                foreach (TerminalModel terminal in stationmodel.Terminals)
                {
                    foreach (PumpModel pump in terminal.Pumps)
                    {
                        // Status depends on the station's card acceptor id, the pump number and
                        // whether the pump's terminal is logged in.
                        PumpClass pumpclass = new PumpClass(_context);
                        OptionsReturn pumpstatus =
                            pumpclass.GetPumpStatus(stationmodel.CardAcceptorID, pump.PumpNumber, terminal.IsLoggedIn);

                        // The pump number serves as both the entry id and its title, as text.
                        pumpModel = new DataModel();
                        pumpModel.id = pump.PumpNumber.ToString();
                        pumpModel.type = "goods";
                        pumpModel.attributes = new AttributesModel();
                        pumpModel.attributes.options = new List<OptionsModel>();

                        attributes.title = pump.PumpIdentifier;
                        pumpModel.attributes.title = pump.PumpNumber.ToString();
                        pumpModel.attributes.status = pumpstatus.Status;

                        // Keeps only transactions from the last 24 hours that have a correlation
                        // id, newest first; that id becomes the option's _id.
                        var previousDay = DateTime.UtcNow.AddDays(-1);
                        var allTransactions = _context.Transactions
                            .Where(z => z.TerminalGuid == pump.TerminalGuid && z.PumpNumber == pump.PumpNumber &&
                                        !string.IsNullOrEmpty(z.Correlation_ID) &&
                                        z.StartDateTime >= previousDay)
                            .OrderByDescending(z => z.StartDateTime);

                        foreach (com.selvenex.services.mppa.datamodel.Transaction trans in allTransactions)
                        {
                            OptionsModel options = new OptionsModel();
                            options.currency = trans.Currency;
                            // A missing VAT amount is read as "0", so decimal.Parse never gets an
                            // empty string.
                            var netAmount = !string.IsNullOrEmpty(trans.ProductVATAmount) ? trans.ProductVATAmount : "0";
                            var taxPercentage = mandator.TaxPercentage != null ? mandator.TaxPercentage.ToString() : "0";
                            // Tax is the total minus the parsed VAT amount; for example, a total
                            // of 50 with ProductVATAmount "42.02" gives tax "7.98".
                            options.tax = (trans.TotalAmount - decimal.Parse(netAmount)).ToString();
                            options.taxClass = taxPercentage;
                            options.totalPrice = trans.TotalAmount.ToString();
                            options._id = trans.Correlation_ID;
                            options.netPrice = !string.IsNullOrEmpty(trans.ProductVATAmount) ? trans.ProductVATAmount : "0";

                            DetailsModel details = new DetailsModel();
                            decimal? quantity = 0;
                            // A zero total or unit price gives quantity 0 and avoids a division by
                            // zero.
                            if (trans.TotalAmount == 0 || trans.ProductUnitPrice == 0)
                                quantity = 0;
                            else
                                quantity = trans.TotalAmount / trans.ProductUnitPrice;

                            // Matches the transaction's product code against this pump's products;
                            // no match leaves the name and product code empty.
                            var product = pump.Products.Where(p => p.ProductCode == trans.ProductCode).FirstOrDefault();
                            details.name = product != null ? product.AdditionalProductText : string.Empty;
                            details.pumpNumber = pump.PumpNumber.ToString();
                            // A null quotient, from a missing operand, gives an empty quantity
                            // string.
                            details.quantity = !quantity.HasValue ? string.Empty : Math.Round(quantity.Value, 3)
                                .ToString();
                            details.unit = trans.ProductUnitMeasure;
                            details.unitPrice = trans.ProductUnitPrice == null ? string.Empty : trans.ProductUnitPrice.ToString();
                            details.productCode = product != null ? product.ProductCode : string.Empty;

                            options.details = details;
                            pumpModel.attributes.options.Add(options);
                        }

                        pumpModellist.Add(pumpModel);
                    }
                }

                popm.data = pumpModellist;
                return popm;
            }
            else
            {
                PointOfPurchaseModel emptymodel = new PointOfPurchaseModel();
                return emptymodel;
            }
        }

        [CookieAuthorize(Role)]
        [HttpGet]
        [Route("{popid:minlength(1)}/goods/{pumpid:int}")]
        public PointOfPurchaseOneModel GetPointOfPurchase(string popId, int pumpId)
        {
            // Same lookup as the list action, but limited to one pump chosen by number.
            MPPAEntities _context = new MPPAEntities();
            StationClass stationclass = new StationClass(_context);
            MandatorClass mandatorclass = new MandatorClass(_context);
            StationModel stationmodel = stationclass.GetStationByPopId(popId);

            if (stationmodel != null)
            {
                // Pump numbers are searched across all terminals of the station, and the first
                // match wins.
                IEnumerable<PumpModel> allpumps =
                    stationmodel.Terminals.SelectMany(y => y.Pumps);

                PumpModel pump = allpumps.Where(z => z.PumpNumber == pumpId).FirstOrDefault();

                // The terminal comes from the database set, not from the station model; it is the
                // first terminal of this station that has the pump, and its login state feeds the
                // status.
                var displayTerminal = _context.Terminals.Where(t => t.StationGuid == stationmodel.Guid);
                var terminal = displayTerminal.Where(t => t.Pumps.Any(z => z.PumpNumber == pumpId)).FirstOrDefault();

                MandatorModel mandator = mandatorclass.GetMandator(stationmodel.MandatorGuid);
                PointOfPurchaseOneModel popm = new PointOfPurchaseOneModel();
                // An unknown pump number gives an empty model, the same as an unknown POP id.
                if (stationmodel != null && pump != null)
                {
                    AttributesModel attributes = new AttributesModel();
                    attributes.options = new List<OptionsModel>();
                    popm.data = new DataModel();

                    PumpClass pumpclass = new PumpClass(_context);
                    OptionsReturn pumpstatus =
                        pumpclass.GetPumpStatus(stationmodel.CardAcceptorID, pumpId, terminal.IsLoggedIn);

                    DataModel pumpModel = new DataModel();
                    pumpModel.id = pump.PumpNumber.ToString();
                    pumpModel.type = "goods";
                    pumpModel.attributes = new AttributesModel();
                    pumpModel.attributes.options = new List<OptionsModel>();

                    attributes.title = pump.PumpIdentifier;
                    pumpModel.attributes.title = pump.PumpNumber.ToString();
                    pumpModel.attributes.status = pumpstatus.Status;

                    // Same 24-hour, correlation-id filter and newest-first order as the list
                    // action, so both routes report the same options for a pump.
                    var previousDay = DateTime.UtcNow.AddDays(-1);
                    var allTransactions = _context.Transactions
                        .Where(z => z.TerminalGuid == pump.TerminalGuid && z.PumpNumber == pump.PumpNumber &&
                                    !string.IsNullOrEmpty(z.Correlation_ID) &&
                                    z.StartDateTime >= previousDay)
                        .OrderByDescending(z => z.StartDateTime);

                    foreach (com.selvenex.services.mppa.datamodel.Transaction trans in allTransactions)
                    {
                        OptionsModel options = new OptionsModel();
                        options.currency = trans.Currency;
                        // Tax, net price and quantity follow the same rules as in the list action;
                        // a change to one should be matched in the other.
                        var netAmount = !string.IsNullOrEmpty(trans.ProductVATAmount) ? trans.ProductVATAmount : "0";
                        var taxPercentage = mandator.TaxPercentage != null ? mandator.TaxPercentage.ToString() : "0";
                        options.tax = (trans.TotalAmount - decimal.Parse(netAmount)).ToString();
                        options.taxClass = taxPercentage;
                        options.totalPrice = trans.TotalAmount.ToString();
                        options._id = trans.Correlation_ID;
                        options.netPrice = !string.IsNullOrEmpty(trans.ProductVATAmount) ? trans.ProductVATAmount : "0";

                        DetailsModel details = new DetailsModel();
                        decimal? quantity = 0;
                        if (trans.TotalAmount == 0 || trans.ProductUnitPrice == 0)
                            quantity = 0;
                        else
                            quantity = trans.TotalAmount / trans.ProductUnitPrice;

                        var product = pump.Products.Where(p => p.ProductCode == trans.ProductCode).FirstOrDefault();
                        details.name = product != null ? product.AdditionalProductText : string.Empty;
                        details.pumpNumber = pump.PumpNumber.ToString();
                        details.quantity = !quantity.HasValue ? string.Empty : Math.Round(quantity.Value, 3)
                            .ToString();
                        details.unit = trans.ProductUnitMeasure;
                        details.unitPrice = trans.ProductUnitPrice == null ? string.Empty : trans.ProductUnitPrice.ToString();
                        details.productCode = product != null ? product.ProductCode : string.Empty;

                        options.details = details;
                        pumpModel.attributes.options.Add(options);
                    }

                    popm.data = pumpModel;
                    return popm;
                }
                else
                {
                    PointOfPurchaseOneModel emptymodel = new PointOfPurchaseOneModel();
                    return emptymodel;
                }
            }
            else
            {
                PointOfPurchaseOneModel emptymodel = new PointOfPurchaseOneModel();
                return emptymodel;
            }
        }

        [CookieAuthorize(Role)]
        [HttpPut]
        [Route("{popid:minlength(1)}/goods/acquire")]
        public async Task<HttpResponseMessage> AcquirePointOfPurchaseAsync([FromBody] POPModel popModel, string popId)
        {
            MPPAServicesClient client = new MPPAServicesClient();
            ResponseStatus response = new ResponseStatus();

            // Stays 0 until the body's data id parses; a null body, missing data or a non-numeric
            // id throws and lands in the catch as KO.
            int pumpNumber = 0;
            try
            {
                pumpNumber = int.Parse(popModel.data.Id);
                MPPAEntities context = new MPPAEntities();
                UnitOfWork _unitOfWork = new UnitOfWork(context);
                // Looks the station up by PopId from the full station list.
                StationModel station = new StationClass(context).GetStations().Where(x => x.PopId == popId).FirstOrDefault();
                if (station != null)
                {
                    var terminals = _unitOfWork.TerminalRepository.GetAll().Where(x => x.StationGuid == station.Guid);
                    // Picks the first terminal of the station that owns the requested pump number;
                    // its WorkstationID addresses the reserve, authorize and abort calls.
                    Terminal terminal = terminals.Where(x => x.Pumps.Any(z => z.PumpNumber == pumpNumber)).FirstOrDefault();
                    if (terminal != null)
                    {
                        Pump thePump = terminal.Pumps.Where(x => x.PumpNumber == int.Parse(popModel.data.Id)).FirstOrDefault();
                        // The reservation carries the correlation id from the request, and the
                        // later authorize call reuses the same id.
                        response = await client.ReservePumpAcqAsync(station.CardAcceptorID, terminal.WorkstationID, pumpNumber, popModel.data.Correlation_ID, null);

                        // Blocks the request thread for one second before the reservation result
                        // is checked.
                        Thread.Sleep(1000);
                        if (response.Status == ResponseStatusEnum.OK)
                        {
                            PaymentModel payment = new PaymentModel();
                            // Without a payload the maximum amount is zero.
                            payment.MaxAmount = popModel.data.Attributes.PayLoad != null ? popModel.data.Attributes.PayLoad.PurchaseLimitEuro : Decimal.Zero;
                            // Authorizes with the payload's purchase limit as MaxAmount; this
                            // call's status replaces the reservation's and decides the reply.
                            response = await client.AuthorizCardAcqAsync(station.CardAcceptorID, terminal.WorkstationID, pumpNumber, "1212", -1, null, null, payment, null, popModel.data.Correlation_ID);
                        }
                        else
                        {
                            // The abort result is not kept, so the reply still reflects the failed
                            // reservation status.
                            await client.AbortTransactionAcqAsync(station.CardAcceptorID, terminal.WorkstationID, pumpNumber, null, null);
                        }
                    }
                    else
                    {
                        Log.WebAPI.Error("Selected pump is not correct. ");
                        response.Status = ResponseStatusEnum.KO;
                    }
                }
                else
                {
                    Log.WebAPI.Error("Selected POPID is not correct. ");
                    response.Status = ResponseStatusEnum.KO;
                }
            }
            catch (Exception ex)
            {
                // Any exception in lookup, parsing or the service calls is logged with its message
                // and turned into KO.
                Log.WebAPI.Error("Selected pump is not correct. " + ex.Message);
                response.Status = ResponseStatusEnum.KO;
            }
            // Only an OK final status gives 200; KO, a failed reservation or a failed
            // authorization all give 203 NonAuthoritativeInformation.
            if (response.Status == ResponseStatusEnum.OK)
            {
                return new HttpResponseMessage(HttpStatusCode.OK);
            }

            return new HttpResponseMessage(HttpStatusCode.NonAuthoritativeInformation);
        }
    }
}
