/*
 * Id of the joined game; ToString prints "gameId: " followed by the id.
 */
namespace Platform.Sdk.Models.GameServer
{
  public class JoinGameResponse
  {
    public string gameId;

    public override string ToString()
    {
      return "gameId: " + this.gameId;
    }
  }
}
