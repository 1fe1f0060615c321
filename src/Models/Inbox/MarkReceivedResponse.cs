/*
 * Reply to marking a message received; it carries no fields.
 */
namespace Platform.Sdk.Models.Inbox
{
    public class MarkReceivedResponse
    {

        public MarkReceivedResponse()
        {
        }
    }
}
