// Part of the STAND-IN for the platform's servers (see Program.cs): reads requests and writes answers
// in the request's format, FlatBuffers (flatc's object API) or JSON.
using System.Reflection;
using Google.FlatBuffers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using com.daldedor.studio.contracts.base_payload;
using com.daldedor.studio.contracts.client_commerce;
using com.daldedor.studio.contracts.client_friend;
using com.daldedor.studio.contracts.client_user;

namespace PlatformServer;

public class ApiError : Exception
{
    public readonly int Code;
    public readonly int Status;

    public ApiError(int code, string message, int status = 400) : base(message)
    {
        Code = code;
        Status = status;
    }
}

public static class Wire
{
    public const string FlatBuffers = "application/x-flatbuffers";
    public const string Json = "application/json";

    /// <summary>
    /// The platform's JSON is the SDK models' JSON, while the object API classes follow the schemas; so in JSON enums
    /// are numbers (as the SDK writes them), bytes base64, a list of key/value entries an object, an EmbeddedJson
    /// field's JSON text the object it holds, and a Renamed property has the SDK model's name.
    /// </summary>
    static readonly JsonSerializerSettings Settings = new()
    {
        NullValueHandling = NullValueHandling.Ignore,
        ContractResolver = new ModelNames(),
        Converters = { new ByteListConverter(), new EntryListConverter(), new EnumConverter() }
    };

    static readonly Dictionary<(Type, string), string> Renamed = new()
    {
        [(typeof(UserDataWriteResponseT), "Version")] = "newVersion",
        [(typeof(GetFriendOnlineStatusResponseT), "Online")] = "isOnline",
        [(typeof(GetFriendOnlineStatusResponseT), "DorbevioAccountGuid")] = "friendFriendPtcsGuid",
        [(typeof(PurchaseShopOfferingsResponseT), "Status")] = "purchaseStatus"
    };

    static readonly HashSet<(Type, string)> EmbeddedJson = new()
    {
        (typeof(PurchaseUpdateNotificationT), "IapProperties"),
        (typeof(InAppPurchaseValidationNotificationT), "IapProperties")
    };

    /// <summary>The object API's table (struct) of an object API class XT.</summary>
    static Type Table(Type objectType) =>
        objectType.Assembly.GetType(objectType.FullName[..^1]) ?? throw new InvalidOperationException("no table for " + objectType);

    public static object Read(Type type, byte[] body, string mediaType)
    {
        if (mediaType == Json) return JsonConvert.DeserializeObject(System.Text.Encoding.UTF8.GetString(body).TrimEnd('\0'), type, Settings);
        var table = Table(type);
        var root = table.GetMethod("GetRootAs" + table.Name, new[] { typeof(ByteBuffer) })!.Invoke(null, new object[] { new ByteBuffer(body) });
        return table.GetMethod("UnPack", Type.EmptyTypes)!.Invoke(root, null);
    }

    public static T Read<T>(byte[] body, string mediaType) => (T) Read(typeof(T), body, mediaType);

    public static byte[] Write(object value, string mediaType)
    {
        if (mediaType == Json) return System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value, Settings));
        var builder = new FlatBufferBuilder(1024);
        var offset = Table(value.GetType()).GetMethod("Pack", BindingFlags.Public | BindingFlags.Static)!.Invoke(null, new[] { builder, value });
        builder.Finish((int) offset!.GetType().GetField("Value")!.GetValue(offset)!);
        return builder.SizedByteArray();
    }

    public static ErrorResponseT Error(int code, string message) =>
        new() { Errors = new List<ServiceErrorT> { new() { Code = code, Message = message } } };

    /// <summary>The Renamed properties under the SDK model's name; the EmbeddedJson ones as the JSON they hold.</summary>
    class ModelNames : DefaultContractResolver
    {
        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var property = base.CreateProperty(member, memberSerialization);
            var key = (member.DeclaringType, member.Name);
            if (Renamed.TryGetValue(key, out var name)) property.PropertyName = name;
            if (EmbeddedJson.Contains(key)) property.Converter = new EmbeddedJsonConverter();
            return property;
        }
    }

    class EmbeddedJsonConverter : JsonConverter<string>
    {
        public override void WriteJson(JsonWriter writer, string value, JsonSerializer serializer) => writer.WriteRawValue(value);

        public override string ReadJson(JsonReader reader, Type objectType, string existingValue, bool hasExistingValue, JsonSerializer serializer) =>
            JToken.Load(reader).ToString(Formatting.None);
    }

    /// <summary>A list of a table with just a key and a value (ConfigValueEntry, InboxDataEntry ...) is a JSON object.</summary>
    class EntryListConverter : JsonConverter
    {
        static (PropertyInfo Key, PropertyInfo Value) Entry(Type list)
        {
            var entry = list.IsGenericType && list.GetGenericTypeDefinition() == typeof(List<>) ? list.GetGenericArguments()[0] : null;
            return entry?.GetProperties().Length == 2 ? (entry.GetProperty("Key"), entry.GetProperty("Value")) : default;
        }

        public override bool CanConvert(Type objectType) => Entry(objectType) is { Key: not null, Value: not null };

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var (key, val) = Entry(value.GetType());
            writer.WriteStartObject();
            foreach (var entry in (System.Collections.IList) value)
            {
                writer.WritePropertyName((string) key.GetValue(entry));
                serializer.Serialize(writer, val.GetValue(entry));
            }
            writer.WriteEndObject();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var (key, val) = Entry(objectType);
            var list = (System.Collections.IList) Activator.CreateInstance(objectType);
            foreach (var (name, value) in JObject.Load(reader))
            {
                var entry = Activator.CreateInstance(key.DeclaringType);
                key.SetValue(entry, name);
                val.SetValue(entry, value.ToObject(val.PropertyType, serializer));
                list.Add(entry);
            }
            return list;
        }
    }

    /// <summary>
    /// Enums are read from numbers or names; a name that the schema's enum lacks (the SDK's device type is free text)
    /// reads as the enum's first value, as the SDK's FlatBuffers encoder reads it. They are written as numbers.
    /// </summary>
    class EnumConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) => objectType.IsEnum;

        public override bool CanWrite => false;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) =>
            reader.TokenType != JsonToken.String ? Enum.ToObject(objectType, reader.Value!)
            : Enum.TryParse(objectType, (string) reader.Value, false, out var value) ? value : Activator.CreateInstance(objectType);
    }

    /// <summary>SDK models carry bytes as byte[] (base64 in JSON); the object API as List&lt;byte&gt;.</summary>
    class ByteListConverter : JsonConverter<List<byte>>
    {
        public override void WriteJson(JsonWriter writer, List<byte> value, JsonSerializer serializer) =>
            writer.WriteValue(Convert.ToBase64String(value.ToArray()));

        public override List<byte> ReadJson(JsonReader reader, Type objectType, List<byte> existingValue, bool hasExistingValue, JsonSerializer serializer) =>
            reader.TokenType == JsonToken.String ? Convert.FromBase64String((string) reader.Value!).ToList() : JArray.Load(reader).Select(b => (byte) b).ToList();
    }
}
