/*
 * Sets up a platform client and carries the shared plumbing of the partial Client class. The
 * constructor builds the buffer pool, codec, token holder, router, HTTP layer and websocket from a
 * ClientBuilder, and the API methods go through Call. Sign-in calls store the returned token in
 * the token holder, which the HTTP layer and the websocket were both given. When a live session is
 * already open, the new token is also pushed over it. Incoming frames come back through Dispatch,
 * which finds the handler registered with AddHandler by payload type name and decodes the body
 * with the codec of the frame's content type.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using Platform.Sdk.Codecs;
using System.Threading.Tasks;
using Platform.Sdk.Models;
using Platform.Sdk.Models.Account;
using Platform.Sdk.Models.WebSocket;
using Platform.Sdk.Stomp;
using Platform.Sdk.Util;

namespace Platform.Sdk
{
   /// <summary>
   /// A failed platform call, for callers that gave no ErrorHandler.
   /// </summary>
   public class PlatformException : Exception
   {
      /// <summary>
      /// Error is the platform's error body; StatusCode is the HTTP status of the failed response.
      /// </summary>
      public readonly ErrorResponse Error;
      public readonly HttpStatusCode StatusCode;

      public PlatformException(ErrorResponse error, HttpStatusCode statusCode) : base(error.ToString())
      {
         Error = error;
         StatusCode = statusCode;
      }
   }

   public partial class Client
   {
      public delegate void NetworkStatusChangeHandler(NetworkStatus status);

      public delegate void ServerTimeAvailable();

      /// <summary>
      /// Given to the HTTP layer as its failure policy. A call with an ErrorHandler gets the error
      /// and nothing is thrown; a call without one throws PlatformException carrying the response's
      /// status code.
      /// </summary>
      public class HandleError
      {
         public void HandleOrThrow(ErrorHandler failure, HttpResponseMessage response, ErrorResponse error)
         {
            if (failure != null)
            {
               failure(error);
               return;
            }
            throw new PlatformException(error, response.StatusCode);
         }
      }

      private readonly ClientBuilder _builder;
      private readonly string _clientId;
      private readonly IClientLogger _logger;
      private readonly ICodec _codec;
      private readonly TokenHolder _tokenHolder;
      private readonly HttpRouter _router;
      private readonly HttpLayer _httpLayer;
      private readonly WebsocketWrapper _websocket;
      /// <summary>
      /// Maps a payload type's simple name to a closure that decodes and handles it. AddHandler
      /// writes it and Dispatch, run by the websocket, reads it, so both take the lock.
      /// </summary>
      private readonly Dictionary<string, Action<string, ReusableBuffer>> _handlers = new Dictionary<string, Action<string, ReusableBuffer>>();

      public event NetworkStatusChangeHandler OnNetworkStatusChange;
      public event ServerTimeAvailable OnServerTimeAvailable;

      public Client(ClientBuilder builder, string clientId)
      {
         _builder = builder;
         _clientId = clientId;
         // The pool is set up before the codec and layers, because JsonCodec.Serialize takes its
         // buffers from BufferPool. With no PoolSettings, the defaults are used.
         BufferPool.Init(builder.PoolSettings ?? new BufferPoolSettings());
         _logger = builder.Logger ?? new ClientConsoleLogger();
         // ForFormat gives the JSON codec only for SerializationFormat.Json, and the FlatBuffers
         // codec for any other value.
         _codec = CodecUtil.ForFormat(builder.SerializerFormat);
         _tokenHolder = new TokenHolder(builder.AccessKey);
         _router = new HttpRouter(builder.Stage);
         if (builder.ServiceGroup != null) _router.SetServiceGroup(builder.ServiceGroup);
         // For example, ApplicationString "MyGame" gives "PlatformSdk/X.Y (MyGame)", where X.Y is
         // the assembly version; a null ApplicationString gives "PlatformSdk/X.Y".
         var userAgent = "PlatformSdk/" + ClientSdkVersion.AssemblyVersion + (builder.ApplicationString == null ? "" : " (" + builder.ApplicationString + ")");
         _httpLayer = new HttpLayer(_logger, _router, builder.RestSettings ?? new HttpRestSettings(), _codec, _tokenHolder, userAgent, new HandleError());
         // Dispatch is handed over as the frame callback. The two lambdas read the events only
         // when they fire, so handlers subscribed after construction still run, and ?. skips the
         // call when nobody has subscribed.
         _websocket = new WebsocketWrapper(_logger, _router, _tokenHolder, Dispatch, _codec, builder.WebsocketSettings,
            builder.WebsocketHeartbeats, builder.WebsocketReceipts, builder.WebsocketMessageLogging,
            status => OnNetworkStatusChange?.Invoke(status), () => OnServerTimeAvailable?.Invoke());
      }

      /// <summary>
      /// These read the token holder and router on each access, so they follow the latest sign-in
      /// and routing changes.
      /// </summary>
      public string AccountId => _tokenHolder.AccountId;
      public string App => _tokenHolder.App;
      public string CurrentRegion => _router.CurrentRegion;
      public string ServiceGroup => _router.ServiceGroup;

      public void AddAnalyticsHeaders(IDictionary<string, string> headers)
      {
         _tokenHolder.AddAnalyticsHeaders(headers);
      }

      #region sign-in

      /// <summary>
      /// Signs in the account of this client id, making it when the platform has none.
      /// </summary>
      public Task<TokenResponse> Register(ErrorHandler failure = null)
      {
         var device = _builder.DeviceInfo;
         var request = new RegisterRequest(_clientId, _builder.AccessKey, device.DeviceType, device.OsPlatform, device.DeviceId, _builder.ClientVersion);
         return SignIn("/account/v1/external/register", request, failure);
      }

      /// <summary>
      /// Signs in the account of an external identity's auth token (authType: PCAS3, PJWT or PTOK).
      /// </summary>
      public Task<TokenResponse> Login(string authToken, string authType, ErrorHandler failure = null)
      {
         var device = _builder.DeviceInfo;
         var request = new LoginRequest(authToken, authType, _builder.AccessKey, device.DeviceType, device.OsPlatform, device.DeviceId, _builder.ClientVersion);
         return SignIn("/account/v1/external/login", request, failure);
      }

      /// <summary>
      /// Links an external identity's auth token to the signed-in account.
      /// </summary>
      public Task<TokenResponse> Authenticate(string authToken, string authType, ErrorHandler failure = null)
      {
         // Unlike Register and Login, this request sends no device data or access key, but it
         // still goes through SignIn, so the returned token replaces the one held.
         return SignIn("/account/v1/external/auth", new AuthRequest(authToken, authType), failure);
      }

      private async Task<TokenResponse> SignIn(string api, object request, ErrorHandler failure)
      {
         var response = await Call<TokenResponse>(api, request, failure);
         // A null response means the ErrorHandler already took the failure, and the held token
         // stays as it was.
         if (response != null)
         {
            // The token holder is updated before anything is sent on the session, because
            // StartSessionIfChanged reads its AccountData and its session-change check.
            _tokenHolder.Update(new StudioJwt(response.AccessToken), response.AccountData);
            // When no session is open, nothing more happens here; Connect later opens with the
            // held token and starts the session itself.
            if (IsConnected)
            {
               // The open session gets the new access token through a Refresh command before any
               // new session start is sent.
               _websocket.SendCommand(Commands.Refresh, new SessionUpdatePayload(response.AccessToken));
               StartSessionIfChanged();
            }
         }
         return response;
      }

      #endregion

      /// <summary>
      /// Calls a platform API; a failure of the routing call before it reaches the call's ErrorHandler too.
      /// </summary>
      private async Task<TResponse> Call<TResponse>(string api, object payload, ErrorHandler failure) where TResponse : class
      {
         // The exception filter only matches when a handler exists. Without one, the
         // PlatformException reaches the caller unchanged; with one, the caller gets null.
         try
         {
            return await _httpLayer.CallApiWithRouteAsync<TResponse>(api, payload, failure);
         }
         catch (PlatformException e) when (failure != null)
         {
            failure(e.Error);
            return null;
         }
      }

      #region routing

      public bool SelectRegion(string region)
      {
         return _router.SelectRegion(region);
      }

      public void SetRegion(string region)
      {
         _router.SetRegion(region);
      }

      public void SetServiceGroup(string serviceGroup)
      {
         _router.SetServiceGroup(serviceGroup);
      }

      public void SelectWebsocketServicePort(string port)
      {
         _router.SelectWebsocketServicePort(port);
      }

      public void RoundRobinWebsocketServicePorts(params string[] ports)
      {
         _router.RoundRobinWebsocketServicePorts(ports);
      }

      #endregion

      #region live session

      public bool IsConnected => _websocket.IsConnected;

      /// <summary>
      /// The platform's time: the last heartbeat's server time plus the time since; null before the first heartbeat.
      /// </summary>
      public DateTime? ServerTime
      {
         get
         {
            var stopwatch = _websocket.ServerTimeStopwatch;
            if (stopwatch == null) return null;
            // For example, a heartbeat time of T ms since the Unix epoch and 1,500 ms on the
            // stopwatch give T + 1,500 ms, returned as a UTC DateTime.
            return DateTimeOffset.FromUnixTimeMilliseconds(_websocket.ServerTimeEpochMillis + stopwatch.ElapsedMilliseconds).UtcDateTime;
         }
      }

      /// <summary>
      /// Opens the live session with the signed-in account's token; starts the play session on the platform when it is new.
      /// </summary>
      public async Task Connect()
      {
         await _websocket.OpenAsync();
         // leave the websocket monitor's thread, which completed the open, to its own work
         await Task.Yield();
         // Runs only after the open, so the session start has a connection to go out on.
         StartSessionIfChanged();
      }

      public Task Disconnect()
      {
         return _websocket.CloseAsync();
      }

      public void Send<T>(Command<T> command, T body) where T : class
      {
         _websocket.SendCommand(command, body);
      }

      public void SimulateDisconnect()
      {
         _websocket.SimulateDisconnect();
      }

      public void DumpState()
      {
         _websocket.DumpState();
      }

      private void StartSessionIfChanged()
      {
         // Both Connect and SignIn end here; the token holder's check gates the send, so when it
         // reports no session change nothing is sent.
         if (!_tokenHolder.CheckIfSessionChanged()) return;

         var device = _builder.DeviceInfo;
         var sessionStart = new SessionStart(_tokenHolder.AccountData)
            .WithField("device_id", device.DeviceId)
            .WithField("device_type", device.DeviceType)
            .WithField("os_platform", device.OsPlatform);
         // The builder's SessionFields are added after the three device fields, in the order the
         // builder's collection enumerates them.
         foreach (var field in _builder.SessionFields)
         {
            sessionStart.WithField(field.Key, field.Value);
         }
         _websocket.SendCommand(Commands.SessionStart, sessionStart);
      }

      #endregion

      /// <summary>
      /// Registers the handler of one incoming live-session payload type; the last one registered for a type wins.
      /// </summary>
      public void AddHandler<T>(Action<T> handler) where T : class
      {
         lock (_handlers)
         {
            // The key is typeof(T).Name, the simple name without namespace, matched against each
            // frame's Payload. Decoding happens later, when a frame arrives, with that frame's
            // content type.
            _handlers[typeof(T).Name] = (contentType, buffer) => handler(CodecUtil.Deserialize<T>(contentType, buffer));
         }
      }

      private void Dispatch(ref StompFrame frame, ReusableBuffer buffer)
      {
         Action<string, ReusableBuffer> handler;
         lock (_handlers)
         {
            // A null Payload becomes "", which no type name equals, so such a frame ends in the
            // no-handler log.
            _handlers.TryGetValue(frame.Payload ?? "", out handler);
         }

         if (handler == null)
         {
            _logger.Log("No handler for payload " + frame.Payload);
            return;
         }

         // The handler runs outside the lock, so a slow handler doesn't hold up AddHandler or
         // other lookups. Its exceptions, including a missing codec for the content type, are
         // logged and go no further.
         try
         {
            handler(frame.ContentType, buffer);
         }
         catch (Exception e)
         {
            _logger.Error("Handler for " + frame.Payload + " failed: " + e.ExceptionSummary());
         }
      }
   }
}
