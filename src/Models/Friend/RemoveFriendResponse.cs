/*
 * Empty response for removing a friend; it carries no fields.
 */
namespace Platform.Sdk.Models.Friend
{
  public class RemoveFriendResponse
  {
  }
}
