/*
 * Wallet snapshot made of the currency stacks plus one wallet-wide version number, both set by the
 * constructor.
 */
using System.Collections.Generic;

namespace Platform.Sdk.Models.Commerce
{
  public class GetWalletResponse
  {
    public List<CurrencyStackInfo> currencyStacks;
    public int version;

    public GetWalletResponse(List<CurrencyStackInfo> currencyStacks, int version)
    {
      this.currencyStacks = currencyStacks;
      this.version = version;
    }
  }
}
