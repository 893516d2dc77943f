// Stands in for Microsoft.Owin.Security.OAuth's OAuthBearerAuthenticationOptions and OAuthDefaults
// (package Microsoft.Owin.Security.OAuth): the token format the bearer tokens are made and read with.
namespace Microsoft.Owin.Security.OAuth
{
    public class OAuthBearerAuthenticationOptions
    {
        public ISecureDataFormat<AuthenticationTicket> AccessTokenFormat { get; set; }
    }

    public static class OAuthDefaults
    {
        public const string AuthenticationType = "Bearer";
    }
}
