using System;
using Platform.Sdk.Util;

namespace Platform.Sdk.Codecs
{
    public static class CodecUtil
    {
        public static readonly ICodec FlatBuffers = new FlatBuffersCodec();
        public static readonly ICodec Json = new JsonCodec();

        public static ICodec ForFormat(SerializationFormat format)
        {
            // Every format other than Json gets FlatBuffers.
            return format == SerializationFormat.Json ? Json : FlatBuffers;
        }

        /// <summary>
        /// Decodes the bytes from the buffer's position to its length with the codec of the media type.
        /// </summary>
        public static T Deserialize<T>(string mediaType, ReusableBuffer buffer)
        {
            // This is an exact, case-sensitive match with the bare media type. A value carrying
            // parameters, such as a charset, finds no codec and throws.
            if (mediaType == Json.GetMediaType().MediaType) return Json.Deserialize<T>(buffer);
            if (mediaType == FlatBuffers.GetMediaType().MediaType) return FlatBuffers.Deserialize<T>(buffer);
            throw new InvalidOperationException("No codec for media type " + mediaType);
        }
    }
}
