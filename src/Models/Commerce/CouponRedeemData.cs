/*
 * Carries the outcome of redeeming one coupon code: whether it succeeded, the redemption count
 * against its limit, localized text, and the currency, items and collections granted to the
 * player.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Platform.Sdk.Models.Commerce
{
  public class CouponRedeemData
  {
    public string couponCode;
    public string productId;
    public bool redemptionSuccessful;
    public int totalRedeemed;
    public int redemptionLimit;
    public string localizedName;
    public string localizedError;
    [Obsolete("Obsolete; use createdCurrency, createdItems and createdCollections instead")]
    public ItemGrantInvoiceInfo invoice;
    public string productLocId;
    public string grantedProductLocId;
    public string codeGroupName;
    public List<PlayerCurrency> grantedCurrency;
    public List<PlayerItem> grantedItems;
    public List<PlayerCollection> grantedCollections;
  }
}
