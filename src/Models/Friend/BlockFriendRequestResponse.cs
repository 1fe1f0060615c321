/*
 * Response to a block action, carrying only a message.
 */
namespace Platform.Sdk.Models.Friend
{
  public class BlockFriendRequestResponse
  {
    public string message;
  }
}
