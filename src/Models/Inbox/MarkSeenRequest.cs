/*
 * Request naming, by its id, the inbox message to mark as seen.
 */
namespace Platform.Sdk.Models.Inbox
{
    public class MarkSeenRequest
    {
        public readonly string messageId;

        public MarkSeenRequest(string messageId)
        {
            this.messageId = messageId;
        }
    }
}
