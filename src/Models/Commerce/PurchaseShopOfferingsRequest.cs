/*
 * Purchase request for one or more shop offering lines, with an idempotency key and gameContext
 * bytes; the line list and the key are readonly, and the list is kept as passed.
 */
using System.Collections.Generic;

namespace Platform.Sdk.Models.Commerce
{
  public class PurchaseShopOfferingsRequest
  {
    public readonly List<PurchaseRequestDatum> purchaseRequestDetails;
    public readonly string idempotencyKey;
    public byte[] gameContext;

    public PurchaseShopOfferingsRequest(List<PurchaseRequestDatum> purchaseRequestDetails, string idempotencyKey, byte[] gameContext)
    {
      this.purchaseRequestDetails = purchaseRequestDetails;
      this.idempotencyKey = idempotencyKey;
      this.gameContext = gameContext;
    }
  }
}
