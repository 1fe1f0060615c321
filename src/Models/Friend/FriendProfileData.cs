/*
 * One keyed profile value with its version; ToString shows all three fields.
 */
namespace Platform.Sdk.Models.Friend
{
  public class FriendProfileData
  {
    public string key;
    public string data;
    public long version;

    public override string ToString()
    {
      return $"FriendProfileData<key: {key}, data: {data}, version: {version}>";
    }
  }
}
