/*
 * One purchase line made of a shop offering id and a quantity; ("sword", 2) prints as
 * "(id:sword,quantity:2)".
 */
namespace Platform.Sdk.Models.Commerce
{
  public class PurchaseRequestDatum
  {
    public string shopOfferingId;
    public int quantity;
    public PurchaseRequestDatum(string shopOfferingId, int quantity)
    {
      this.shopOfferingId = shopOfferingId;
      this.quantity = quantity;
    }
    public override string ToString()
    {
      return string.Format("(id:{0},quantity:{1})", shopOfferingId, quantity);
    }
  }
}
