/*
 * Tests the live session: connecting, server time, session fields reaching the server, token
 * refresh, pings in both serialization formats, pushed global messages, and reconnecting across
 * two ports with redelivery. Until is the polling helper that these tests and the game tests use
 * when no single message can be awaited. Seen reads the server's record of an account from its
 * stub endpoint.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Platform.Sdk.Models.WebSocket;
using Xunit;

namespace Platform.Sdk.Tests
{
    [Collection("platform")]
    public class LiveSessionTests
    {
        private readonly PlatformFixture _platform;

        public LiveSessionTests(PlatformFixture platform)
        {
            _platform = platform;
        }

        /// <summary>
        /// Checks the condition every 50 ms and throws a TimeoutException naming what was awaited
        /// once the deadline (15 seconds by default) passes. A condition that is already true
        /// returns at once without delay.
        /// </summary>
        internal static async Task Until(Func<bool> condition, string what, int seconds = 15)
        {
            var deadline = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.UtcNow > deadline) throw new TimeoutException("waited for " + what);
                await Task.Delay(50);
            }
        }

        private async Task<JObject> Seen(Client client) => await _platform.Stub("/stub/accounts/" + client.AccountId);

        [Fact]
        public async Task ConnectStartsTheSessionAndMakesServerTimeAvailable()
        {
            // The device info and the sku_id field are expected back in the server's SessionFields
            // under device_id, device_type, os_platform and sku_id.
            var client = _platform.Builder().WithDeviceInfo("device-1", "IOS", "ios-17").WithSessionField("sku_id", "sku-9")
                .Create(Guid.NewGuid().ToString());
            var statuses = new ConcurrentQueue<NetworkStatus>();
            var serverTime = false;
            // The handlers are attached before Register and Connect, so neither the Connected
            // status nor the server-time event can be missed.
            client.OnNetworkStatusChange += statuses.Enqueue;
            client.OnServerTimeAvailable += () => serverTime = true;
            var token = await client.Register();
            await client.Connect();

            Assert.True(client.IsConnected);
            Assert.Contains(NetworkStatus.Connected, statuses);
            await Until(() => serverTime, "server time");
            // Server time must lie within five seconds of the local UTC clock.
            Assert.InRange(client.ServerTime.Value, DateTime.UtcNow.AddSeconds(-5), DateTime.UtcNow.AddSeconds(5));
            JObject seen = null;
            // The lambda keeps the last fetched record in seen, so the assertions below read the
            // record that first showed session fields.
            await Until(() => (seen = Seen(client).Result)["SessionFields"].HasValues, "session start");
            Assert.Equal("device-1", (string) seen["SessionFields"]["device_id"]);
            Assert.Equal("IOS", (string) seen["SessionFields"]["device_type"]);
            Assert.Equal("ios-17", (string) seen["SessionFields"]["os_platform"]);
            Assert.Equal("sku-9", (string) seen["SessionFields"]["sku_id"]);
            Assert.Equal(token.AccountData, (string) seen["SessionAccountData"]);

            // signing in again while connected refreshes the session's token
            await client.Register();
            await Until(() => (int) Seen(client).Result["Refreshes"] == 1, "refresh");
            await client.Disconnect();
        }

        [Fact]
        public async Task ConnectThatFailsAtOnceThrowsTheOpensOwnError()
        {
            var client = await _platform.Registered();
            // A port that is not a number fails inside Connect, and the test expects that
            // FormatException itself rather than a wrapper.
            client.SelectWebsocketServicePort("not-a-port");
            await Assert.ThrowsAsync<FormatException>(() => client.Connect());
        }

        [Theory]
        [InlineData(SerializationFormat.FlatBuffers)]
        [InlineData(SerializationFormat.Json)]
        public async Task PingComesBackWithItsMessage(SerializationFormat format)
        {
            var client = await _platform.Registered(format);
            var pong = PlatformFixture.Next<PingPayload>(client);
            await client.Connect();
            client.Send(Commands.Ping, new PingPayload("hello " + format));

            Assert.Equal("hello " + format, (await pong).message);
            await client.Disconnect();
        }

        [Fact]
        public async Task PushedGlobalMessageReachesTheHandler()
        {
            var client = await _platform.Registered();
            var received = PlatformFixture.Next<GlobalMessage>(client);
            await client.Connect();
            // Posting raw JSON to the global stub makes the server push it, and messageType and
            // payload arrive as separate fields.
            var text = "{\"messageType\":\"maintenance\",\"payload\":\"at noon\"}";
            using (var http = new HttpClient())
            {
                (await http.PostAsync(_platform.Url + "/stub/global", new StringContent(text))).EnsureSuccessStatusCode();
            }

            var message = await received;
            Assert.Equal(("maintenance", "at noon"), (message.messageType, message.payload));
            await client.Disconnect();
        }

        [Fact]
        public async Task ReconnectGoesToTheNextPortAndDeliversWhatWasSentWhileDown()
        {
            var client = await _platform.Registered();
            var statuses = new ConcurrentQueue<NetworkStatus>();
            client.OnNetworkStatusChange += statuses.Enqueue;
            var pongs = new ConcurrentQueue<string>();
            client.AddHandler<PingPayload>(ping => pongs.Enqueue(ping.message));
            // The initial connect uses Port, the first reconnect uses SecondPort and the second
            // reconnect wraps back to Port, matching the port list read from the server's record.
            client.RoundRobinWebsocketServicePorts(_platform.Port.ToString(), _platform.SecondPort.ToString());
            await client.Connect();
            // a disconnect is simulated once the session is quiet: after a ping's answer
            client.Send(Commands.Ping, new PingPayload("before"));
            await Until(() => pongs.Contains("before"), "first pong");

            client.SimulateDisconnect();
            await Until(() => !client.IsConnected, "disconnect");
            // This ping is sent while disconnected, held, and delivered after the reconnect, so
            // its pong still arrives.
            client.Send(Commands.Ping, new PingPayload("while down"));
            await Until(() => pongs.Contains("while down"), "redelivery");
            Assert.True(client.IsConnected);

            // the receipt emptied the outgoing queue: another reconnect sends nothing again
            client.SimulateDisconnect();
            await Until(() => !client.IsConnected, "second disconnect");
            await Until(() => client.IsConnected, "second reconnect");
            // The pause gives any repeated send time to show up, and the exact list then shows
            // that no ping was delivered twice.
            await Task.Delay(500);
            Assert.Equal(new[] { "before", "while down" }, pongs);
            var ports = (await Seen(client))["WebsocketPorts"].Values<int>().ToArray();
            Assert.Equal(new[] { _platform.Port, _platform.SecondPort, _platform.Port }, ports);

            await client.Disconnect();
            Assert.False(client.IsConnected);
            // Disconnect ends in Closed, and Reconnecting must appear somewhere after the first
            // Connected.
            Assert.Equal(NetworkStatus.Closed, statuses.Last());
            Assert.Contains(NetworkStatus.Reconnecting, statuses.SkipWhile(s => s != NetworkStatus.Connected));
        }
    }
}
