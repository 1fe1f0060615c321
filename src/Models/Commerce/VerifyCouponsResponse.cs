/*
 * Per-coupon verification results, with the locale used and an overall localized error.
 */
using System.Collections.Generic;

namespace Platform.Sdk.Models.Commerce
{
  public class VerifyCouponsResponse
  {
    public List<CouponStatusData> couponResults;
    public string locale;
    public string localizedError;
  }
}
