/*
 * A purchase denial code and message; both are private, so they can only be seen through ToString.
 */
namespace Platform.Sdk.Models.Commerce
{
  public class PurchaseDenial
  {
    private long code;
    private string message;
    public PurchaseDenial(long code, string message )
    {
      this.code = code;
      this.message = message;
    }
    public override string ToString()
    {
      return string.Format("PurchaseQueryResposne<code:{0},message:{1}>", code, message);
    }
  }
}
