/*
 * Request naming, by its id, the inbox message to mark as received.
 */
namespace Platform.Sdk.Models.Inbox
{
    public class MarkReceivedRequest
    {
        public readonly string messageId;

        public MarkReceivedRequest(string messageId)
        {
            this.messageId = messageId;
        }
    }
}
