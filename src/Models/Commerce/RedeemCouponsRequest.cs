/*
 * Coupon codes to redeem, with the locale to use for localized text.
 */
using System.Collections.Generic;

namespace Platform.Sdk.Models.Commerce
{
  public class RedeemCouponsRequest
  {
    public List<string> couponCodes;
    public string locale;
  }
}
