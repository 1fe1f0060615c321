/*
 * One granted inventory item, given by a hi/lo pair, with its quantity.
 */
using System;

namespace Platform.Sdk.Models.Commerce
{
  [Obsolete]
  public class ItemGrantInvoiceItem
  {
    public long hi;
    public long lo;
    public int quantity;
  }
}
