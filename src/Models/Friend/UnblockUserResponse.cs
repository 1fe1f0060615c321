/*
 * Empty response for unblocking a user; it carries no fields.
 */
namespace Platform.Sdk.Models.Friend
{
  public class UnblockUserResponse
  {
  }
}
