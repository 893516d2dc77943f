// Stands in for Microsoft.Owin.Security.DataHandler.TicketDataFormat (package Microsoft.Owin.Security),
// which protects tickets through the host's data protector. Here a ticket (a random salt, as that
// protector makes each token of the same ticket differ; authentication type, claims, issued and
// expiry dates) is written to bytes and signed with HMAC-SHA256 under the key
// given; the token is that payload and its signature in URL-safe base64 without padding, so it holds
// no '=', ',' or ';' and can travel in a cookie. Unprotect gives null for a token that is altered,
// malformed or past its expiry.
using System;
using System.IO;
using System.Linq;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;

namespace Microsoft.Owin.Security.DataHandler
{
    public class TicketDataFormat : ISecureDataFormat<AuthenticationTicket>
    {
        private const int MacLength = 32;
        private readonly byte[] _key;

        public TicketDataFormat(string signingKey)
        {
            _key = Encoding.UTF8.GetBytes(signingKey);
        }

        public string Protect(AuthenticationTicket data)
        {
            byte[] payload;
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            using (var random = RandomNumberGenerator.Create())
            {
                var salt = new byte[16];
                random.GetBytes(salt);
                writer.Write(salt);
                writer.Write(data.Identity.AuthenticationType ?? string.Empty);
                writer.Write(data.Properties.IssuedUtc.HasValue ? data.Properties.IssuedUtc.Value.UtcTicks : -1L);
                writer.Write(data.Properties.ExpiresUtc.HasValue ? data.Properties.ExpiresUtc.Value.UtcTicks : -1L);
                writer.Write(data.Identity.Claims.Count());
                foreach (Claim claim in data.Identity.Claims)
                {
                    writer.Write(claim.Type);
                    writer.Write(claim.Value);
                }
                writer.Flush();
                payload = stream.ToArray();
            }
            return Base64UrlEncode(payload.Concat(Sign(payload)).ToArray());
        }

        public AuthenticationTicket Unprotect(string protectedText)
        {
            try
            {
                byte[] token = Base64UrlDecode(protectedText);
                if (token.Length <= MacLength) return null;
                byte[] payload = token.Take(token.Length - MacLength).ToArray();
                byte[] mac = token.Skip(token.Length - MacLength).ToArray();
                byte[] expected = Sign(payload);
                int difference = 0;
                for (int i = 0; i < MacLength; i++) difference |= mac[i] ^ expected[i];
                if (difference != 0) return null;

                using (var reader = new BinaryReader(new MemoryStream(payload)))
                {
                    reader.ReadBytes(16);
                    var identity = new ClaimsIdentity(reader.ReadString());
                    long issued = reader.ReadInt64();
                    long expires = reader.ReadInt64();
                    int count = reader.ReadInt32();
                    for (int i = 0; i < count; i++)
                    {
                        identity.AddClaim(new Claim(reader.ReadString(), reader.ReadString()));
                    }
                    var properties = new AuthenticationProperties
                    {
                        IssuedUtc = issued < 0 ? (DateTimeOffset?)null : new DateTimeOffset(issued, TimeSpan.Zero),
                        ExpiresUtc = expires < 0 ? (DateTimeOffset?)null : new DateTimeOffset(expires, TimeSpan.Zero)
                    };
                    if (properties.ExpiresUtc.HasValue && properties.ExpiresUtc.Value <= DateTimeOffset.UtcNow) return null;
                    return new AuthenticationTicket(identity, properties);
                }
            }
            catch (FormatException)
            {
                return null;
            }
            catch (EndOfStreamException)
            {
                return null;
            }
        }

        private byte[] Sign(byte[] payload)
        {
            using (var hmac = new HMACSHA256(_key))
            {
                return hmac.ComputeHash(payload);
            }
        }

        private static string Base64UrlEncode(byte[] bytes)
        {
            return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        private static byte[] Base64UrlDecode(string text)
        {
            string base64 = text.Replace('-', '+').Replace('_', '/');
            return Convert.FromBase64String(base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '='));
        }
    }
}
