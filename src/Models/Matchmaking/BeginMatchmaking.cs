/*
 * Starts matchmaking under a transaction id, carrying context bytes.
 */
namespace Platform.Sdk.Models.Matchmaking
{
    public class BeginMatchmaking
    {
        public readonly long txid;
        public readonly byte[] context;

        public BeginMatchmaking(long txid, byte[] context)
        {
            this.txid = txid;
            this.context = context;
        }
    }
}
