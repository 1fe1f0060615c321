/*
 * Holds one wallet entry: a currency id and name, a version number and the held quantity, stored
 * as a long.
 */
namespace Platform.Sdk.Models.Commerce
{
  public class CurrencyStackInfo
  {
    public int currencyId;
    public string name;
    public int version;
    public long quantity;

    public CurrencyStackInfo(int currencyId, string name, int version, long quantity)
    {
      this.currencyId = currencyId;
      this.name = name;
      this.version = version;
      this.quantity = quantity;
    }
  }
}
