/*
 * Cancels a direct match aimed at one account and writes itself as a FlatBuffers message. WriteFb
 * encodes both nested signed values first, because FlatBuffers needs child offsets before it can
 * build the table that points to them. It then creates the CancelDirectMatch table and finishes
 * the buffer with that table as the root.
 */
using Google.FlatBuffers;
using Platform.Sdk.Flatbuffers;

namespace Platform.Sdk.Models.Matchmaking
{
    public class CancelDirectMatch 
    {
        public readonly SignedAccountId targetAccountId;
        public readonly SignedMatchContext signedMatchContext;

        public CancelDirectMatch(SignedAccountId targetAccountId, SignedMatchContext signedMatchContext)
        {
            this.targetAccountId = targetAccountId;
            this.signedMatchContext = signedMatchContext;
        }

        public void WriteFb(FlatBufferBuilder builder)
        {
            var targetAccountIdOffset = Encoders.EncodeSignedAccountId(builder, targetAccountId);
            var signedMatchContextOffset = Encoders.EncodeSignedMatchContext(builder, signedMatchContext);
            var offset = com.daldedor.studio.contracts.client_matchmaker.CancelDirectMatch.CreateCancelDirectMatch(builder,
                targetAccountIdOffset,
                signedMatchContextOffset);
            builder.Finish(offset.Value);
        }

    }
}
