/*
 * Turns an invoice status name into InvoiceStatus, falling back to STATUS_PARSE_ERROR when the
 * name does not parse.
 */
using System;

namespace Platform.Sdk.Models.Commerce
{
  public class InvoiceStatusConverter
  {
    public static InvoiceStatus FromString(string status)
    {
      var finalStatus = InvoiceStatus.STATUS_PARSE_ERROR;
      // Matching is case-sensitive; a null or unknown name is logged to standard error and gets
      // the fallback.
      if(!Enum.TryParse<InvoiceStatus> (status, out finalStatus))
      {
        finalStatus = InvoiceStatus.STATUS_PARSE_ERROR;
        Console.Error.WriteLine("Unexpected InvoiceStatus received: {0}", status);
      }
      return finalStatus;
    }
  }
}
