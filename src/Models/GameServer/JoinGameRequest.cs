/*
 * Request to join a game with a ticket and an optional signed match context, which is null when
 * omitted.
 */
namespace Platform.Sdk.Models.GameServer
{
  public class JoinGameRequest
  {
    public readonly string ticket;
    public readonly SignedMatchContext matchContext;

    public JoinGameRequest(string ticket, SignedMatchContext matchContext = null)
    {
      this.ticket = ticket;
      this.matchContext = matchContext;
    }
  }
}
