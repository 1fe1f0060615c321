/*
 * Request to fulfill a Google purchase, identified by package name, product id and purchase token,
 * which are all readonly after construction; the gameContext bytes stay a writable field.
 */
namespace Platform.Sdk.Models.Commerce
{
  public class FulfillGoogleInAppPurchaseRequest
  {
    public readonly string packageName;
    public readonly string productId;
    public readonly string purchaseToken;
    public byte[] gameContext;

    public FulfillGoogleInAppPurchaseRequest(string packageName, string productId, string purchaseToken, byte[] gameContext)
    {
      this.packageName = packageName;
      this.productId = productId;
      this.purchaseToken = purchaseToken;
      this.gameContext = gameContext;
    }
  }
}
