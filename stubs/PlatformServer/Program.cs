// STAND-IN for the platform's servers. The real ones cannot be had here, so this ASP.NET Core app serves the
// platform's HTTP services and its STOMP-over-WebSocket endpoint well enough for the SDK to run against it:
// state is in memory, fixed data comes from a seed JSON file, and every answer is computed from the request.
//   dotnet run --project stubs/PlatformServer -- --urls http://127.0.0.1:5080 [--seed FILE]
using Newtonsoft.Json.Linq;
using PlatformServer;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.SetMinimumLevel(LogLevel.Warning);
var app = builder.Build();
app.UseWebSockets();

var seedFile = app.Configuration["seed"] ?? Path.Combine(AppContext.BaseDirectory, "seed.json");
var platform = new Platform(JObject.Parse(File.ReadAllText(seedFile)));

Accounts.Map(app, platform);
Social.Map(app, platform);
Commerce.Map(app, platform);
Game.Map(app, platform);
Live.Map(app, platform);
UserData.Map(app, platform);

app.Run();
