/*
 * A friend's online flag and ptcsAccountGuid, both readonly once constructed.
 */
namespace Platform.Sdk.Models.Friend
{
  public class GetFriendOnlineStatusResponse
  {
    public readonly bool isOnline;
    public readonly string friendPtcsAccountGuid;

    public GetFriendOnlineStatusResponse(bool isOnline, string friendFriendPtcsGuid)
    {
      this.isOnline = isOnline;
      friendPtcsAccountGuid = friendFriendPtcsGuid;
    }
  }
}
