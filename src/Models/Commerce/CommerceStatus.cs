/*
 * Outcomes of shop purchases, invoices and in-app purchase checks. InvoiceStatus adds
 * STATUS_PARSE_ERROR to PurchaseStatus's four values, which share names and order.
 */
namespace Platform.Sdk.Models.Commerce
{
  public enum PurchaseStatus
  {
    DENIED,
    MISSING_FUNDS,
    IN_PROGRESS,
    PAID
  }

  public enum InvoiceStatus
  {
    DENIED,
    MISSING_FUNDS,
    IN_PROGRESS,
    PAID,
    STATUS_PARSE_ERROR
  }

  public enum InAppValidationStatus
  {
    INVALID,
    EXPIRED,
    VALID,
    MISSING_SHOP_ITEM,
    ALREADY_FULFILLED,
    RETRYABLE_IAP_FAILURE,
    IAP_FAILURE,
    PLATFORM_INTERNAL_ERROR
  }
}
