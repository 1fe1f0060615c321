/*
 * Input for a friend operation carrying an external token and the target's ptcsAccountGuid and
 * ptcsScreenName, all readonly.
 */
namespace Platform.Sdk.Models.Friend
{
  public class NamedFriendAction
  {
    public readonly string externalToken;
    public readonly string ptcsAccountGuid;
    public readonly string ptcsScreenName;

    public NamedFriendAction(string externalToken, string ptcsAccountGuid, string ptcsScreenName)
    {
      this.externalToken = externalToken;
      this.ptcsAccountGuid = ptcsAccountGuid;
      this.ptcsScreenName = ptcsScreenName;
    }
  }
}
