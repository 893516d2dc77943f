/*
 * Checks the transaction lists that the staff portal and the app read through OData, the exports
 * sent by mail, and the receipts. Rows are seeded through TransactionJobData.AddTransaction or
 * directly with MPPAEntities and are then found in the lists by their Guid. Most queries are
 * narrowed to the test station with ByStation. Exports are checked by polling the mail folder
 * under HostFixture.RunDir until a message for the recipient appears.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using com.selvenex.services.mppa.datamodel;
using Xunit;

namespace MPPA.Tests.Web
{
    /// <summary>The OData transaction lists, the exports sent by e-mail and the app's receipts (OdataTransactionController).</summary>
    [Collection("Web")]
    public class TransactionListTests
    {
        private readonly HostFixture _host;
        private readonly TransactionJobData _data;

        public TransactionListTests(HostFixture host) { _host = host; _data = TransactionJobData.Get(host); }

        /// <summary>
        /// An OData $filter on the station name; callers append further conditions with " and …".
        /// </summary>
        string ByStation { get { return "?$filter=Name eq '" + _data.StationName + "'"; } }

        [Fact]
        public void PortalTransactionListComesFromTheView()
        {
            var guid = _data.AddTransaction("SUCCEEDED", DateTime.UtcNow);
            var row = TransactionJobData.Json(_data.StaffPortal(_host), "GET", "odata/TransactionView" + ByStation)["value"].Single(t => (Guid)t["Guid"] == guid);
            // Amount, currency and pump are the values expected for a transaction made by
            // AddTransaction.
            Assert.Equal(40m, (decimal)row["TotalAmount"]);
            Assert.Equal("CHF", (string)row["Currency"]);
            Assert.Equal(3, (int)row["PumpNumber"]);
        }

        [Fact]
        public void ReportTransactionListNamesTheProduct()
        {
            var guid = _data.AddTransaction("SUCCEEDED", DateTime.UtcNow);
            // This view answers with a bare array, not a value wrapper.
            var row = TransactionJobData.Json(_data.StaffPortal(_host), "GET", "odata/TransactionViewForReports" + ByStation).Single(t => (Guid)t["Guid"] == guid);
            Assert.Equal("Diesel", (string)row["ProductName"]);
            Assert.Equal(20m, (decimal)row["Quantity"]);
            Assert.Equal(_data.StationName, (string)row["Station"]);
        }

        [Fact]
        public void MixedListMarksActiveTransactionsOlderThan40MinutesRemovable()
        {
            Guid old = Guid.NewGuid(), recent = Guid.NewGuid();
            using (var db = new MPPAEntities())
            {
                // Reserved 41 minutes ago, one minute past the 40-minute limit, with an action
                // code that comes back as ErrorDescription.
                db.TransactionActiveStatus.Add(new TransactionActiveStatu { Guid = old, CardAcceptorID = "CA-" + _data.Id, WorkstationID = "WS1", PumpNumber = 3, ActionCode = "E01", ReservePumpRequestTime = DateTime.UtcNow.AddMinutes(-41) });
                // Reserved just now, so it must not be removable.
                db.TransactionActiveStatus.Add(new TransactionActiveStatu { Guid = recent, CardAcceptorID = "CA-" + _data.Id, WorkstationID = "WS1", PumpNumber = 3, ReservePumpRequestTime = DateTime.UtcNow });
                db.SaveChanges();
            }
            // The station filter plus TransactionType selects the active-status rows of the mixed
            // view.
            var rows = TransactionJobData.Json(_data.StaffPortal(_host), "GET", "odata/MixedTransactionView" + ByStation + " and TransactionType eq 'ActiveTransactionStatus'");
            Assert.True((bool)rows.Single(t => (Guid)t["Guid"] == old)["Removable"]);
            Assert.Equal("E01", (string)rows.Single(t => (Guid)t["Guid"] == old)["ErrorDescription"]);
            Assert.False((bool)rows.Single(t => (Guid)t["Guid"] == recent)["Removable"]);
        }

        [Fact]
        public void ChargingTransactionListComesFromTheView()
        {
            var guid = Guid.NewGuid();
            using (var db = new MPPAEntities())
            {
                // Saved first, so the point exists before the transaction that refers to its Guid
                // is saved.
                var point = db.ChargingPoints.Add(new ChargingPoint { Guid = Guid.NewGuid(), StationGuid = _data.Station });
                db.SaveChanges();
                db.Transactions.Add(new Transaction { Guid = guid, ChargingPointGuid = point.Guid, ProductName = "AC", ConsumedEnergy = 12.5m, StartDateTime = DateTime.UtcNow, UserId = _data.CustomerId });
                db.SaveChanges();
            }
            // Filtered by Guid; an OData Guid literal is written without quotes.
            var row = TransactionJobData.Json(_data.StaffPortal(_host), "GET", "odata/ElectricalTransactionView?$filter=Guid eq " + guid)["value"].Single();
            Assert.Equal("AC", (string)row["Article"]);
            Assert.Equal(12.5m, (decimal)row["Quantity"]);
            Assert.Equal(_data.StationName, (string)row["Name"]);
            // The unfiltered transaction list names the charging transaction's station too.
            var listed = TransactionJobData.Json(_data.StaffPortal(_host), "GET", "odata/TransactionView")["value"].Single(t => (Guid)t["Guid"] == guid);
            Assert.Equal(_data.StationName, (string)listed["Name"]);
        }

        [Fact]
        public void ExportsArriveByMailAsPdfAndExcel()
        {
            _data.AddTransaction("SUCCEEDED", DateTime.UtcNow);
            var portal = _data.StaffPortal(_host);
            // Each recipient address carries the data's Id, so this run's mails can be told apart.
            string pdfTo = "pdf-" + _data.Id + "@example.com", excelTo = "xls-" + _data.Id + "@example.com";
            // The PDF goes through ExportTransactions and the Excel file through
            // ExportTransactionsForReports, each narrowed to the station.
            Assert.True((bool)TransactionJobData.Json(portal, "POST", "odata/ExportTransactions" + ByStation, new { MandatorGuid = _data.Mandator, Email = pdfTo, ExportType = "pdf", City = "Zurich" })["Success"]);
            Assert.True((bool)TransactionJobData.Json(portal, "POST", "odata/ExportTransactionsForReports" + ByStation, new { MandatorGuid = _data.Mandator, Email = excelTo, ExportType = "excel", City = "Berlin" })["Success"]);

            // The attachment file name appears in the mail text.
            Assert.Contains("filename=ExportedTransactions.pdf", Mail(pdfTo));
            Assert.Contains("JVBERi", Mail(pdfTo)); // "%PDF" in base64
            Assert.Contains("filename=ExportedTransactionsForReports.xls", Mail(excelTo));
        }

        /// <summary>
        /// Polls the mail folder every 500 ms, up to 60 times (about 30 s). It returns the text of
        /// the first file that contains the To header for the address, and throws TimeoutException
        /// if none shows up.
        /// </summary>
        static string Mail(string to)
        {
            // The sleep is in the loop's step, so it runs only after a pass that found nothing.
            for (var i = 0; i < 60; i++, Thread.Sleep(500))
            {
                // Every pass reads all files again; the first match wins.
                var mail = Directory.GetFiles(Path.Combine(HostFixture.RunDir, "mail")).Select(File.ReadAllText).FirstOrDefault(m => m.Contains("To: " + to));
                if (mail != null) return mail;
            }
            throw new TimeoutException("no mail to " + to);
        }

        [Fact]
        public void AppReceiptsShowOnlyOwnTransactionsWithTheirStatus()
        {
            var now = DateTime.UtcNow;
            // Times one minute apart give the four transactions a fixed order, with the RESERVED
            // one newest.
            var done = _data.AddTransaction("SUCCEEDED", now.AddMinutes(-3));
            // The null third argument makes a transaction without a receipt.
            var noReceipt = _data.AddTransaction("SUCCEEDED", now.AddMinutes(-2), null);
            var aborted = _data.AddTransaction("ABORTED", now.AddMinutes(-1));
            var open = _data.AddTransaction("RESERVED", now);
            var app = _data.CustomerApp(_host);
            var receipts = TransactionJobData.Json(app, "GET", "odata/Receipts");
            // Every receipt returned belongs to the signed-in customer.
            Assert.All(receipts, r => Assert.Equal(_data.CustomerId, (string)r["UserId"]));
            Func<Guid, string> status = g => (string)receipts.Single(r => (Guid)r["Guid"] == g)["Status"];
            // A completed transaction with a receipt has an empty status.
            Assert.Equal("", status(done));
            Assert.Equal("NoReceipt", status(noReceipt));
            Assert.Equal("Aborted", status(aborted));
            Assert.Equal("Incomplete", status(open));

            // Reading only the latest receipt clears that transaction's active status.
            using (var db = new MPPAEntities())
            {
                // An active status tied to the newest, still open transaction.
                db.TransactionActiveStatus.Add(new TransactionActiveStatu { Guid = Guid.NewGuid(), TransactionGuid = open, UserId = _data.CustomerId });
                db.SaveChanges();
            }
            // Descending order with $top=1 selects the RESERVED transaction, the newest of the
            // four.
            Assert.Equal(open, (Guid)TransactionJobData.Json(app, "GET", "odata/Receipts?$orderby=StartDateTime desc&$top=1").Single()["Guid"]);
            using (var db = new MPPAEntities())
                Assert.False(db.TransactionActiveStatus.Any(a => a.TransactionGuid == open));
        }
    }
}
