/*
 * Action input that holds only an external token.
 */
namespace Platform.Sdk.Models.Friend
{
  public class SelfAction
  {
    public readonly string externalToken;

    public SelfAction(string externalToken)
    {
      this.externalToken = externalToken;
    }
  }
}
