using System;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;
using Platform.Sdk.Util;

namespace Platform.Sdk.Codecs
{
    public class JsonCodec : ICodec
    {
        private static readonly MediaTypeHeaderValue MediaType = new MediaTypeHeaderValue("application/json");

        public ReusableBuffer Serialize(object value)
        {
            if (value == null) return null;

            var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value));
            var buffer = BufferPool.GetBuffer(bytes.Length);
            buffer.Stream.Write(bytes, 0, bytes.Length);
            buffer.ContentSegment = new ArraySegment<byte>(buffer.Array, 0, bytes.Length);
            return buffer;
        }

        public MediaTypeHeaderValue GetMediaType()
        {
            return MediaType;
        }

        public T Deserialize<T>(ReusableBuffer buffer)
        {
            // a STOMP body ends in a NUL
            var json = Encoding.UTF8.GetString(buffer.Array, buffer.Position, buffer.Length - buffer.Position).TrimEnd('\0');
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
