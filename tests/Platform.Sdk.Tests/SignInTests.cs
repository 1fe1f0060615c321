/*
 * Tests signing in over REST without a live session: registering by client id, logging in and
 * linking with seed-user tokens, region and service-group routing, retries, and the JSON format.
 * Failures are checked in both ways the client reports them: a failure callback makes the call
 * return null, while Login without one throws PlatformException.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Platform.Sdk.Models;
using Xunit;

namespace Platform.Sdk.Tests
{
    [Collection("platform")]
    public class SignInTests
    {
        private readonly PlatformFixture _platform;

        public SignInTests(PlatformFixture platform)
        {
            _platform = platform;
        }

        [Fact]
        public async Task RegisterGivesTheSameAccountForTheSameClientId()
        {
            var clientId = Guid.NewGuid().ToString();
            var first = _platform.Builder().Create(clientId);
            // AccountId throws until a sign-in has completed.
            Assert.Throws<InvalidOperationException>(() => first.AccountId);
            await first.Register();
            // A second client with the same client id registers into the same account.
            var second = _platform.Builder().Create(clientId);
            await second.Register();

            Assert.Equal(first.AccountId, second.AccountId);
            Assert.Equal("quickstart-game", first.App);
            // After a plain registration, the headers carry the account id and product id but no
            // ptcs_guid.
            var headers = new Dictionary<string, string>();
            first.AddAnalyticsHeaders(headers);
            Assert.Equal(first.AccountId, headers["account_id"]);
            Assert.Equal("quickstart-game", headers["product_id"]);
            Assert.False(headers.ContainsKey("ptcs_guid"));
        }

        [Fact]
        public async Task LoginWithASeedUserOrFailsForAnUnknownToken()
        {
            var client = _platform.Builder().Create("login-" + Guid.NewGuid());
            await client.Login("token-alice", "PTOK");
            var headers = new Dictionary<string, string>();
            client.AddAnalyticsHeaders(headers);
            // A seed-user login adds the country, the external id, the account types joined by a
            // bar, and is_child as the text "False".
            Assert.Equal("DE", headers["ptcs_country_code"]);
            Assert.Equal("ext-alice", headers["ptcs_guid"]);
            Assert.Equal("PLAYER|TESTER", headers["account_type"]);
            Assert.Equal("False", headers["is_child"]);

            ErrorResponse error = null;
            // The same unknown token is reported through the callback with a null result, and is
            // thrown as a PlatformException when there is no callback.
            Assert.Null(await client.Login("token-nobody", "PTOK", e => error = e));
            Assert.Equal(ErrorCodes.AccountAuthenticationFailed, error.FirstError.code);
            var thrown = await Assert.ThrowsAsync<PlatformException>(() => client.Login("token-nobody", "PTOK"));
            Assert.Equal(ErrorCodes.AccountAuthenticationFailed, thrown.Error.FirstError.code);
        }

        [Fact]
        public async Task AuthenticateLinksTheExternalUser()
        {
            var client = await _platform.Registered();
            var accountId = client.AccountId;
            // Authenticate keeps the account id and records the external id, and a later Login
            // with that token from another client id reaches the same account.
            await client.Authenticate("token-carol", "PTOK");

            Assert.Equal(accountId, client.AccountId);
            var seen = await _platform.Stub("/stub/accounts/" + accountId);
            Assert.Equal("ext-carol", (string) seen["ExternalId"]);
            var other = _platform.Builder().Create("other-" + Guid.NewGuid());
            await other.Login("token-carol", "PTOK");
            Assert.Equal(accountId, other.AccountId);
        }

        [Fact]
        public async Task RoutingSetsRegionAndServiceGroupOrRefusesAWrongKey()
        {
            var client = _platform.Builder().Create(Guid.NewGuid().ToString());
            // The region is unknown before routing; registration sets it along with the service
            // group, which the server also records.
            Assert.Null(client.CurrentRegion);
            await client.Register();
            Assert.Equal("local-1", client.CurrentRegion);
            Assert.Equal("blue", client.ServiceGroup);
            var seen = await _platform.Stub("/stub/accounts/" + client.AccountId);
            Assert.Equal("blue", (string) seen["LastServiceGroup"]);

            ErrorResponse error = null;
            // A wrong access key is refused with KeyError.
            var wrongKey = _platform.Builder().WithAccessKey("wrong").Create(Guid.NewGuid().ToString());
            Assert.Null(await wrongKey.Register(e => error = e));
            Assert.Equal(ErrorCodes.KeyError, error.FirstError.code);
        }

        [Fact]
        public async Task ServiceGroupOverrideReachesThePlatform()
        {
            var client = _platform.Builder().WithServiceGroupOverride("green").Create(Guid.NewGuid().ToString());
            await client.Register();
            var seen = await _platform.Stub("/stub/accounts/" + client.AccountId);
            Assert.Equal("green", (string) seen["LastServiceGroup"]);
        }

        [Fact]
        public async Task UnavailableIsRetriedAndANetworkFailureReported()
        {
            // After the unavailable stub is armed, Register is still expected to return a result,
            // using the builder's 50 ms retry delay and five-second retry timeout.
            await _platform.Stub("/stub/unavailable/1", HttpMethod.Post);
            var client = _platform.Builder().Create(Guid.NewGuid().ToString());
            Assert.NotNull(await client.Register());

            // A port that was found free and then released serves as the stage. One retry at 10 ms
            // keeps the failure short, and it is reported as NetworkExceptionError.
            var closed = "http://127.0.0.1:" + PlatformFixture.FreePort();
            var offline = _platform.Builder().WithStage(new Stage(closed, closed))
                .WithHttpRestSettings(new HttpRestSettings { MaxHttpRetries = 1, HttpRetryDelay = TimeSpan.FromMilliseconds(10) })
                .Create("offline");
            ErrorResponse error = null;
            await offline.Register(e => error = e);
            Assert.Equal(ErrorCodes.NetworkExceptionError, error.FirstError.code);
        }

        [Fact]
        public async Task JsonFormatSignsIn()
        {
            // Runs the same sign-in path with JSON serialization, where authenticating as another
            // seed user gives the country US.
            var client = _platform.Builder(SerializationFormat.Json).Create(Guid.NewGuid().ToString());
            await client.Register();
            await client.Authenticate("token-bob", "PTOK");
            var headers = new Dictionary<string, string>();
            client.AddAnalyticsHeaders(headers);
            Assert.Equal("US", headers["ptcs_country_code"]);
            Assert.Equal("local-1", client.CurrentRegion);
            ErrorResponse error = null;
            await client.Login("token-nobody", "PTOK", e => error = e);
            Assert.Equal(ErrorCodes.AccountAuthenticationFailed, error.FirstError.code);
        }
    }
}
