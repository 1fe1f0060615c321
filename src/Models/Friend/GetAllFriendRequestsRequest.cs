/*
 * Request for all friend requests, carrying an external token and the profile keys to include.
 */
using System.Collections.Generic;

namespace Platform.Sdk.Models.Friend
{
  public class GetAllFriendRequestsRequest
  {
    public readonly string externalToken;
    public readonly List<string> profileKeys;

    public GetAllFriendRequestsRequest(string externalToken, List<string> profileKeys)
    {
      this.externalToken = externalToken;
      this.profileKeys = profileKeys;
    }
  }
}
