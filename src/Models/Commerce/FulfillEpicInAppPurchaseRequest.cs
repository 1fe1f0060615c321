/*
 * Request to fulfill an Epic purchase from its entitlement token; the token is readonly, while the
 * gameContext bytes remain reassignable.
 */
namespace Platform.Sdk.Models.Commerce
{
  public class FulfillEpicInAppPurchaseRequest
  {
    public readonly string entitlementToken;
    public byte[] gameContext;

    public FulfillEpicInAppPurchaseRequest(string entitlementToken, byte[] gameContext)
    {
      this.entitlementToken = entitlementToken;
      this.gameContext = gameContext;
    }
  }
}
