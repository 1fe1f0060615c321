/*
 * Reports a coupon code's validation status, its current redemption count, the count it would
 * reach after redeeming, the limit, and localized name and error text.
 */
namespace Platform.Sdk.Models.Commerce
{
  public class CouponStatusData
  {
    public string couponCode;
    public string productId;
    public string validationStatus;
    public int totalRedeemed;
    public int totalAfterRedemption;
    public int redemptionLimit;
    public string localizedName;
    public string localizedError;
    public string productLocId;
    public string grantedProductLocId;
    public string codeGroupName;
  }
}
