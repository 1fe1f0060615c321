/*
 * Coupon codes to verify, with the locale to use for localized text.
 */
using System.Collections.Generic;

namespace Platform.Sdk.Models.Commerce
{
  public class VerifyCouponsRequest
  {
    public List<string> couponCodes;
    public string locale;
  }
}
