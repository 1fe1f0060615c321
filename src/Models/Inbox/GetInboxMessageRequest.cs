/*
 * Request naming, by its id, the single inbox message to fetch.
 */
namespace Platform.Sdk.Models.Inbox
{
    public class GetInboxMessageRequest
    {
        public readonly string messageId;

        public GetInboxMessageRequest(string messageId)
        {
            this.messageId = messageId;
        }
    }
}
