/*
 * Carries one STOMP frame's command, content type, payload, receipt data and instance id.
 */
namespace Platform.Sdk.Stomp
{
    public struct StompFrame
    {
        public string Command;
        public string ContentType;
        public string Payload;
        public string Receipt;
        public int? ReceiptId;
        public string InstanceId;
    }
}
