// Stands in for the OCHP 1.4 SOAP services that the business layer's OCHP clients (com.selvenex.services.mppa.businessLayer/src/OCHPDirect, used by
// OCHPHelperClass) call: the clearing house (OCHP_14, OCHP_14live; SOAPAction http://ochp.e-clearing.net/service/<Op>),
// its OCHP-direct endpoint registry (OCHP_14direct) and an operator's OCHP-direct interface (Operator_OCHPdirect_02;
// SOAPAction http://ochp.eu/direct/0.2/<Op>). XmlSerializer message contracts in namespace http://ochp.eu/1.4: each
// answer is the request wrapper's name with Request replaced by Response. Listens on
// http://127.0.0.1:<MPPA_OCHP_PORT, default 8736>/ (any path) and keeps in memory
// what it is given, answering from it:
// - AddServiceEndpoints / GetServiceEndpoints: provider and operator endpoints, one per url.
// - UpdateRoamingAuthorisationList (per contractId) / GetRoamingAuthorisationList.
// - AddCDRs (a CdrId already known or missing is implausible) / GetCDRs (the CDRs with the asked status, default new) /
//   ConfirmCDRs (approved -> approved, declined -> rejected; result partly or not-found for unknown CdrIds).
// - UpdateStatus (OCHP-live, evse elements evseId/majorStatus/minorStatus) gives EVSE states; GetEvseStatus answers the
//   known ones among those asked.
// UpdateStatus and UpdateRoamingAuthorisationList are the inputs given from outside (the operators and providers of the
// clearing house); nothing in the project calls them.
// - SelectEvse: a known EVSE whose minorStatus is available gets a new directId and becomes reserved (unknown:
//   not-found, busy: invalid-id); ControlEvse start/change -> charging, end -> reserved; ReleaseEvse -> available and the
//   directId is forgotten (unknown directId: not-found).
// Run until killed: mono stubs/OCHPService/bin/OCHPService.exe
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SoapStandIn;

namespace OCHPService
{
    public static class Program
    {
        const string ClearingHouse = "http://ochp.e-clearing.net/service/";
        const string Direct = "http://ochp.eu/direct/0.2/";
        static readonly XNamespace Ns = "http://ochp.eu/1.4";
        static readonly List<XElement> endpoints = new List<XElement>();
        static readonly List<XElement> authorisations = new List<XElement>();
        static readonly List<XElement> cdrs = new List<XElement>();
        static readonly Dictionary<string, string[]> evses = new Dictionary<string, string[]>();
        static readonly Dictionary<string, string> selections = new Dictionary<string, string>();

        public static void Main()
        {
            var port = int.Parse(Environment.GetEnvironmentVariable("MPPA_OCHP_PORT") ?? "8736");
            var host = new SoapHost(port) { RawAnswers = true };
            host.On(Direct + "AddServiceEndpoints", AddServiceEndpoints);
            host.On(Direct + "GetServiceEndpoints", r => Answer(r, Result("ok"), endpoints.Where(e => e.Name.LocalName == "providerEndpointArray"), endpoints.Where(e => e.Name.LocalName == "operatorEndpointArray")));
            host.On(ClearingHouse + "UpdateRoamingAuthorisationList", UpdateAuthorisations);
            host.On(ClearingHouse + "GetRoamingAuthorisationList", r => Answer(r, Result("ok"), authorisations));
            host.On(ClearingHouse + "AddCDRs", AddCdrs);
            host.On(ClearingHouse + "GetCDRs", GetCdrs);
            host.On(ClearingHouse + "ConfirmCDRs", ConfirmCdrs);
            host.On(ClearingHouse + "UpdateStatus", UpdateStatus);
            host.On(Direct + "GetEvseStatus", GetEvseStatus);
            host.On(Direct + "SelectEvse", SelectEvse);
            host.On(Direct + "ControlEvse", ControlEvse);
            host.On(Direct + "ReleaseEvse", ReleaseEvse);
            Console.WriteLine("OCHP stand-in on http://127.0.0.1:" + port + "/ (ochp, ochp-direct, operator)");
            host.Run();
        }

        static XElement Answer(XElement request, params object[] content)
        {
            return new XElement(Ns + request.Name.LocalName.Replace("Request", "Response"), content);
        }

        static XElement Result(string code, string description = null)
        {
            return new XElement(Ns + "result", new XElement(Ns + "resultCode", new XElement(Ns + "resultCode", code)),
                description == null ? null : new XElement(Ns + "resultDescription", description));
        }

        static XElement Ttl(DateTime until)
        {
            return new XElement(Ns + "ttl", new XElement(Ns + "DateTime", until.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'")));
        }

        static string Child(XElement element, string name)
        {
            var child = element.Elements().FirstOrDefault(e => e.Name.LocalName == name);
            return child == null ? null : child.Value;
        }

        static object AddServiceEndpoints(XElement request)
        {
            foreach (var endpoint in request.Elements().Where(e => e.Name.LocalName == "providerEndpointArray" || e.Name.LocalName == "operatorEndpointArray").ToList())
            {
                endpoints.RemoveAll(e => e.Name == endpoint.Name && Child(e, "url") == Child(endpoint, "url"));
                endpoints.Add(endpoint);
            }
            return Answer(request, Result("ok"));
        }

        static object UpdateAuthorisations(XElement request)
        {
            foreach (var info in request.Elements(Ns + "roamingAuthorisationInfoArray").ToList())
            {
                authorisations.RemoveAll(a => Child(a, "contractId") == Child(info, "contractId"));
                authorisations.Add(info);
            }
            return Answer(request, Result("ok"));
        }

        static object AddCdrs(XElement request)
        {
            var implausible = new List<XElement>();
            foreach (var cdr in request.Elements(Ns + "cdrInfoArray").ToList())
            {
                var id = Child(cdr, "CdrId");
                if (string.IsNullOrEmpty(id) || cdrs.Any(c => Child(c, "CdrId") == id))
                    implausible.Add(new XElement(Ns + "implausibleCdrsArray", id));
                else
                    cdrs.Add(cdr);
            }
            return Answer(request, Result(implausible.Count == 0 ? "ok" : "partly"), implausible);
        }

        static string Status(XElement cdr)
        {
            var status = cdr.Element(Ns + "status");
            return status == null ? "new" : status.Value;
        }

        static object GetCdrs(XElement request)
        {
            var asked = request.Element(Ns + "cdrStatus") == null ? "new" : request.Element(Ns + "cdrStatus").Value;
            return Answer(request, Result("ok"), cdrs.Where(c => Status(c) == asked));
        }

        static object ConfirmCdrs(XElement request)
        {
            int given = 0, found = 0;
            foreach (var confirmation in request.Elements().Where(e => e.Name.LocalName == "approved" || e.Name.LocalName == "declined"))
            {
                given++;
                var cdr = cdrs.FirstOrDefault(c => Child(c, "CdrId") == Child(confirmation, "cdrId") && Child(c, "evseId") == Child(confirmation, "evseId"));
                if (cdr == null)
                    continue;
                found++;
                var status = new XElement(Ns + "status", new XElement(Ns + "CdrStatusType", confirmation.Name.LocalName == "approved" ? "approved" : "rejected"));
                if (cdr.Element(Ns + "status") == null)
                    cdr.Add(status);
                else
                    cdr.Element(Ns + "status").ReplaceWith(status);
            }
            return Answer(request, Result(found == given ? "ok" : found > 0 ? "partly" : "not-found"));
        }

        static object UpdateStatus(XElement request)
        {
            foreach (var evse in request.Elements(Ns + "evse"))
                evses[Child(evse, "evseId")] = new[] { Child(evse, "majorStatus"), Child(evse, "minorStatus") };
            return Answer(request, Result("ok"));
        }

        static object GetEvseStatus(XElement request)
        {
            var asked = request.Elements(Ns + "requestedEvseId").Select(e => e.Value).ToList();
            return Answer(request, evses.Where(e => asked.Count == 0 || asked.Contains(e.Key)).Select(e =>
                new XElement(Ns + "evse", new XElement(Ns + "evseId", e.Key), new XElement(Ns + "majorStatus", e.Value[0]), new XElement(Ns + "minorStatus", e.Value[1]))));
        }

        static object SelectEvse(XElement request)
        {
            var evseId = Child(request, "evseId");
            if (!evses.ContainsKey(evseId))
                return Answer(request, Result("not-found", "Unknown EVSE " + evseId));
            if (evses[evseId][1] != "available")
                return Answer(request, Result("invalid-id", "EVSE " + evseId + " is " + evses[evseId][1]));
            var directId = Guid.NewGuid().ToString();
            selections[directId] = evseId;
            evses[evseId] = new[] { "not-available", "reserved" };
            var reserveUntil = Child(request, "reserveUntil");
            var until = string.IsNullOrEmpty(reserveUntil) ? DateTime.UtcNow.AddMinutes(15) : DateTime.Parse(reserveUntil).ToUniversalTime();
            return Answer(request, Result("ok"), new XElement(Ns + "directId", directId), Ttl(until));
        }

        static object ControlEvse(XElement request)
        {
            var directId = Child(request, "directId");
            if (directId == null || !selections.ContainsKey(directId))
                return Answer(request, Result("not-found", "Unknown directId " + directId), new XElement(Ns + "directId", directId));
            var operation = request.Element(Ns + "operation").Value;
            evses[selections[directId]] = new[] { "not-available", operation == "end" ? "reserved" : "charging" };
            return Answer(request, Result("ok"), new XElement(Ns + "directId", directId), Ttl(DateTime.UtcNow.AddMinutes(15)));
        }

        static object ReleaseEvse(XElement request)
        {
            var directId = Child(request, "directId");
            if (directId == null || !selections.ContainsKey(directId))
                return Answer(request, Result("not-found", "Unknown directId " + directId), new XElement(Ns + "directId", directId));
            evses[selections[directId]] = new[] { "available", "available" };
            selections.Remove(directId);
            return Answer(request, Result("ok"), new XElement(Ns + "directId", directId), Ttl(DateTime.UtcNow));
        }
    }
}
