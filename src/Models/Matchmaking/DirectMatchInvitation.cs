/*
 * A signed invitation from another account to a direct match. It holds the sender, the matchmaking
 * token, the issue time, the shared context bytes and the signature, and AcceptDirectMatch carries
 * it back.
 */
namespace Platform.Sdk.Models.Matchmaking
{
    public class DirectMatchInvitation
    {
        public readonly string sourceAccountId;
        public readonly string mmToken;
        public readonly long issuedAt;
        public readonly byte[] sharedContext;
        public readonly byte[] signature;

        public DirectMatchInvitation(string sourceAccountId, string mmToken, long issuedAt, byte[] sharedContext, byte[] signature)
        {
            this.sourceAccountId = sourceAccountId;
            this.mmToken = mmToken;
            this.issuedAt = issuedAt;
            this.sharedContext = sharedContext;
            this.signature = signature;
        }
        
        public override string ToString()
        {
            // The byte arrays are interpolated directly, so they print as the type name
            // "System.Byte[]" rather than as their contents.
            return $"{nameof(sourceAccountId)}: {sourceAccountId}, {nameof(mmToken)}: {mmToken}, {nameof(issuedAt)}: {issuedAt}, {nameof(sharedContext)}: {sharedContext}, {nameof(signature)}: {signature}";
        }
    }
}
