// Part of the STAND-IN for the platform's servers (see Program.cs): routing and sign-in.
using Newtonsoft.Json.Linq;
using com.daldedor.studio.contracts.client_account;
using com.daldedor.studio.contracts.client_routing;

namespace PlatformServer;

public static class Accounts
{
    public static void Map(WebApplication app, Platform platform)
    {
        platform.Api<QueryRouteRequestT>(app, "/routing/v1/external/query/route", (call, request) =>
        {
            if (request?.ClientTypeAccessKey != platform.AccessKey) throw new ApiError(10104, "unknown access key", 403);
            return new QueryRouteResponseT { Route = platform.Region, ServiceGroup = platform.ServiceGroup };
        }, signedIn: false);

        // the same client id gets the same account again
        platform.Api<RegisterRequestT>(app, "/account/v1/external/register", (call, request) =>
        {
            if (request.ClientTypeAccessKey != platform.AccessKey) throw new ApiError(10104, "unknown access key", 403);
            if (string.IsNullOrEmpty(request.ClientID)) throw new ApiError(10003, "no client id");
            var account = platform.Accounts.Values.FirstOrDefault(a => a.ClientId == request.ClientID)
                          ?? NewAccount(platform, a => a.ClientId = request.ClientID);
            return SignIn(call, account, newSession: true);
        }, signedIn: false);

        // an external user's auth token signs in the account linked to that user
        platform.Api<LoginRequestT>(app, "/account/v1/external/login", (call, request) =>
        {
            if (request.ClientTypeAccessKey != platform.AccessKey) throw new ApiError(10104, "unknown access key", 403);
            var user = ExternalUserOf(platform, request.AuthToken);
            var account = platform.Accounts.Values.FirstOrDefault(a => a.External == user) ?? NewAccount(platform, a => a.External = user);
            return SignIn(call, account, newSession: true);
        }, signedIn: false);

        // links the external user of the auth token to the signed-in account
        platform.Api<AuthRequestT>(app, "/account/v1/external/auth", (call, request) =>
        {
            var user = ExternalUserOf(platform, request.AuthToken);
            var linked = platform.Accounts.Values.FirstOrDefault(a => a.External == user);
            if (linked != null && linked != call.Account) throw new ApiError(11010, "external user is linked to another account", 403);
            call.Account.External = user;
            return SignIn(call, call.Account, newSession: false);
        });

        // for tests and operators: the next calls answer 503, and what the stand-in saw of an account
        app.MapPost("/stub/unavailable/{count:int}", (int count) =>
        {
            lock (platform.Lock) platform.Unavailable = count;
        });
        app.MapGet("/stub/accounts/{id}", (string id) =>
        {
            lock (platform.Lock)
            {
                var account = platform.Accounts.GetValueOrDefault(id);
                return account == null ? Results.NotFound() : Results.Text(JObject.FromObject(new
                {
                    account.Id, account.ClientId, account.External?.ExternalId, account.PlaySessionId, account.LastServiceGroup,
                    account.WebsocketPorts, account.SessionFields, account.SessionAccountData, account.Refreshes
                }).ToString(), Wire.Json);
            }
        });
    }

    static ExternalUser ExternalUserOf(Platform platform, string authToken) =>
        platform.Users.FirstOrDefault(u => u.Token == authToken) ?? throw new ApiError(11010, "authentication failed", 401);

    static Account NewAccount(Platform platform, Action<Account> setup)
    {
        var account = new Account { Id = Guid.NewGuid().ToString() };
        setup(account);
        platform.Accounts[account.Id] = account;
        return account;
    }

    static TokenResponseT SignIn(Call call, Account account, bool newSession)
    {
        call.Account = account;
        if (newSession || account.PlaySessionId == null) account.PlaySessionId = Guid.NewGuid().ToString();
        account.SignIns++;
        var accountData = new JObject
        {
            ["accountId"] = account.Id, ["externalId"] = account.External?.ExternalId, ["signIns"] = account.SignIns
        };
        return new TokenResponseT { AccessToken = call.Platform.IssueToken(account), AccountData = accountData.ToString(Newtonsoft.Json.Formatting.None) };
    }
}
