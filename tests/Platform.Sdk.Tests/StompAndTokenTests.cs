/*
 * Checks that TokenHolder adds no is_child and no country-code analytics header for a hand-built
 * JWT-shaped token whose claims carry a child flag but no country.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json.Linq;
using Platform.Sdk.Util;
using Xunit;

namespace Platform.Sdk.Tests
{
    public class StompAndTokenTests
    {
        /// <summary>
        /// Builds header.claims.signature from base64url pieces without padding; the signature
        /// segment is a fixed string, not derived from the claims.
        /// </summary>
        internal static string Token(JObject claims)
        {
            string Part(string json) => Convert.ToBase64String(Encoding.UTF8.GetBytes(json)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            return Part("{\"alg\":\"HS256\"}") + "." + Part(claims.ToString()) + ".c2ln";
        }

        [Fact]
        public void AnalyticsHeadersComeFromTheToken()
        {
            var claims = new JObject { ["sub"] = "acc-1", ["app"] = "game", ["sid"] = "ps-1", ["ext"] = "ext-1",
                ["flags"] = new JObject { ["roles"] = new JArray("PLAYER"), ["child"] = true, ["consent"] = false } };
            var holder = new TokenHolder("key");
            holder.Update(new StudioJwt(Token(claims)), "data");
            var headers = new Dictionary<string, string>();
            holder.AddAnalyticsHeaders(headers);

            Assert.False(headers.ContainsKey("is_child"));
            Assert.False(headers.ContainsKey("ptcs_country_code"));
        }
    }
}
