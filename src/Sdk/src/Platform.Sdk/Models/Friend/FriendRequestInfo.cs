using System.Collections.Generic;

namespace Platform.Sdk.Models.Friend
{
  public class FriendRequestInfo
  {
    public string friendRequestId;
    public string friendAccountId;
    public string friendScreenName;
    public List<FriendProfileData> friendProfileData;
    public bool online;
    public SignedAccountId signedAccountId;

    public override string ToString()
    {
      return $"FriendRequestInfo<friendRequestId: {friendRequestId}, friendAccountId: {friendAccountId}, friendScreenName: {friendScreenName}, friendProfileData: [{string.Join(", ", friendProfileData)}], online: {online}, signedAccountId: {signedAccountId}>";
    }
  }
}
