// Part of the STAND-IN for the platform's servers (see Program.cs): reads requests and writes answers
// in the request's format, FlatBuffers (flatc's object API) or JSON.
using System.Reflection;
using Google.FlatBuffers;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using com.daldedor.studio.contracts.base_payload;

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

    static readonly JsonSerializerSettings Settings = new()
    {
        NullValueHandling = NullValueHandling.Ignore,
        Converters = { new StringEnumConverter(), new ByteListConverter() }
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

    /// <summary>SDK models carry bytes as byte[] (base64 in JSON); the object API as List&lt;byte&gt;.</summary>
    class ByteListConverter : JsonConverter<List<byte>>
    {
        public override void WriteJson(JsonWriter writer, List<byte> value, JsonSerializer serializer) =>
            writer.WriteValue(Convert.ToBase64String(value.ToArray()));

        public override List<byte> ReadJson(JsonReader reader, Type objectType, List<byte> existingValue, bool hasExistingValue, JsonSerializer serializer) =>
            reader.TokenType == JsonToken.String ? Convert.FromBase64String((string) reader.Value!).ToList() : JArray.Load(reader).Select(b => (byte) b).ToList();
    }
}
