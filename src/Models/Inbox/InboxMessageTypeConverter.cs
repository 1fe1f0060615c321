/*
 * Maps the inbox message type enum from the generated client_inbox contract onto the SDK's own
 * InboxMessageType, one case per value. Four values are mapped: CSR_GRANT, FRIEND_REQUEST,
 * MATCH_REQUEST and GENERAL.
 */
using System;

namespace Platform.Sdk.Models.Inbox
{
    public class InboxMessageTypeConverter {
        public static InboxMessageType transform(com.daldedor.studio.contracts.client_inbox.InboxMessageType clientInboxMessageType)
        {
            switch (clientInboxMessageType)
            {
                case com.daldedor.studio.contracts.client_inbox.InboxMessageType.CSR_GRANT:
                    return InboxMessageType.CSR_GRANT;
                case com.daldedor.studio.contracts.client_inbox.InboxMessageType.FRIEND_REQUEST:
                    return InboxMessageType.FRIEND_REQUEST;
                case com.daldedor.studio.contracts.client_inbox.InboxMessageType.MATCH_REQUEST:
                    return InboxMessageType.MATCH_REQUEST;
                case com.daldedor.studio.contracts.client_inbox.InboxMessageType.GENERAL:
                    return InboxMessageType.GENERAL;
                // Any other contract value throws ArgumentException, so a type added to the
                // contract also needs a case here.
                default:
                    throw new ArgumentException("Unknown purchase status from the client_inbox contract.");
            }
        }
    }
}
