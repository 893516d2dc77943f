// Stands in for Microsoft.Owin's IOwinContext/OwinContext (package Microsoft.Owin) and the
// HttpRequestMessage.GetOwinContext() extension (package Microsoft.AspNet.WebApi.Owin). There is no
// OWIN pipeline here: GetOwinContext makes one context per request, kept in the request's properties,
// and runs on it what PerRequest holds (where the OWIN middleware registered by
// CreatePerOwinContext would have put its per-request objects).
using System;
using System.Collections.Generic;
using Microsoft.Owin;

namespace Microsoft.Owin
{
    public interface IOwinContext
    {
        T Get<T>(string key);
        IOwinContext Set<T>(string key, T value);
    }

    public class OwinContext : IOwinContext
    {
        public static readonly List<Action<IOwinContext>> PerRequest = new List<Action<IOwinContext>>();

        private readonly Dictionary<string, object> _environment = new Dictionary<string, object>();

        public T Get<T>(string key)
        {
            object value;
            return _environment.TryGetValue(key, out value) ? (T)value : default(T);
        }

        public IOwinContext Set<T>(string key, T value)
        {
            _environment[key] = value;
            return this;
        }
    }
}

namespace System.Net.Http
{
    public static class OwinHttpRequestMessageExtensions
    {
        private const string OwinContextKey = "MS_OwinContext";

        public static IOwinContext GetOwinContext(this HttpRequestMessage request)
        {
            object context;
            if (!request.Properties.TryGetValue(OwinContextKey, out context))
            {
                var owinContext = new OwinContext();
                request.Properties[OwinContextKey] = owinContext;
                foreach (Action<IOwinContext> create in OwinContext.PerRequest)
                {
                    create(owinContext);
                }
                context = owinContext;
            }
            return (IOwinContext)context;
        }
    }
}
