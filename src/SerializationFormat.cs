/*
 * Declares two serialization formats, FlatBuffers and JSON, as enum values.
 */
namespace Platform.Sdk
{
    public enum SerializationFormat
    {
        FlatBuffers,
        Json
    }
}
