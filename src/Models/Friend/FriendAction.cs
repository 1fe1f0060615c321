/*
 * Input for a friend operation: an external token and the target's ptcsAccountGuid, both readonly.
 */
namespace Platform.Sdk.Models.Friend
{
  public class FriendAction
  {
    public readonly string externalToken;
    public readonly string ptcsAccountGuid;

    public FriendAction(string externalToken, string ptcsAccountGuid)
    {
      this.externalToken = externalToken;
      this.ptcsAccountGuid = ptcsAccountGuid;
    }
  }
}
