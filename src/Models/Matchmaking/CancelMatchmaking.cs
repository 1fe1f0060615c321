/*
 * Asks to cancel the matchmaking identified by a transaction id.
 */
namespace Platform.Sdk.Models.Matchmaking
{
    public class CancelMatchmaking 
    {
        public readonly long txid;

        public CancelMatchmaking(long txid)
        {
            this.txid = txid;
        }
    }
}
