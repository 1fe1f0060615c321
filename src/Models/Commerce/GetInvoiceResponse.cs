/*
 * Wraps a single InvoiceInfo, with a parameterless constructor for deserialization and a second
 * one that sets the invoice directly.
 */
using Newtonsoft.Json;

namespace Platform.Sdk.Models.Commerce
{
  [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
  public class GetInvoiceResponse
  {
    public InvoiceInfo invoiceInfo;

    public GetInvoiceResponse()
    {

    }

    public GetInvoiceResponse(InvoiceInfo invoiceInfo)
    {
      this.invoiceInfo = invoiceInfo;
    }

    /// <summary>
    /// Returns the wrapped instance itself, or null when none was set.
    /// </summary>
    public InvoiceInfo ToInvoiceInfo()
    {
      return this.invoiceInfo;
    }
  }
}
