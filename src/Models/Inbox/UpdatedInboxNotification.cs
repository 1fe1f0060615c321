/*
 * Notice that an inbox message changed, naming the message by its id. ReadFb reads the FlatBuffers
 * root from the buffer with the generated client_inbox reader and copies its MessageId into a new
 * instance.
 */
using Google.FlatBuffers;

namespace Platform.Sdk.Models.Inbox
{
    public class UpdatedInboxNotification
    {
        public readonly string messageId;

        public UpdatedInboxNotification(string messageId)
        {
            this.messageId = messageId;
        }

        public static UpdatedInboxNotification ReadFb(ByteBuffer bytes)
        {
            var fb = com.daldedor.studio.contracts.client_inbox.UpdatedInboxNotification.GetRootAsUpdatedInboxNotification(bytes);
            return new UpdatedInboxNotification(fb.MessageId);
        }
    }
}
