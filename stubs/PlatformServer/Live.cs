// Part of the STAND-IN for the platform's servers (see Program.cs): the live session, STOMP over WebSocket at
// /websocket, as the SDK writes and parses it.
using System.Net.WebSockets;
using System.Text;
using System.Threading.Channels;
using Newtonsoft.Json.Linq;
using com.daldedor.studio.contracts.base_payload;
using com.daldedor.studio.contracts.client_websocket;

namespace PlatformServer;

public class Session
{
    public Account Account;
    public string Format;
    public int Port;
    public readonly Channel<byte[]> Outgoing = Channel.CreateUnbounded<byte[]>();
    int _receipts;

    /// <summary>Queues a MESSAGE frame with the payload (an object API class) in the session's format.</summary>
    public void Push(object payload)
    {
        var body = Wire.Write(payload, Format);
        var name = payload.GetType().Name[..^1];
        var headers = Encoding.UTF8.GetBytes($"MESSAGE\npay:{name}\ncontent-type:{Format}\nreceipt:{Interlocked.Increment(ref _receipts)}\n\n");
        Outgoing.Writer.TryWrite([.. headers, .. body, 0]);
    }
}

public static class Live
{
    public static readonly List<Session> Sessions = new();
    static readonly Dictionary<string, (Type Type, Action<Session, object> Handle)> Handlers = new();

    /// <summary>Handles the SEND frames whose pay: header names the payload type TPayload (an object API class XT).</summary>
    public static void On<TPayload>(Action<Session, TPayload> handle) =>
        Handlers[typeof(TPayload).Name[..^1]] = (typeof(TPayload), (session, payload) => handle(session, (TPayload) payload));

    public static void Push(string accountId, object payload)
    {
        lock (Sessions)
            foreach (var session in Sessions.Where(s => s.Account.Id == accountId)) session.Push(payload);
    }

    public static bool IsOnline(string accountId)
    {
        lock (Sessions) return Sessions.Any(s => s.Account.Id == accountId);
    }

    public static void Map(WebApplication app, Platform platform)
    {
        On<HeartbeatPayloadT>((session, _) => session.Push(new HeartbeatPayloadT { TimeSent = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() }));
        On<PingPayloadT>((session, ping) => session.Push(new PingPayloadT { Message = ping.Message, TimeSent = ping.TimeSent }));
        On<SessionStartT>((session, start) =>
        {
            session.Account.SessionFields = start.Fields.ToDictionary(f => f.Name, f => f.Value);
            session.Account.SessionAccountData = start.AccountData;
        });
        On<SessionUpdatePayloadT>((session, update) =>
        {
            if (platform.AccountOf(update.Token) != session.Account)
            {
                session.Push(new ErrorMessageT { ErrorCode = 11008, Message = "refresh with a token that is not valid" }); // AccountRefreshFailed
                return;
            }
            session.Account.Refreshes++;
        });

        // for tests and operators: a GlobalMessage to every open session
        app.MapPost("/stub/global", async (HttpContext http) =>
        {
            var message = JObject.Parse(await new StreamReader(http.Request.Body).ReadToEndAsync());
            lock (Sessions)
                foreach (var session in Sessions)
                    session.Push(new GlobalMessageT { MessageType = (string) message["messageType"], Payload = (string) message["payload"] });
        });

        app.Map("/websocket", async (HttpContext http) =>
        {
            var header = http.Request.Headers.Authorization.ToString();
            var account = header.StartsWith("Bearer ") ? platform.AccountOf(header[7..]) : null;
            if (!http.WebSockets.IsWebSocketRequest || account == null)
            {
                http.Response.StatusCode = account == null ? 401 : 400;
                return;
            }

            var session = new Session
            {
                Account = account, Port = http.Connection.LocalPort,
                Format = http.Request.Headers["Message-Content-Type"].ToString() == Wire.Json ? Wire.Json : Wire.FlatBuffers
            };
            // online from the upgrade on: what is pushed meanwhile waits in the session's queue
            lock (Sessions) Sessions.Add(session);
            var writer = Task.CompletedTask;
            try
            {
                using var socket = await http.WebSockets.AcceptWebSocketAsync();
                lock (platform.Lock) account.WebsocketPorts.Add(session.Port);
                writer = Task.Run(async () =>
                {
                    await foreach (var frame in session.Outgoing.Reader.ReadAllAsync())
                        await socket.SendAsync(frame, WebSocketMessageType.Binary, true, CancellationToken.None);
                });
                await Receive(platform, socket, session);
            }
            finally
            {
                lock (Sessions) Sessions.Remove(session);
                session.Outgoing.Writer.TryComplete();
                await writer.ContinueWith(_ => { });
            }
        });
    }

    static async Task Receive(Platform platform, WebSocket socket, Session session)
    {
        var chunk = new byte[8192];
        while (socket.State == WebSocketState.Open)
        {
            var message = new MemoryStream();
            WebSocketReceiveResult result;
            try
            {
                do
                {
                    result = await socket.ReceiveAsync(chunk, CancellationToken.None);
                    message.Write(chunk, 0, result.Count);
                } while (!result.EndOfMessage);
            }
            catch (WebSocketException)
            {
                return;
            }

            if (result.MessageType == WebSocketMessageType.Close)
            {
                // echo the client's close status: the SDK reconnects unless it is a normal closure
                await socket.CloseOutputAsync(result.CloseStatus ?? WebSocketCloseStatus.NormalClosure, result.CloseStatusDescription, CancellationToken.None);
                return;
            }

            HandleFrame(platform, session, message.ToArray());
        }
    }

    static void HandleFrame(Platform platform, Session session, byte[] frame)
    {
        var headerEnd = frame.AsSpan().IndexOf("\n\n"u8);
        var lines = Encoding.UTF8.GetString(frame, 0, headerEnd < 0 ? frame.Length : headerEnd).Split('\n');
        var headers = lines.Skip(1).Select(l => l.Split(':', 2)).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1]);
        var body = headerEnd < 0 ? Array.Empty<byte>() : frame[(headerEnd + 2)..];
        if (body.Length > 0 && body[^1] == 0) body = body[..^1];

        switch (lines[0])
        {
            case "CONNECT":
                session.Outgoing.Writer.TryWrite(Encoding.UTF8.GetBytes($"CONNECTED\nversion:1.2\nx-instance:{Environment.ProcessId}-{session.Port}\n\n\0"));
                return;
            case "SEND":
                if (headers.TryGetValue("receipt", out var receipt))
                    session.Outgoing.Writer.TryWrite(Encoding.UTF8.GetBytes($"RECEIPT\nreceipt-id:{receipt}\n\n\0"));
                if (headers.TryGetValue("pay", out var pay) && Handlers.TryGetValue(pay, out var handler))
                {
                    var payload = Wire.Read(handler.Type, body, headers.GetValueOrDefault("content-type") == Wire.Json ? Wire.Json : Wire.FlatBuffers);
                    lock (platform.Lock)
                    {
                        try
                        {
                            handler.Handle(session, payload);
                        }
                        catch (ApiError e)
                        {
                            session.Push(new ErrorMessageT { ErrorCode = e.Code, Message = e.Message });
                        }
                    }
                }
                return;
        }
    }
}
