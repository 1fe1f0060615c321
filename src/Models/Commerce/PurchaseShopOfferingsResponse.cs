/*
 * Result of a purchase call: the invoice id, the purchase status, a message, and the ids of any
 * shop offerings reported invalid, all set by the constructor.
 */
using System.Collections.Generic;

namespace Platform.Sdk.Models.Commerce
{
  public class PurchaseShopOfferingsResponse
  {
    public string invoiceId;
    public PurchaseStatus purchaseStatus;
    public string message;
    public List<string> invalidShopOfferings;

    public PurchaseShopOfferingsResponse(string invoiceId, PurchaseStatus purchaseStatus, string message, List<string> invalidShopOfferings)
    {
      this.invoiceId = invoiceId;
      this.purchaseStatus = purchaseStatus;
      this.message = message;
      this.invalidShopOfferings = invalidShopOfferings;
    }
  }
}
