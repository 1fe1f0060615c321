/*
 * A message type label paired with a string payload, both set once at construction.
 */
namespace Platform.Sdk.Models.WebSocket
{
    public class GlobalMessage
    {
        public string messageType { get; }
        public string payload { get; }
        
        public GlobalMessage(string messageType, string payload)
        {
            this.messageType = messageType;
            this.payload = payload;
        }
    }
}
