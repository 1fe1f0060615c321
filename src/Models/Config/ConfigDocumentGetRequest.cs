/*
 * Requests one config document by id; ifNewerThan is null when the caller omits it.
 */
namespace Platform.Sdk.Models.Config
{
  public class ConfigDocumentGetRequest
  {
    public readonly string id;
    public readonly string ifNewerThan;

    public ConfigDocumentGetRequest(string id, string ifNewerThan = null)
    {
      this.id = id;
      this.ifNewerThan = ifNewerThan;
    }
  }
}
