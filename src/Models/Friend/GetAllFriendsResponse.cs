/*
 * List of friends returned by a friends query.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Platform.Sdk.Models.Friend
{
  public class GetAllFriendsResponse
  {
    public List<FriendInfo> friendInfos;
  }
}
