// Stands in for Microsoft.Owin.Security's AuthenticationTicket, AuthenticationProperties and
// ISecureDataFormat<T> (package Microsoft.Owin.Security): the members the Web API uses.
using System;
using System.Security.Claims;

namespace Microsoft.Owin.Security
{
    /// <summary>
    /// Only two times, as plain properties; the library's class keeps them as strings in
    /// Dictionary.
    /// </summary>
    public class AuthenticationProperties
    {
        public DateTimeOffset? IssuedUtc { get; set; }
        public DateTimeOffset? ExpiresUtc { get; set; }
    }

    public class AuthenticationTicket
    {
        public AuthenticationTicket(ClaimsIdentity identity, AuthenticationProperties properties)
        {
            Identity = identity;
            Properties = properties ?? new AuthenticationProperties();
        }

        public ClaimsIdentity Identity { get; private set; }
        public AuthenticationProperties Properties { get; private set; }
    }

    public interface ISecureDataFormat<TData>
    {
        string Protect(TData data);
        TData Unprotect(string protectedText);
    }
}
