/*
 * Incoming and outgoing friend request lists; ToString joins each list with commas, and
 * string.Join throws if either list is null.
 */
using System.Collections.Generic;

namespace Platform.Sdk.Models.Friend
{
  public class GetAllFriendRequestsResponse
  {
    public List<FriendRequestInfo> incomingFriendRequests;
    public List<FriendRequestInfo> outgoingFriendRequests;

    public override string ToString()
    {
      return
        "GetAllFriendRequestsResponse<incomingFriendRequests: [" + string.Join(", ", incomingFriendRequests) +
        "], outgoingFriendRequests: [" + string.Join(", ", outgoingFriendRequests) + "]>";
    }
  }
}
