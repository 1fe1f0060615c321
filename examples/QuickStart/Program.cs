// The SDK's example: signs in to the platform at the given URL and prints what it got.
//   dotnet run --project examples/QuickStart -- http://127.0.0.1:5080 quickstart-access-key
using System;
using System.Threading.Tasks;
using Platform.Sdk;
using Platform.Sdk.Models.WebSocket;
using Platform.Sdk.Models.Client;

// Fewer than two arguments prints the usage line and ends with exit code 2; any arguments past the
// second are ignored.
if (args.Length < 2)
{
    Console.Error.WriteLine("usage: QuickStart PLATFORM_URL ACCESS_KEY");
    return 2;
}
var url = args[0];
var accessKey = args[1];

// The same URL is given as both Stage arguments, and a new GUID string is passed to Create on each
// run.
var client = new ClientBuilder()
    .WithStage(new Stage(url, url))
    .WithAccessKey(accessKey)
    .WithClientVersion("1.0")
    .WithLogger(new QuietLogger())
    .Create(Guid.NewGuid().ToString());

await client.Register();
Console.WriteLine($"account: {client.AccountId}");
Console.WriteLine($"region: {client.CurrentRegion}");
await client.SaveData(new DataStoreItem("greeting", "hello, platform"));
Console.WriteLine($"data: {(await client.GetData("greeting")).AsString()}");

// TrySetResult is used because the task can complete only once: a later ping reply then returns
// false instead of throwing. The handler is added before Connect and Send, so it is in place when
// the reply arrives.
var pong = new TaskCompletionSource<PingPayload>();
client.AddHandler<PingPayload>(ping => pong.TrySetResult(ping));
await client.Connect();
client.Send(Commands.Ping, new PingPayload("hello"));
// If no reply arrives within ten seconds, WaitAsync throws a TimeoutException.
Console.WriteLine($"pong: {(await pong.Task.WaitAsync(TimeSpan.FromSeconds(10))).message}");
await client.Disconnect();
return 0;

/// <summary>
/// Log messages are dropped, and Error messages go to standard error.
/// </summary>
class QuietLogger : IClientLogger
{
    public void Log(string message) { }
    public void Error(string message) => Console.Error.WriteLine(message);
}
