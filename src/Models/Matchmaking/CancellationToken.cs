/*
 * A signed token tied to a matchmaking token and an issue time. ReadFb reads the root
 * CancellationToken table from a FlatBuffers buffer and copies the token, the issue time and the
 * signature bytes into a new instance.
 */
using Google.FlatBuffers;

namespace Platform.Sdk.Models.Matchmaking
{
    public class CancellationToken
    {
        public readonly string mmToken;
        public readonly long issuedAt;
        public readonly byte[] signature;

        public CancellationToken(string mmToken, long issuedAt, byte[] signature)
        {
            this.mmToken = mmToken;
            this.issuedAt = issuedAt;
            this.signature = signature;
        }

        public static CancellationToken ReadFb(ByteBuffer bytes)
        {
            var fb = com.daldedor.studio.contracts.client_matchmaker.CancellationToken.GetRootAsCancellationToken(bytes);
            return new CancellationToken(fb.MmToken, fb.IssuedAt, fb.GetSignatureArray());
        }
    }
}
