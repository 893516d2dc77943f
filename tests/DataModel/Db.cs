using System;
using com.selvenex.services.mppa.datamodel;

namespace MPPA.Tests.DataModel
{
    /// <summary>Rows the data-model tests build on, each with fresh keys (database from scripts/db.sh).</summary>
    internal static class Db
    {
        public static AspNetUser User(MPPAEntities db)
        {
            var id = Guid.NewGuid().ToString();
            return db.AspNetUsers.Add(new AspNetUser { Id = id, UserName = id, FirstName = "Ada", LastName = "Lovelace", MandatorGuid = Guid.NewGuid(), IsPSP = true });
        }

        public static Terminal Terminal(MPPAEntities db, string stationName)
        {
            var station = db.Stations.Add(new Station { Guid = Guid.NewGuid(), Name = stationName, MandatorGuid = Guid.NewGuid() });
            return db.Terminals.Add(new Terminal { Guid = Guid.NewGuid(), Station = station, EnviromentInUse = "Test" });
        }
    }
}
