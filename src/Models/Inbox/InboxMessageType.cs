/*
 * Kinds of inbox message, numbered from zero in declared order.
 */
namespace Platform.Sdk.Models.Inbox
{
    public enum InboxMessageType
    {
        CSR_GRANT,
        FRIEND_REQUEST,
        MATCH_REQUEST,
        GENERAL
    }
}
