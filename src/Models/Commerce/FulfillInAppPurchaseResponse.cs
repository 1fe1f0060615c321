/*
 * Empty response type for in-app purchase fulfillment; it carries no fields.
 */
namespace Platform.Sdk.Models.Commerce
{
  public class FulfillInAppPurchaseResponse
  {
  }
}
