// Part of the STAND-IN for the platform's servers (see Program.cs): the in-memory state, the seed, access tokens
// and the HTTP plumbing that every stand-in service uses.
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PlatformServer;

/// <summary>A user of an external identity provider, from the seed; signs in with its token.</summary>
public class ExternalUser
{
    public string Token;
    public string ExternalId;
    public string ScreenName;
    public string Country;
    public List<string> Roles = new();
    public bool Child;
    public bool Consent;
}

public class Account
{
    public string Id;
    public string ClientId;
    public ExternalUser External;
    public string PlaySessionId;
    public int SignIns;
    public string LastServiceGroup;
    public List<int> WebsocketPorts = new();
    public Dictionary<string, string> SessionFields;
    public string SessionAccountData;
    public int Refreshes;
}

/// <summary>A signed-in call: the account of its bearer token, and the format it speaks.</summary>
public class Call
{
    public Platform Platform;
    public HttpContext Http;
    public Account Account;
}

public class Platform
{
    public readonly JObject Seed;
    public readonly string AccessKey;
    public readonly string App;
    public readonly string Region;
    public readonly string ServiceGroup;
    public readonly List<ExternalUser> Users;
    public readonly Dictionary<string, Account> Accounts = new();
    public readonly object Lock = new();
    public int Unavailable;
    readonly byte[] _secret = RandomNumberGenerator.GetBytes(32);

    public Platform(JObject seed)
    {
        Seed = seed;
        AccessKey = (string) seed["accessKey"];
        App = (string) seed["app"];
        Region = (string) seed["region"];
        ServiceGroup = (string) seed["serviceGroup"];
        Users = Section<List<ExternalUser>>("users") ?? new();
    }

    /// <summary>A top-level part of the seed, read as T (null when the seed has none).</summary>
    public T Section<T>(string name) => Seed[name] == null ? default : Seed[name].ToObject<T>();

    public Account Find(string accountId)
    {
        lock (Lock) return Accounts.GetValueOrDefault(accountId) ?? throw new ApiError(10404, "unknown account " + accountId, 404);
    }

    static string Base64Url(byte[] bytes) => Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');

    static byte[] FromBase64Url(string text)
    {
        text = text.Replace('-', '+').Replace('_', '/');
        return Convert.FromBase64String(text + new string('=', (4 - text.Length % 4) % 4));
    }

    /// <summary>Signs the bytes with this run's secret (access tokens, signed account ids, match contexts).</summary>
    public byte[] Sign(string data) => HMACSHA256.HashData(_secret, Encoding.UTF8.GetBytes(data));

    public bool Verify(string data, byte[] signature) => signature != null && CryptographicOperations.FixedTimeEquals(Sign(data), signature);

    /// <summary>An access token (JWT, HS256) with the account's claims, as StudioJwt reads them.</summary>
    public string IssueToken(Account account)
    {
        var claims = new JObject
        {
            ["sub"] = account.Id, ["app"] = App, ["sid"] = account.PlaySessionId,
            ["iat"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), ["exp"] = DateTimeOffset.UtcNow.AddHours(1).ToUnixTimeSeconds()
        };
        var user = account.External;
        if (user != null)
        {
            claims["ext"] = user.ExternalId;
            if (user.Country != null) claims["country"] = user.Country;
            claims["flags"] = new JObject { ["roles"] = new JArray(user.Roles), ["child"] = user.Child, ["consent"] = user.Consent };
        }
        var unsigned = Base64Url(Encoding.UTF8.GetBytes("{\"alg\":\"HS256\",\"typ\":\"JWT\"}")) + "." + Base64Url(Encoding.UTF8.GetBytes(claims.ToString(Formatting.None)));
        return unsigned + "." + Base64Url(Sign(unsigned));
    }

    /// <summary>The account of a valid access token, or null.</summary>
    public Account AccountOf(string token)
    {
        var parts = token?.Split('.');
        if (parts is not { Length: 3 }) return null;
        try
        {
            if (!Verify(parts[0] + "." + parts[1], FromBase64Url(parts[2]))) return null;
            var claims = JObject.Parse(Encoding.UTF8.GetString(FromBase64Url(parts[1])));
            if ((long) claims["exp"] < DateTimeOffset.UtcNow.ToUnixTimeSeconds()) return null;
            lock (Lock) return Accounts.GetValueOrDefault((string) claims["sub"]);
        }
        catch (FormatException)
        {
            return null;
        }
    }

    /// <summary>
    /// Maps POST path to a handler of the request type (the object API's XT class; object for no body).
    /// The answer, or an ErrorResponse, goes back in the request's format.
    /// </summary>
    public void Api<TRequest>(WebApplication app, string path, Func<Call, TRequest, object> handle, bool signedIn = true)
    {
        app.MapPost(path, async (HttpContext http) =>
        {
            var format = MediaType(http.Request.ContentType) ?? MediaType(http.Request.Headers.Accept.ToString()) ?? Wire.FlatBuffers;
            int status;
            object answer;
            try
            {
                lock (Lock)
                {
                    if (Unavailable > 0)
                    {
                        Unavailable--;
                        throw new ApiError(10004, "service unavailable", 503);
                    }
                }

                var body = new MemoryStream();
                await http.Request.Body.CopyToAsync(body);
                var call = new Call { Platform = this, Http = http };
                var serviceGroup = http.Request.Headers["X-SERVICE-GROUP"].ToString();
                if (signedIn)
                {
                    var header = http.Request.Headers.Authorization.ToString();
                    call.Account = header.StartsWith("Bearer ") ? AccountOf(header[7..]) : null;
                    if (call.Account == null) throw new ApiError(10100, "missing or invalid credentials", 401);
                    call.Account.LastServiceGroup = serviceGroup;
                }

                var request = typeof(TRequest) == typeof(object) || body.Length == 0 ? default : Wire.Read<TRequest>(body.ToArray(), format);
                lock (Lock) answer = handle(call, request);
                if (call.Account != null) call.Account.LastServiceGroup = serviceGroup;
                status = 200;
            }
            catch (ApiError e)
            {
                status = e.Status;
                answer = Wire.Error(e.Code, e.Message);
            }

            http.Response.StatusCode = status;
            http.Response.ContentType = format;
            await http.Response.Body.WriteAsync(Wire.Write(answer, format));
        });
    }

    static string MediaType(string header) =>
        header?.Contains(Wire.Json) == true ? Wire.Json : header?.Contains(Wire.FlatBuffers) == true ? Wire.FlatBuffers : null;
}
