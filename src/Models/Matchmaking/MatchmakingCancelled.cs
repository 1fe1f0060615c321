/*
 * Notice that matchmaking was cancelled, tagged with its transaction id.
 */
namespace Platform.Sdk.Models.Matchmaking
{
    public class MatchmakingCancelled
    {
        public readonly long txid;

        public MatchmakingCancelled(long txid)
        {
            this.txid = txid;
        }
    }
}
