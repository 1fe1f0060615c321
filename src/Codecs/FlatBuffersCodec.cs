/*
 * Encodes request models through Encoders and decodes incoming bodies through Decoders, labelled
 * with the application/x-flatbuffers media type.
 */
using System.Net.Http.Headers;
using Platform.Sdk.Flatbuffers;
using Platform.Sdk.Util;

namespace Platform.Sdk.Codecs
{
    public class FlatBuffersCodec : ICodec
    {
        private static readonly MediaTypeHeaderValue MediaType = new MediaTypeHeaderValue("application/x-flatbuffers");

        public ReusableBuffer Serialize(object value)
        {
            if (value == null) return null;

            var buffer = Encoders.Encode(value);
            // the builder may have grown the byte buffer past the pooled stream: the data is its tail
            var bytes = buffer.GetByteBuffer();
            buffer.ContentSegment = bytes.ToArraySegment(bytes.Position, bytes.Length - bytes.Position);
            return buffer;
        }

        public MediaTypeHeaderValue GetMediaType()
        {
            return MediaType;
        }

        public T Deserialize<T>(ReusableBuffer buffer)
        {
            var bytes = buffer.CreateByteBuffer();
            // Decoding starts at the buffer's Position, so bytes before it are not read.
            bytes.Position = buffer.Position;
            return Decoders.Decode<T>(bytes);
        }
    }
}
