/*
 * One page of inbox messages, with a flag saying whether more exist and the key for requesting the
 * next page.
 */
using System.Collections.Generic;

namespace Platform.Sdk.Models.Inbox
{
    public class LatestInboxMessagesResponse
    {
        public List<InboxMessageInfo> inboxMessages;
        public bool hasMoreMessages;
        public string paginationContinueKey;
    }
}
