/*
 * List of blocked accounts.
 */
using System.Collections.Generic;

namespace Platform.Sdk.Models.Friend
{
  public class GetAllBlockedResponse
  {
    public List<BlockedInfo> blockedInfos;
  }
}
