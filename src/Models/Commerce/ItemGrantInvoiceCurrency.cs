/*
 * Currency name and quantity granted by an item-grant invoice.
 */
using System;

namespace Platform.Sdk.Models.Commerce
{
  [Obsolete]
  public class ItemGrantInvoiceCurrency
  {
    public string name;
    public int quantity;
  }
}
