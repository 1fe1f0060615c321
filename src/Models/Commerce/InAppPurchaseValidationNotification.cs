/*
 * Reports an in-app purchase validation result with its success flag, status, message, invoice id
 * and store properties.
 */
namespace Platform.Sdk.Models.Commerce
{
  public class InAppPurchaseValidationNotification
  {
    public bool isSuccess;
    public InAppValidationStatus status;
    public string message;
    public string invoiceId;
    public InAppPurchaseProperties iapProperties;
  }
}
