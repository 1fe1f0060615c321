/*
 * A friend entry with ids, screen name, profile data, an online flag and a signed account id;
 * isOnline binds to the JSON key "online". ToString renders the profile data through DumpList.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Platform.Sdk.Util;

namespace Platform.Sdk.Models.Friend
{
  public class FriendInfo
  {
    public string friendshipId;
    public string friendAccountId;
    public string friendScreenName;
    public List<FriendProfileData> friendProfileData;

    [JsonProperty("online")]
    public bool isOnline;

    public SignedAccountId signedAccountId;

    public override string ToString()
    {
      return "FriendInfo([friendshipId:" + friendshipId
        + "][friendAccountId:" + friendAccountId + "]"
        + $"[friendScreenName:{friendScreenName}][isOnline:{isOnline}][signedAccountId:{signedAccountId}]"
        + "[friendProfileData:" + friendProfileData.DumpList() + "])";
    }
  }
}
