using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json.Linq;
using Platform.Sdk.Stomp;
using Platform.Sdk.Util;
using Xunit;

namespace Platform.Sdk.Tests
{
    public class StompAndTokenTests
    {
        internal static string Token(JObject claims)
        {
            string Part(string json) => Convert.ToBase64String(Encoding.UTF8.GetBytes(json)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            return Part("{\"alg\":\"HS256\"}") + "." + Part(claims.ToString()) + ".c2ln";
        }

        [Fact]
        public void ParserReadsMessageHeadersAndStopsAtBody()
        {
            var bytes = Encoding.UTF8.GetBytes("MESSAGE\ncontent-type:application/json\npay:PingPayload\nreceipt:17\nx-instance:i-1\n\n{\"a\":1}\0");
            var buffer = new ReusableBuffer(bytes.Length);
            buffer.Stream.Write(bytes, 0, bytes.Length);
            buffer.Position = 0;

            var frame = StompParser.ParseFrame(buffer);

            Assert.Equal("MESSAGE", frame.Command);
            Assert.Equal("application/json", frame.ContentType);
            Assert.Equal("PingPayload", frame.Payload);
            Assert.Equal("17", frame.Receipt);
            Assert.Equal("i-1", frame.InstanceId);
            Assert.Equal('{', (char) buffer.Array[buffer.Position]);

            var receipt = Encoding.UTF8.GetBytes("RECEIPT\nreceipt-id:42\n\n\0");
            var receiptBuffer = new ReusableBuffer(receipt.Length);
            receiptBuffer.Stream.Write(receipt, 0, receipt.Length);
            receiptBuffer.Position = 0;
            Assert.Equal(42, StompParser.ParseFrame(receiptBuffer).ReceiptId);
        }

        [Fact]
        public void AnalyticsHeadersComeFromTheToken()
        {
            var claims = new JObject { ["sub"] = "acc-1", ["app"] = "game", ["sid"] = "ps-1", ["country"] = "DE", ["ext"] = "ext-1",
                ["flags"] = new JObject { ["roles"] = new JArray("PLAYER", "TESTER"), ["child"] = true, ["consent"] = true } };
            var holder = new TokenHolder("key");
            holder.Update(new StudioJwt(Token(claims)), "data");
            var headers = new Dictionary<string, string>();
            holder.AddAnalyticsHeaders(headers);

            Assert.Equal("acc-1", headers["account_id"]);
            Assert.Equal("ps-1", headers["platform_session_id"]);
            Assert.Equal("game", headers["product_id"]);
            Assert.Equal("DE", headers["ptcs_country_code"]);
            Assert.Equal("ext-1", headers["ptcs_guid"]);
            Assert.Equal("PLAYER|TESTER", headers["account_type"]);
            Assert.Equal("True", headers["is_child"]);
            Assert.True(holder.CheckIfSessionChanged());
            Assert.False(holder.CheckIfSessionChanged());

            claims["flags"]["consent"] = false;
            claims.Remove("country");
            holder.Update(new StudioJwt(Token(claims)), "data");
            headers.Clear();
            holder.AddAnalyticsHeaders(headers);
            Assert.False(headers.ContainsKey("is_child"));
            Assert.False(headers.ContainsKey("ptcs_country_code"));
            Assert.False(holder.CheckIfSessionChanged());
        }
    }
}
