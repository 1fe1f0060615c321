/*
 * Request to join a game under a transaction id, naming the matchmaking token, the region and the
 * ticket. ToString prints all four as name: value pairs.
 */
namespace Platform.Sdk.Models.Matchmaking
{
    public class JoinGame {
        public readonly long txid;
        public readonly string mmToken;
        public readonly string region;
        public readonly string ticket;

        public JoinGame(long txid, string mmToken, string region, string ticket)
        {
            this.txid = txid;
            this.mmToken = mmToken;
            this.region = region;
            this.ticket = ticket;
        }
        
        public override string ToString()
        {
            return $"{nameof(txid)}: {txid}, {nameof(mmToken)}: {mmToken}, {nameof(region)}: {region}, {nameof(ticket)}: {ticket}";
        }
    }
}
