/*
 * Proposes a direct match to the account in the signed id, under a transaction id and with context
 * bytes.
 */
namespace Platform.Sdk.Models.Matchmaking
{
    public class ProposeDirectMatch 
    {
        public readonly long txid;
        public readonly SignedAccountId targetAccountId;
        public readonly byte[] context;

        public ProposeDirectMatch(long txid, SignedAccountId targetAccountId, byte[] context)
        {
            this.txid = txid;
            this.targetAccountId = targetAccountId;
            this.context = context;
        }
    }
}
