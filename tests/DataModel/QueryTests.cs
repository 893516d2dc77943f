using System;
using System.Data.Entity;
using System.Linq;
using com.selvenex.services.mppa.datamodel;
using Xunit;

namespace MPPA.Tests.DataModel
{
    public class QueryTests
    {
        private static readonly string StationName = "View station " + Guid.NewGuid();

        /// <summary>One user with a fuel and a charging transaction and an active one, at one station.</summary>
        private static AspNetUser Seed(MPPAEntities db, out Terminal terminal, out ChargingPoint point)
        {
            var user = Db.User(db);
            terminal = Db.Terminal(db, StationName);
            point = db.ChargingPoints.Add(new ChargingPoint { Guid = Guid.NewGuid(), StationGuid = terminal.Station.Guid });
            db.Transactions.Add(new Transaction { Guid = Guid.NewGuid(), UserId = user.Id, TerminalGuid = terminal.Guid, StartDateTime = DateTime.Now, TotalAmount = 30m, ProductUnitPrice = 1.5m, PumpNumber = 2, ProductCode = "95", Currency = "CHF" });
            db.Transactions.Add(new Transaction { Guid = Guid.NewGuid(), UserId = user.Id, ChargingPointGuid = point.Guid, StartDateTime = DateTime.Now, ConsumedEnergy = 12m, ProductName = "AC" });
            db.TransactionActiveStatus.Add(new TransactionActiveStatu { Guid = Guid.NewGuid(), UserId = user.Id, CardAcceptorID = null, PumpNumber = 3 });
            db.SaveChanges();
            return user;
        }

        [Fact]
        public void ViewsReturnRowsBuiltFromTheirTables()
        {
            var db = new MPPAEntities();
            var user = Seed(db, out var terminal, out var point);
            var check = new MPPAEntities();

            var fuel = check.TransactionViews.Single(t => t.UserId == user.Id && t.TerminalGuid == terminal.Guid);
            Assert.Equal(StationName, fuel.Name);
            Assert.Equal(20m, fuel.Quantity);
            Assert.Equal("Ada Lovelace", fuel.Customer);
            Assert.Equal(user.MandatorGuid, fuel.UserMandator);
            Assert.Equal("Test", fuel.Environment);

            var mixed = check.MixedTransactionsViews.Where(t => t.Customer == "Ada Lovelace" && t.UserMandator == user.MandatorGuid).ToList();
            Assert.Equal(new[] { "ActiveTransactionStatus", "Transaction", "Transaction" }, mixed.Select(t => t.TransactionType).OrderBy(t => t));

            var charge = check.ElectricalTransactionsViews.Single(t => t.UserId == user.Id);
            Assert.Equal(point.Guid, charge.ChargingPointGuid);
            Assert.Equal("AC", charge.Article);
            Assert.Equal(12m, charge.Quantity);
        }

        [Fact]
        public void ODataLikeQueryIncludeAndGroupByRunOnTheDatabase()
        {
            var db = new MPPAEntities();
            var user = Seed(db, out var terminal, out _);
            var check = new MPPAEntities();

            // $filter=StationGuid eq .. and TotalAmount gt 1&$orderby=StartDateTime desc&$skip=0&$top=5&$count=true
            var filtered = check.TransactionViews.Where(t => t.StationGuid == terminal.Station.Guid && t.TotalAmount > 1);
            Assert.Equal(1, filtered.Count());
            Assert.Equal("95", filtered.OrderByDescending(t => t.StartDateTime).Skip(0).Take(5).Single().ProductCode);

            var station = check.Stations.Include(s => s.Terminals).Single(s => s.Guid == terminal.Station.Guid);
            Assert.Equal(terminal.Guid, station.Terminals.Single().Guid);

            var perUser = check.Transactions.Where(t => t.UserId == user.Id).GroupBy(t => t.UserId)
                .Select(g => new { g.Key, Count = g.Count(), Energy = g.Sum(t => t.ConsumedEnergy) }).Single();
            Assert.Equal(2, perUser.Count);
            Assert.Equal(12m, perUser.Energy);
        }
    }
}
