/*
 * Response to sending a friend request, carrying only a message.
 */
namespace Platform.Sdk.Models.Friend
{
  public class SendFriendRequestResponse
  {
    public string message;
  }
}
