/*
 * Collects client configuration through chainable setters that each store one value and return the
 * same builder, then passes the whole builder to the Client constructor together with a resolved
 * client ID. Options that are never set keep the defaults given on the properties, so callers only
 * set what they change. The two Create overloads differ only in how they resolve the ID: one falls
 * back to a freshly generated GUID, the other needs an ID from its argument or from
 * WithInstallationId.
 */
using System;
using System.Collections.Generic;
using Platform.Sdk.Util;

namespace Platform.Sdk
{
   /// <summary>
   /// Every With and Set method overwrites the previous value, so the last call for an option wins.
   /// </summary>
   public class ClientBuilder
   {
      public string AccessKey { get; private set; }
      public string ApplicationString { get; private set; }
      public string InstallationId { get; private set; }
      public string ClientVersion { get; private set; }
      public string ServiceGroup { get; private set; }
      public IClientLogger Logger { get; private set; }
      public BufferPoolSettings PoolSettings { get; private set; }
      public WebSocketSettings WebsocketSettings { get; private set; }
      public HttpRestSettings RestSettings { get; private set; }
      /// <summary>
      /// Defaults are FlatBuffers serialization with heartbeats, receipts and message logging all
      /// on, so the Set...Enabled(false) methods are the only way to turn those off.
      /// </summary>
      public SerializationFormat SerializerFormat { get; private set; } = SerializationFormat.FlatBuffers;
      public bool WebsocketHeartbeats { get; private set; } = true;
      public bool WebsocketReceipts { get; private set; } = true;
      public bool WebsocketMessageLogging { get; private set; } = true;
      /// <summary>
      /// Unknown() fills device ID, type and platform with null, so a client built without
      /// WithDeviceInfo carries no device details.
      /// </summary>
      public DeviceInfo DeviceInfo { get; private set; } = DeviceInfo.Unknown();
      /// <summary>
      /// Get-only and created with the builder, so fields accumulate across WithSessionField calls
      /// rather than being replaced as a whole.
      /// </summary>
      public Dictionary<string, string> SessionFields { get; } = new Dictionary<string, string>();

      public Stage Stage { get; private set; }

      public ClientBuilder WithStage(Stage stage)
      {
         Stage = stage;
         return this;
      }

      public ClientBuilder WithAccessKey(string accessKey)
      {
         AccessKey = accessKey;
         return this;
      }

      public ClientBuilder WithApplicationString(string applicationString)
      {
         ApplicationString = applicationString;
         return this;
      }

      public ClientBuilder WithInstallationId(string installationId)
      {
         InstallationId = installationId;
         return this;
      }

      public ClientBuilder WithClientVersion(string clientVersion)
      {
         ClientVersion = clientVersion;
         return this;
      }

      public ClientBuilder WithServiceGroupOverride(string serviceGroup)
      {
         ServiceGroup = serviceGroup;
         return this;
      }

      /// <summary>
      /// Forwards to the setter with true, which is already the default, so on a fresh builder it
      /// changes nothing.
      /// </summary>
      [Obsolete("Heartbeats are enabled by default; use SetWebsocketHeartbeatsEnabled(...) to toggle.")]
      public ClientBuilder EnableWebsocketHeartbeats()
      {
         return SetWebsocketHeartbeatsEnabled(true);
      }

      public ClientBuilder SetWebsocketHeartbeatsEnabled(bool setting)
      {
         WebsocketHeartbeats = setting;
         return this;
      }

      [Obsolete("Receipts are enabled by default; use SetWebsocketReceiptsEnabled(...) to toggle.")]
      public ClientBuilder EnableWebsocketReceipts()
      {
         return SetWebsocketReceiptsEnabled(true);
      }

      public ClientBuilder SetWebsocketReceiptsEnabled(bool setting)
      {
         WebsocketReceipts = setting;
         return this;
      }

      public ClientBuilder SetWebsocketMessageLoggingEnabled(bool setting)
      {
         WebsocketMessageLogging = setting;
         return this;
      }

      public ClientBuilder WithWebSocketSettings(WebSocketSettings settings)
      {
         WebsocketSettings = settings;
         return this;
      }

      public ClientBuilder WithHttpRestSettings(HttpRestSettings settings)
      {
         RestSettings = settings;
         return this;
      }

      public ClientBuilder WithBufferPoolSettings(BufferPoolSettings settings)
      {
         PoolSettings = settings;
         return this;
      }

      public ClientBuilder WithLogger(IClientLogger logger)
      {
         Logger = logger;
         return this;
      }

      public ClientBuilder WithSerializationFormat(SerializationFormat format)
      {
         SerializerFormat = format;
         return this;
      }

      public ClientBuilder WithDeviceInfo(string deviceId, string deviceType, string osPlatform)
      {
         DeviceInfo = new DeviceInfo(deviceId, deviceType, osPlatform);
         return this;
      }

      /// <summary>
      /// Uses the indexer, so a repeated name replaces the earlier value instead of throwing as
      /// Dictionary.Add would.
      /// </summary>
      public ClientBuilder WithSessionField(string name, string value) {
         SessionFields[name] = value;
         return this;
      }

      public Client Create()
      {
         // Without an installation ID each call generates a new GUID, so two clients created this
         // way get different IDs.
         return new Client(this, InstallationId ?? Guid.NewGuid().ToString());
      }

      public Client Create(string clientId)
      {
         // An explicit argument wins; null falls back to the installation ID, and with neither set
         // the method throws instead of generating one.
         clientId = clientId ?? InstallationId;
         if (clientId == null)
         {
            throw new Exception("No installation ID set before client creation and client ID parameter was null");
         }
         return new Client(this, clientId);
      }
   }

   public class DeviceInfo {
      public string DeviceId { get; }
      public string DeviceType { get; }
      public string OsPlatform { get; }

      public DeviceInfo(string deviceId, string deviceType, string osPlatform) {
         DeviceId = deviceId;
         DeviceType = deviceType;
         OsPlatform = osPlatform;
      }

      public static DeviceInfo Unknown() {
         return new DeviceInfo(null, null, null);
      }
   }
}
