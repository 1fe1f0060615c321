/*
 * Response to accepting a friend request, carrying only a message.
 */
namespace Platform.Sdk.Models.Friend
{
  public class AcceptFriendRequestResponse
  {
    public string message;
  }
}
