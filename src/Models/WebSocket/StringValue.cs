/*
 * Immutable name and value pair, one per field of a SessionStart message.
 */
namespace Platform.Sdk.Models.WebSocket
{
    public class StringValue
    {
        public readonly string Name;
        public readonly string Value;

        public StringValue(string name, string value)
        {
            Name = name;
            Value = value;
        }
    }
}
