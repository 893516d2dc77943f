// Shared host for the WCF stand-ins in stubs/ (card import, MPPA core server, charging, OCHP): stands in for a
// WCF ServiceHost with basicHttpBinding. An HttpListener on http://127.0.0.1:<port>/ takes POSTed SOAP 1.1
// requests, hands the body element to the handler registered for the SOAPAction header and answers a SOAP envelope.
// Mono's WCF client sends a Task-based operation (FooAsync) with Foo's action but the body element FooAsync and
// expects FooAsyncResponse, the sync form Foo/FooResponse/FooResult: so the answer is named after the request's own
// element (+ "Response", holding + "Result"), in that element's namespace. Mono reads a FooAsyncResult as the Task
// object itself (a value in it fails to deserialize, an empty one gives a Task that never ends), so FooAsyncResponse
// carries no Result: the handler still runs and Mono's FooAsync returns null at once.
// With RawAnswers set (XmlSerializer message-contract services such as OCHP, whose reply wrapper is not named after
// the request element), the handler's XElement is the whole answer element instead.
// Requests are served one at a time, so handlers need no locks.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace SoapStandIn
{
    public class SoapHost
    {
        static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        readonly Dictionary<string, Func<XElement, object>> handlers = new Dictionary<string, Func<XElement, object>>();
        readonly HttpListener listener = new HttpListener();
        public bool RawAnswers;

        public SoapHost(int port)
        {
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        // action: the full SOAPAction, or only its last segment (the operation name). The handler's value becomes
        // the content of the Result element (a bool, number, string, XElement(s)); null gives a Response with no Result.
        public void On(string action, Func<XElement, object> handler)
        {
            handlers[action] = handler;
        }

        public void Run()
        {
            listener.Start();
            while (true)
            {
                var context = listener.GetContext();
                XElement answer;
                try
                {
                    var action = (context.Request.Headers["SOAPAction"] ?? "").Trim('"');
                    Func<XElement, object> handler;
                    if (!handlers.TryGetValue(action, out handler) && !handlers.TryGetValue(action.Substring(action.LastIndexOf('/') + 1), out handler))
                        throw new InvalidOperationException("No operation for SOAPAction '" + action + "'");
                    var request = XDocument.Load(context.Request.InputStream).Root.Element(Soap + "Body").Elements().First();
                    var result = handler(request);
                    var name = request.Name.Namespace + (request.Name.LocalName + "Response");
                    answer = RawAnswers ? (XElement)result : new XElement(name, result == null || request.Name.LocalName.EndsWith("Async") ? null : new XElement(request.Name.Namespace + (request.Name.LocalName + "Result"), result));
                    context.Response.StatusCode = 200;
                }
                catch (Exception e)
                {
                    answer = new XElement(Soap + "Fault", new XElement("faultcode", "s:Server"), new XElement("faultstring", e.Message));
                    context.Response.StatusCode = 500;
                }
                var body = Encoding.UTF8.GetBytes(new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "s", Soap), new XElement(Soap + "Body", answer)).ToString(SaveOptions.DisableFormatting));
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }
    }
}
