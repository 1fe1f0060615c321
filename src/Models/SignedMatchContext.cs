/*
 * A matchmaking token with its issue time, match context bytes and signature. ToString
 * interpolates the byte arrays directly, so they appear as the array type name, unlike
 * SignedAccountId, which prints hex.
 */
namespace Platform.Sdk.Models
{
    public class SignedMatchContext
    {
        public string mmToken;
        public long issuedAt;
        public byte[] matchContext;
        public byte[] signature;

        public SignedMatchContext(string mmToken, long issuedAt, byte[] matchContext, byte[] signature)
        {
            this.mmToken = mmToken;
            this.issuedAt = issuedAt;
            this.matchContext = matchContext;
            this.signature = signature;
        }
        
        public override string ToString()
        {
            return $"{nameof(mmToken)}: {mmToken}, {nameof(issuedAt)}: {issuedAt}, {nameof(matchContext)}: {matchContext}, {nameof(signature)}: {signature}";
        }
    }
}
