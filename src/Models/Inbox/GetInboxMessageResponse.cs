/*
 * Response wrapping the one inbox message a fetch returns.
 */
namespace Platform.Sdk.Models.Inbox
{
    public class GetInboxMessageResponse
    {
        public InboxMessageInfo inboxMessageInfo;
    }
}
