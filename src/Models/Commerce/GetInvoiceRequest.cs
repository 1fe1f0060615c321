/*
 * Request naming the single invoice to fetch by its id.
 */
namespace Platform.Sdk.Models.Commerce
{
  public class GetInvoiceRequest
  {
    public readonly string invoiceId;

    public GetInvoiceRequest(string invoiceId)
    {
      this.invoiceId = invoiceId;
    }
  }
}
