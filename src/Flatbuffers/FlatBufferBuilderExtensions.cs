/*
 * Writes byte arrays and strings into a FlatBufferBuilder and returns their offsets for later use
 * as table fields. The OrNull variants write nothing for null input and return a default offset.
 */
using System.Collections.Generic;
using Google.FlatBuffers;

namespace Platform.Sdk.Flatbuffers
{
    internal static class FlatBufferBuilderExtensions
    {
        public static VectorOffset CreateByteArray(this FlatBufferBuilder builder, byte[] bytes)
        {
            // The element size and alignment are both one byte, so the vector is raw bytes with no
            // padding between elements.
            builder.StartVector(sizeof(byte), bytes.Length, sizeof(byte));
            builder.Add(bytes);
            return builder.EndVector();
        }

        public static VectorOffset CreateByteArrayOrNull(this FlatBufferBuilder builder, byte[] bytes)
        {
            // Null writes nothing to the buffer.
            if (bytes == null) return default(VectorOffset);

            builder.StartVector(sizeof(byte), bytes.Length, sizeof(byte));
            builder.Add(bytes);
            return builder.EndVector();
        }

        public static StringOffset CreateStringOrNull(this FlatBufferBuilder builder, string field) =>
            field == null ? default(StringOffset) : builder.CreateString(field);

        public static StringOffset[] CreateStrings(this FlatBufferBuilder builder, IReadOnlyList<string> strings)
        {
            // The offsets keep the input order, and an empty list gives an empty array.
            var result = new StringOffset[strings.Count];
            for (var index = 0; index < strings.Count; index += 1)
            {
                result[index] = builder.CreateString(strings[index]);
            }
            return result;
        }
    }
}
