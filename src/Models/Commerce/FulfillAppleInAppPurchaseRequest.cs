/*
 * Request to fulfill an Apple purchase from its receipt data; the receipt is readonly, while the
 * gameContext bytes remain reassignable.
 */
namespace Platform.Sdk.Models.Commerce
{
  public class FulfillAppleInAppPurchaseRequest
  {
    public readonly string receiptData;
    public byte[] gameContext;
    
    public FulfillAppleInAppPurchaseRequest(string receiptData, byte[] gameContext)
    {
      this.receiptData = receiptData;
      this.gameContext = gameContext;
    }
  }
}
