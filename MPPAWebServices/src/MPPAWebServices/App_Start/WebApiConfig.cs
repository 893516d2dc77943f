/*
 * Sets up Web API routing in three layers, added by Register in this order. First come
 * attribute-routed actions, then an OData endpoint under odata/ with query options turned on and
 * the entity model from GetEdmModel, and last the conventional api/{controller}/{action}/{id}
 * route. Register runs once at startup on the shared HttpConfiguration. GetEdmModel fixes which
 * entity set names the OData route can resolve, so every ODataRoute name a controller uses needs a
 * set of that name, and each set's key decides what a ({key}) segment addresses.
 */
using com.selvenex.services.mppa.businessLayer.Models;
using com.selvenex.services.mppa.datamodel;
using Microsoft.AspNet.OData.Builder;
using Microsoft.AspNet.OData.Extensions;
using Microsoft.AspNet.OData.Formatter;
using Microsoft.OData.Edm;
using System.Web.Http;

namespace MPPAWebServices
{
    /// <summary>
    /// Routes: the controllers' attribute routes, the convention route api/{controller}/{action}/{id}
    /// and the OData service under odata/ with every entity set the OData controllers name.
    /// </summary>
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
            config.MapHttpAttributeRoutes();

            // Turns on $count, $filter, $orderby, $expand and $select for every OData endpoint.
            // MaxTop(null) leaves $top without an upper limit, so a client may request any number
            // of rows.
            config.Count().Filter().OrderBy().Expand().Select().MaxTop(null);
            // The route name and the prefix are both "odata", so a set is reached as
            // odata/Stations or odata/Stations('key').
            config.MapODataServiceRoute("odata", "odata", GetEdmModel());
            // OData formatters registered globally, so that OData controllers keep the JSON formatter
            // for the models (StationModel, MixedStationModel ...) that are not in the EDM model.
            config.Formatters.InsertRange(0, ODataMediaTypeFormatters.Create());

            // Registered last, so it only sees URLs the attribute and OData routes left unmatched.
            // For api/Station/GetAllStations the controller is Station and the action is
            // GetAllStations; id may be left out.
            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{action}/{id}",
                defaults: new { id = RouteParameter.Optional }
            );
        }

        private static IEdmModel GetEdmModel()
        {
            // Several sets below reuse one CLR type (Card, AspNetUser, Notification, Station,
            // TransactionView, CardImportHistory). They share one entity type, so the key given by
            // HasKey on the first set of a type also holds for its later sets.
            var builder = new ODataConventionModelBuilder();

            builder.EntitySet<Card>("Cards").EntityType.HasKey(x => x.Guid);
            builder.EntitySet<Card>("CardsFilter");
            builder.EntitySet<CardSystemType>("CardSystemTypes").EntityType.HasKey(x => x.Guid);
            builder.EntitySet<CountryModel>("Countries");
            builder.EntitySet<GroupCodeMapping>("GroupCodeMapping").EntityType.HasKey(x => x.Guid);
            builder.EntitySet<Host>("Hosts").EntityType.HasKey(x => x.Guid);
            builder.EntitySet<Mandator>("Mandators").EntityType.HasKey(x => x.Guid);
            builder.EntitySet<Pump>("Pumps").EntityType.HasKey(x => x.Guid);
            builder.EntitySet<AspNetUser>("RegisterCustomers");
            builder.EntitySet<AspNetUser>("RegisterCustomersWithPassword");
            builder.EntitySet<AspNetUser>("ActiveUsers");
            builder.EntitySet<AspNetUser>("CustomersWithoutCard");
            builder.EntitySet<Terminal>("Terminals").EntityType.HasKey(x => x.Guid);
            builder.EntitySet<ThirdParty>("ThirdParties").EntityType.HasKey(x => x.Guid);
            builder.EntitySet<UniquePrice>("UniquePrices").EntityType.HasKey(x => x.Guid);
            builder.EntitySet<VeltatroPump>("VeltatroPump").EntityType.HasKey(x => x.Guid);
            builder.EntitySet<Notification>("Notifications").EntityType.HasKey(x => x.Guid);
            builder.EntitySet<Notification>("News");
            // Stations is keyed by CardAcceptorID instead of Guid, so Stations({key}) finds a
            // station by that value, which GetStation receives as a string.
            builder.EntitySet<Station>("Stations").EntityType.HasKey(x => x.CardAcceptorID);
            builder.EntitySet<Station>("StationsConfiguration");
            builder.EntitySet<TransactionView>("TransactionView").EntityType.HasKey(x => x.Guid);
            builder.EntitySet<TransactionView>("TransactionViewForReports");
            builder.EntitySet<TransactionView>("ExportTransactions");
            builder.EntitySet<TransactionView>("ExportTransactionsForReports");
            builder.EntitySet<MixedTransactionsView>("MixedTransactionView").EntityType.HasKey(x => x.Guid);
            builder.EntitySet<ElectricalTransactionsView>("ElectricalTransactionView").EntityType.HasKey(x => x.Guid);
            builder.EntitySet<Transaction>("Receipts").EntityType.HasKey(x => x.Guid);
            builder.EntitySet<CardImportHistory>("CardImportHistories").EntityType.HasKey(x => x.Guid);
            builder.EntitySet<CardImportHistory>("CardImportDetails");

            return builder.GetEdmModel();
        }
    }
}
