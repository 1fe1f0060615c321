/*
 * Response to rejecting a friend request, carrying only a message.
 */
namespace Platform.Sdk.Models.Friend
{
  public class RejectFriendRequestResponse
  {
    public string message;
  }
}
