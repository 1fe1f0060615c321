using System.Net.Http.Headers;
using Platform.Sdk.Util;

namespace Platform.Sdk.Codecs
{
    public interface ICodec
    {
        /// <summary>
        /// Serializes the value into a pooled buffer whose ContentSegment holds the encoded bytes; null gives null.
        /// </summary>
        ReusableBuffer Serialize(object value);

        /// <summary>
        /// CodecUtil.Deserialize matches incoming content types against this value's MediaType
        /// string.
        /// </summary>
        MediaTypeHeaderValue GetMediaType();

        T Deserialize<T>(ReusableBuffer buffer);
    }
}
