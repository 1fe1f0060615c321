/*
 * Invoice record holding its app, id, three timestamps, current and final status, failure reason
 * and meta. The details are kept as raw JSON text and parsed on request into InvoiceDetails.
 */
using Newtonsoft.Json;

namespace Platform.Sdk.Models.Commerce
{
  public class InvoiceInfo
  {
    public string app;
    public string invoiceId;
    public long createdOn;
    public long startedOn;
    public long finishedOn;
    public string currentStatus;
    public string finalStatus;
    public string failureReason;
    public string invoiceDetails;
    public string meta;

    public InvoiceInfo()
    {

    }
    public InvoiceInfo(string app, string invoiceId, long createdOn,
      long startedOn, long finishedOn, string currentStatus, string finalStatus,
      string failureReason, string invoiceDetails, string meta)
    {
      this.app = app;
      this.invoiceId = invoiceId;
      this.createdOn = createdOn;
      this.startedOn = startedOn;
      this.finishedOn = finishedOn;
      this.currentStatus = currentStatus;
      this.finalStatus = finalStatus;
      this.failureReason = failureReason;
      this.invoiceDetails = invoiceDetails;
      this.meta = meta;
    }
    public InvoiceDetails GetInvoiceDetails()
    {
      // Parses again on every call without caching; null text returns null, and malformed JSON
      // makes JsonConvert throw.
      return invoiceDetails != null ? JsonConvert.DeserializeObject<InvoiceDetails>(invoiceDetails) : null;
    }
    /// <summary>
    /// Formatting calls GetInvoiceDetails, so ToString parses the details too and fails in the same
    /// way on malformed JSON.
    /// </summary>
    public override string ToString()
    {
      return string.Format("InvoiceInfo<app:{0}," +
          "invoiceId:{1}," +
          "createdOn:{2}," +
          "startedOn:{3}," +
          "finishedOn:{4}," +
          "currentStatus:{5}," +
          "finalStatus:{6}," +
          "failureReason:{7}," +
          "invoiceDetails:{8}," +
          "meta:{9}>", app, invoiceId, createdOn, startedOn, finishedOn, currentStatus,
          finalStatus, failureReason, GetInvoiceDetails(), meta);
    }
  }
}
