/*
 * Accepts a received DirectMatchInvitation under a transaction id and attaches context bytes of
 * its own.
 */
namespace Platform.Sdk.Models.Matchmaking
{
    public class AcceptDirectMatch 
    {
        public readonly long txid;
        public readonly DirectMatchInvitation invitation;
        public readonly byte[] context;

        public AcceptDirectMatch(long txid, DirectMatchInvitation invitation, byte[] context)
        {
            this.txid = txid;
            this.invitation = invitation;
            this.context = context;
        }
    }
}
