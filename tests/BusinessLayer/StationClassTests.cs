using System;
using System.IO;
using System.Linq;
using com.selvenex.services.mppa.businessLayer.Models.BusinessLogic;
using com.selvenex.services.mppa.datamodel;
using Xunit;

namespace MPPA.Tests.BusinessLayer
{
    public class StationClassTests
    {
        [Fact]
        public void DistanceSearchListsTheStationsWithinRangeOnly()
        {
            // App.config: Range = 5000 (metres). 0.009 degrees of latitude are about 1 km.
            var db = new MPPAEntities();
            var mandatorGuid = Guid.NewGuid();
            foreach (var (name, lat) in new[] { ("near", 47.009m), ("edge", 47.04m), ("far", 47.09m) })
                db.Terminals.Add(new Terminal { Guid = Guid.NewGuid(), IsLoggedIn = true, Station = new Station { Guid = Guid.NewGuid(), Name = name, MandatorGuid = mandatorGuid, GPSLat = lat, GPSLong = 8m } });
            db.SaveChanges();

            var stations = new StationClass(new MPPAEntities()).GetDistanceForMobileApp(mandatorGuid, 47.0, 8.0);

            Assert.Equal(new[] { "edge", "near" }, stations.Select(s => s.Name).OrderBy(n => n));
        }

        [Fact]
        public void CsvImportCreatesTheStationsOfTheFile()
        {
            var db = new MPPAEntities();
            var mandator = db.Mandators.Add(new Mandator { Guid = Guid.NewGuid(), Name = "Import " + Guid.NewGuid(), IsStationsImport = true });
            db.SaveChanges();
            var id = Guid.NewGuid().ToString("N").Substring(0, 10);
            var file = Path.Combine(Path.GetTempPath(), id + ".csv");
            File.WriteAllLines(file, new[]
            {
                "CardAcceptorID,Number,Name,Street,PostCode,Town,Country,Lat,Long,Diesel,Shop,Wash,Toilet,Air",
                id + "-1,1,North,Main 1,8000,Zurich,CH,47.3769,8.5417,1,1,0,,0",
                id + "-2,2,South,Lake 2,6900,Lugano,CH,46.0037,8.9511,0,0,0,1,0",
            });

            new StationClass(new MPPAEntities()).UploadCsvStations(file, mandator.Guid);

            var check = new MPPAEntities();
            var stations = check.Stations.Where(s => s.CardAcceptorID.StartsWith(id)).OrderBy(s => s.CardAcceptorID).ToList();
            Assert.Equal(new[] { "North", "South" }, stations.Select(s => s.Name));
            Assert.Equal(new[] { "Zurich", "Lugano" }, stations.Select(s => s.Town));
            Assert.Equal(new decimal?[] { 47.3769m, 8.9511m }, new[] { stations[0].GPSLat, stations[1].GPSLong });
            Assert.All(stations, s => Assert.Equal(mandator.Guid, s.MandatorGuid));
            Assert.Equal("Diesel", stations[0].ArticleStationMappings.Single().ArticleName);
            Assert.Equal(new[] { "Shop" }, stations[0].ServiceStationMappings.Select(m => m.ServiceName));
            Assert.Equal(new[] { "Toilet" }, stations[1].ServiceStationMappings.Select(m => m.ServiceName));
            Assert.Null(check.Mandators.Find(mandator.Guid).IsStationsImport);
            Assert.False(File.Exists(file));
        }
    }
}
