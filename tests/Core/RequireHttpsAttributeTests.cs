/*
 * Checks that RequireHttpsAttribute's authorization step refuses a plain-HTTP request with 403 and
 * the reason phrase "HTTPS Required". It also checks that the attribute leaves the response unset
 * for the same request over HTTPS.
 */
using System.Net;
using System.Net.Http;
using System.Web.Http.Controllers;
using com.selvenex.services.mppa.core.Attributes;
using Xunit;

namespace MPPA.Tests.Core
{
    public class RequireHttpsAttributeTests
    {
        /// <summary>
        /// Builds a context holding only a GET request for url and an empty action descriptor; the
        /// test reads its Response after OnAuthorization.
        /// </summary>
        private static HttpActionContext Context(string url)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, url);
            return new HttpActionContext(new HttpControllerContext { Request = request }, new ReflectedHttpActionDescriptor());
        }

        [Fact]
        public void RefusesHttpAndLetsHttpsThrough()
        {
            var attribute = new RequireHttpsAttribute();
            var plain = Context("http://127.0.0.1/api/Currency/Get");
            attribute.OnAuthorization(plain);
            Assert.Equal(HttpStatusCode.Forbidden, plain.Response.StatusCode);
            Assert.Equal("HTTPS Required", plain.Response.ReasonPhrase);

            var secure = Context("https://127.0.0.1/api/Currency/Get");
            attribute.OnAuthorization(secure);
            // Null here means the attribute wrote no answer, so the request would go on.
            Assert.Null(secure.Response);
        }
    }
}
