/*
 * Build and engine identifiers reported by the game service: image, commit, SDK version, engine
 * source and engine version.
 */
namespace Platform.Sdk.Models.GameServer
{
  public class ServiceInfoResponse
  {
    public string image;
    public string commit;
    public string sdkVersion;
    public string engineSource;
    public string engineVersion;
  }
}
