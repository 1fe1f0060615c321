/*
 * A blocked account's id and screen name.
 */
namespace Platform.Sdk.Models.Friend
{
  public class BlockedInfo
  {
    public string blockedAccountId;
    public string blockedScreenName;
  }
}
