/*
 * Checks the report endpoints against three transactions seeded for the test mandator, its one
 * customer and its station. xUnit runs the constructor for every test, so the static _added flag
 * keeps the transactions from being inserted again. That keeps the counts exact: two on the first
 * day, one on the second. Report posts a body through the staff-portal client of
 * TransactionJobData and returns the parsed JSON.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MPPA.Tests.Web
{
    /// <summary>The report endpoints (ReportsController) on the test mandator, its one customer and station.</summary>
    [Collection("Web")]
    public class ReportTests
    {
        private readonly HostFixture _host;
        private readonly TransactionJobData _data;
        // Transactions on days no other test uses: two on Tuesday 4 March 2025 (10 h UTC), one on Wednesday.
        static readonly DateTime Tuesday = new DateTime(2025, 3, 4, 10, 15, 0), Wednesday = new DateTime(2025, 3, 5, 8, 0, 0);
        /// <summary>
        /// Static, so it outlives the per-test instances that xUnit creates.
        /// </summary>
        static bool _added;

        public ReportTests(HostFixture host)
        {
            _host = host;
            _data = TransactionJobData.Get(host);
            if (_added) return;
            // The two Tuesday rows are half an hour apart within the same hour; the per-hour count
            // of 2 relies on that.
            _data.AddTransaction("SUCCEEDED", Tuesday);
            _data.AddTransaction("SUCCEEDED", Tuesday.AddMinutes(30));
            _data.AddTransaction("SUCCEEDED", Wednesday);
            _added = true;
        }

        JToken Report(string name, object body) { return TransactionJobData.Json(_data.StaffPortal(_host), "POST", "api/Reports/" + name, body); }

        [Fact]
        public void UserStatisticsCountTheMandatorsCustomer()
        {
            // A one-week window starting on the seeded day, with TypeUser and FilterType sent next
            // to the explicit dates.
            var period = new { MandatorGuid = _data.Mandator.ToString(), StartDate = Tuesday.Date, EndDate = Tuesday.Date.AddDays(7), TypeUser = "AppUsers", FilterType = "lastMonth" };
            var percentage = Report("GetPercentageOfUsers", new { MandatorGuid = _data.Mandator.ToString() });
            // The mandator's one customer counts as active, which makes the percentage 100.
            Assert.Equal(1, (int)percentage.Single(u => (string)u["UserType"] == "reports.ActiveUsers")["count"]);
            Assert.Equal(100m, (decimal)percentage.Single(u => (string)u["UserType"] == "reports.ActiveUsers")["percentage"]);

            // Active here means a transaction in the period.
            Assert.Equal(1, (int)Report("GetActiveInactiveUsers", period).Single(u => (string)u["UserType"] == "reports.ActiveUsers")["count"]);
            // A one-day window a year before the seeded day holds no transactions, so no user
            // counts as active.
            Assert.Equal(0, (int)Report("GetActiveInactiveUsers", new { period.MandatorGuid, StartDate = Tuesday.AddYears(-1), EndDate = Tuesday.AddYears(-1).AddDays(1) })
                .Single(u => (string)u["UserType"] == "reports.ActiveUsers")["count"]);

            // Summed over all its buckets, the behaviour report for "lastYear" accounts for
            // exactly one user.
            Assert.Equal(1, Report("GetBehaviorUsers", new { period.MandatorGuid, FilterType = "lastYear" }).Sum(c => (int)c["Count"]));
            // App users without a transaction in the period.
            Assert.Empty(Report("GetListOfUsers", period));
            // In that empty year-old window the customer has no transaction, so it is listed by
            // UserName.
            Assert.Equal(_data.Customer, (string)Report("GetListOfUsers", new { period.MandatorGuid, period.TypeUser, StartDate = Tuesday.AddYears(-1), EndDate = Tuesday.AddYears(-1).AddDays(1) }).Single()["UserName"]);
        }

        [Fact]
        public void StationPriceReportsListTheProductPrice()
        {
            // The station is given as a Guid array together with the mandator Guid.
            var stations = new { StationsGuid = new[] { _data.Station }, MandatorGuid = _data.Mandator };
            var prices = Report("GetPricesPerStations", stations);
            Assert.Equal(_data.StationName, (string)prices["Series"].Single()["StationName"]);
            // The station's one product is expected at price 2.
            Assert.Equal(2m, (decimal)prices["Series"].Single()["ProductDetails"].Single()["Price"]);
            var list = Report("GetListOfStations", stations).Single();
            Assert.Equal("Diesel", (string)list["ProductName"]);
            Assert.Equal("WS1", (string)list["MachineNumber"]);
        }

        [Fact]
        public void TransactionStatisticsCountByHourDayAndStation()
        {
            // The seeded time is treated as UTC and turned into the machine's local hour, which is
            // the expected bucket. For example, 10:15 UTC on a machine at UTC+1 gives hour 11.
            int hour = DateTime.SpecifyKind(Tuesday, DateTimeKind.Utc).ToLocalTime().Hour;
            var day = new { MandatorGuid = _data.Mandator, CurrentDate = Tuesday };
            // Both Tuesday transactions land in that hour.
            Assert.Equal(2, (int)Report("GetTransactionCountCurrentDay", day).Single(h => (int)h["Hour"] == hour)["Count"]);
            // A two-day window covering Tuesday and Wednesday.
            var period = new { MandatorGuid = _data.Mandator, StartDate = Tuesday.Date, EndDate = Tuesday.Date.AddDays(2) };
            // Average per hour over the days that have transactions: (2 + 0) / 2.
            Assert.Equal(1, (int)Report("GetTransactionCountPeriod", period).Single(h => (int)h["Hour"] == hour)["Count"]);
            var perDay = Report("GetTransactionsPerDays", period);
            // Weekdays come back as keys such as "ReportsDays.Tuesday".
            Assert.Equal(2, (int)perDay.Single(d => (string)d["DayOfWeek"] == "ReportsDays.Tuesday")["Count"]);
            Assert.Equal(1, (int)perDay.Single(d => (string)d["DayOfWeek"] == "ReportsDays.Wednesday")["Count"]);

            var chart = new { MandatorGuid = _data.Mandator.ToString(), StartDateTime = Tuesday.Date, EndDateTime = Tuesday.Date.AddDays(2), FilterType = "lastMonth", Stations = new[] { new { StationGuid = _data.Station, StationName = _data.StationName } } };
            // The StationsChart entry holds one series for the one station requested.
            var series = Report("GetTransactionsDetailsForChart", chart).Single(c => (string)c["TypeChart"] == "StationsChart")["CountTransactionModel"]["Series"].Single();
            // Summed over its buckets, the series counts all three seeded transactions.
            Assert.Equal(3, series["CountTransaction"].Sum(c => (int)c));
            Assert.Equal(3, Report("GetCountOfTransactions", chart).Sum(c => (int)c["CountTransactions"]));
        }
    }
}
