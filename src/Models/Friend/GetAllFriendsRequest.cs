/*
 * Request for all friends, with an external token and profile keys; the key list is kept as
 * passed.
 */
using System.Collections.Generic;

namespace Platform.Sdk.Models.Friend
{
  public class GetAllFriendsRequest
  {
    public readonly string externalToken;
    public readonly List<string> profileKeys;

    public GetAllFriendsRequest(string externalToken, List<string> keys)
    {
      this.externalToken = externalToken;
      profileKeys = keys;
    }
  }
}
