/*
 * Reply to marking a message seen; it carries no fields.
 */
namespace Platform.Sdk.Models.Inbox
{
    public class MarkSeenResponse
    {
    }
}
