/*
 * Runs the server process for the "platform" test collection and gives tests preconfigured client
 * builders, signed-in clients, awaitable pushed messages and reads of the server's stub endpoints.
 * The constructor starts the newest built server assembly on both ports and blocks until each port
 * accepts a TCP connection, and Dispose kills the process. xUnit creates one instance per
 * collection and passes it to every test class marked with that collection.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Platform.Sdk.Tests
{
    /// <summary>
    /// Starts the stand-in platform (stubs/PlatformServer) on two free loopback ports for the tests of the "platform" collection.
    /// </summary>
    public sealed class PlatformFixture : IDisposable
    {
        public const string AccessKey = "quickstart-access-key";

        private readonly Process _server;
        private readonly HttpClient _http = new HttpClient();

        public readonly int Port;
        public readonly int SecondPort;
        public string Url => "http://127.0.0.1:" + Port;

        public PlatformFixture()
        {
            Port = FreePort();
            SecondPort = FreePort();
            var root = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "stubs"))) root = Path.GetDirectoryName(root);
            // Of all server builds found under bin, the most recently written one is started.
            var dll = Directory.GetFiles(Path.Combine(root, "stubs", "PlatformServer", "bin"), "PlatformServer.dll", SearchOption.AllDirectories)
                .OrderByDescending(File.GetLastWriteTimeUtc).First();
            _server = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --urls \"{Url};http://127.0.0.1:{SecondPort}\"")
            {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
            });
            // Redirected output is read and discarded, since unread pipes could fill up and stall
            // the child process.
            _server.OutputDataReceived += (s, e) => { };
            _server.ErrorDataReceived += (s, e) => { };
            _server.BeginOutputReadLine();
            _server.BeginErrorReadLine();

            var deadline = DateTime.UtcNow.AddSeconds(60);
            while (true)
            {
                // A SocketException is retried every 100 ms only while the 60-second deadline
                // holds and the process is alive; otherwise it escapes the constructor. SecondPort
                // is checked first, and the loop ends only when Port also accepts.
                try
                {
                    using (var client = new TcpClient())
                    {
                        client.Connect(IPAddress.Loopback, SecondPort);
                        client.Close();
                    }
                    using (var client = new TcpClient())
                    {
                        client.Connect(IPAddress.Loopback, Port);
                        break;
                    }
                }
                catch (SocketException) when (DateTime.UtcNow < deadline && !_server.HasExited)
                {
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// Port 0 lets the OS pick a free port, which is released again before it is returned.
        /// </summary>
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint) listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public ClientBuilder Builder(SerializationFormat format = SerializationFormat.FlatBuffers)
        {
            // Both stage URLs point at the first port, and the 50 ms retry delay and five-second
            // retry timeout keep failing requests short.
            return new ClientBuilder()
                .WithStage(new Stage(Url, Url))
                .WithAccessKey(AccessKey)
                .WithClientVersion("1.0")
                .WithSerializationFormat(format)
                .WithLogger(new TestLogger())
                .WithHttpRestSettings(new HttpRestSettings { HttpRetryDelay = TimeSpan.FromMilliseconds(50), HttpRetryTimeout = TimeSpan.FromSeconds(5) });
        }

        /// <summary>A registered client with a fresh client id.</summary>
        public async Task<Client> Registered(SerializationFormat format = SerializationFormat.FlatBuffers)
        {
            var client = Builder(format).Create(Guid.NewGuid().ToString());
            await client.Register();
            return client;
        }

        /// <summary>A client signed in as a seed user (its token is "token-" + user).</summary>
        public async Task<Client> LoggedIn(string user, SerializationFormat format = SerializationFormat.FlatBuffers)
        {
            var client = Builder(format).Create(Guid.NewGuid().ToString());
            await client.Login("token-" + user, "PTOK");
            return client;
        }

        /// <summary>The next payload of type T the client receives (register it before anything is sent).</summary>
        public static Task<T> Next<T>(Client client) where T : class
        {
            // Continuations run asynchronously, so awaiting code does not run on the thread that
            // delivers messages. Only the first matching message completes the task, because
            // TrySetResult ignores later ones. The task faults with a TimeoutException after ten
            // seconds.
            var next = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            client.AddHandler<T>(message => next.TrySetResult(message));
            return next.Task.WaitAsync(TimeSpan.FromSeconds(10));
        }

        public async Task<JObject> Stub(string path, HttpMethod method = null)
        {
            var response = await _http.SendAsync(new HttpRequestMessage(method ?? HttpMethod.Get, Url + path));
            response.EnsureSuccessStatusCode();
            var text = await response.Content.ReadAsStringAsync();
            // An empty response body yields null instead of a parse error.
            return text.Length == 0 ? null : JObject.Parse(text);
        }

        public void Dispose()
        {
            // Kills the whole process tree and ignores the InvalidOperationException that is
            // thrown when there is no process left to kill.
            try { _server.Kill(true); } catch (InvalidOperationException) { }
            _server.Dispose();
            _http.Dispose();
        }
    }

    public class TestLogger : IClientLogger
    {
        /// <summary>
        /// Keeps every line a client logs, with errors prefixed; it is a concurrent queue because
        /// lines can come from several threads.
        /// </summary>
        public readonly ConcurrentQueue<string> Lines = new ConcurrentQueue<string>();

        public void Log(string message) => Lines.Enqueue(message);

        public void Error(string message) => Lines.Enqueue("ERROR " + message);
    }

    /// <summary>
    /// Tests in this collection share one fixture, and because xUnit runs a collection serially
    /// they never run in parallel with each other.
    /// </summary>
    [CollectionDefinition("platform")]
    public class PlatformCollection : ICollectionFixture<PlatformFixture>
    {
    }
}
