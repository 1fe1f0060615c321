/*
 * Per-coupon redemption results, with the locale used and a request-level localized error.
 */
using System.Collections.Generic;

namespace Platform.Sdk.Models.Commerce
{
  public class RedeemCouponsResponse
  {
    public List<CouponRedeemData> redeemCouponResults;
    public string locale;
    public string localizedError;
  }
}
