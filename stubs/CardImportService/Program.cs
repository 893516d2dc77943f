// Stands in for the card-import WCF service (contract ICardImportService, basicHttpBinding) that the Web API's
// CardImportServiceClient calls after a mandator or a mandator's functions change. Listens on
// http://127.0.0.1:<MPPA_CARDIMPORT_PORT, default 8732>/CardImportService. It keeps what it was told: every call
// (sync or async form) is appended as "<UTC time>\t<operation>" to calls.log in MPPA_CARDIMPORT_DIR (default
// <temp>/mppa/cardimport); each update answers true once noted, and checkIfRunning answers
// true while it runs. Run until killed: mono stubs/CardImportService/bin/CardImportService.exe
using System;
using System.IO;
using SoapStandIn;

namespace CardImportService
{
    public static class Program
    {
        const string Contract = "http://tempuri.org/ICardImportService/";

        public static void Main()
        {
            var port = int.Parse(Environment.GetEnvironmentVariable("MPPA_CARDIMPORT_PORT") ?? "8732");
            var folder = Environment.GetEnvironmentVariable("MPPA_CARDIMPORT_DIR") ?? Path.Combine(Path.GetTempPath(), "mppa", "cardimport");
            Directory.CreateDirectory(folder);
            var host = new SoapHost(port);
            foreach (var operation in new[] { "UpdateCardImportFileWatchers", "UpdateAssignUserTimers", "checkIfRunning" })
            {
                var name = operation;
                host.On(Contract + name, request =>
                {
                    File.AppendAllText(Path.Combine(folder, "calls.log"), DateTime.UtcNow.ToString("o") + "\t" + name + "\n");
                    return true;
                });
            }
            Console.WriteLine("CardImportService stand-in on http://127.0.0.1:" + port + "/CardImportService, calls in " + folder);
            host.Run();
        }
    }
}
