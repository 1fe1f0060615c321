/*
 * Describes one inbox message: its sender, recipient, type, string key-value data, and timestamps
 * for creation, expiry, receipt and being seen.
 */
using System.Collections.Generic;

namespace Platform.Sdk.Models.Inbox
{
    public class InboxMessageInfo
    {
        public string messageId;
        public string senderId;
        public string recipientId;
        public long expiresOn;
        public long createdOn;
        public InboxMessageType type;
        public Dictionary<string, string> data;
        public long receivedOn;
        public long seenOn;
    }
}
