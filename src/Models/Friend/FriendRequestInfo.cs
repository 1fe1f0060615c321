/*
 * A friend request with its id, the other account's id, screen name, profile data, online flag and
 * signed account id; the online field binds to JSON under its own name.
 */
using System.Collections.Generic;
using Platform.Sdk.Util;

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
      return $"FriendRequestInfo<friendRequestId: {friendRequestId}, friendAccountId: {friendAccountId}, friendScreenName: {friendScreenName}, friendProfileData: [{friendProfileData.DumpList()}], online: {online}, signedAccountId: {signedAccountId}>";
    }
  }
}
