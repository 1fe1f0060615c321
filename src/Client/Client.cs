using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using Platform.Sdk.Codecs;
using Platform.Sdk.Models;
using Platform.Sdk.Stomp;
using Platform.Sdk.Util;

namespace Platform.Sdk
{
   /// <summary>
   /// A failed platform call, for callers that gave no ErrorHandler.
   /// </summary>
   public class PlatformException : Exception
   {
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

      public class HandleError
      {
         public void HandleOrThrow(ErrorHandler failure, HttpResponseMessage response, ErrorResponse error)
         {
            if (failure == null) throw new PlatformException(error, response.StatusCode);
            failure(error);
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
      private readonly Dictionary<string, Action<string, ReusableBuffer>> _handlers = new Dictionary<string, Action<string, ReusableBuffer>>();

      public event NetworkStatusChangeHandler OnNetworkStatusChange;
      public event ServerTimeAvailable OnServerTimeAvailable;

      public Client(ClientBuilder builder, string clientId)
      {
         _builder = builder;
         _clientId = clientId;
         BufferPool.Init(builder.PoolSettings ?? new BufferPoolSettings());
         _logger = builder.Logger ?? new ClientConsoleLogger();
         _codec = CodecUtil.ForFormat(builder.SerializerFormat);
         _tokenHolder = new TokenHolder(builder.AccessKey);
         _router = new HttpRouter(builder.Stage);
         if (builder.ServiceGroup != null) _router.SetServiceGroup(builder.ServiceGroup);
         var userAgent = "PlatformSdk/" + ClientSdkVersion.AssemblyVersion + (builder.ApplicationString == null ? "" : " (" + builder.ApplicationString + ")");
         _httpLayer = new HttpLayer(_logger, _router, builder.RestSettings ?? new HttpRestSettings(), _codec, _tokenHolder, userAgent, new HandleError());
         _websocket = new WebsocketWrapper(_logger, _router, _tokenHolder, Dispatch, _codec, builder.WebsocketSettings,
            builder.WebsocketHeartbeats, builder.WebsocketReceipts, builder.WebsocketMessageLogging,
            status => OnNetworkStatusChange?.Invoke(status), () => OnServerTimeAvailable?.Invoke());
      }

      /// <summary>
      /// Registers the handler of one incoming live-session payload type; the last one registered for a type wins.
      /// </summary>
      public void AddHandler<T>(Action<T> handler) where T : class
      {
         lock (_handlers)
         {
            _handlers[typeof(T).Name] = (contentType, buffer) => handler(CodecUtil.Deserialize<T>(contentType, buffer));
         }
      }

      private void Dispatch(ref StompFrame frame, ReusableBuffer buffer)
      {
         Action<string, ReusableBuffer> handler;
         lock (_handlers)
         {
            _handlers.TryGetValue(frame.Payload ?? "", out handler);
         }

         if (handler == null)
         {
            _logger.Log("No handler for payload " + frame.Payload);
            return;
         }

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
