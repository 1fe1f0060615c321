/*
 * Translates the validation status enum from the client commerce contract into this SDK's own
 * InAppValidationStatus. Each known member maps to the member of the same name.
 */
using System;
using System.Linq;

namespace Platform.Sdk.Models.Commerce
{
  public class InAppValidationStatusConverter
  {
    /// <summary>
    /// Using a switch instead of a cast maps members by name rather than by numeric value, so a
    /// difference in member order between the two enums does not matter.
    /// </summary>
    public static InAppValidationStatus transform(com.daldedor.studio.contracts.client_commerce.InAppValidationStatus clientPurchaseStatus)
    {
      switch(clientPurchaseStatus)
      {
        case com.daldedor.studio.contracts.client_commerce.InAppValidationStatus.INVALID:
          return InAppValidationStatus.INVALID;
        case com.daldedor.studio.contracts.client_commerce.InAppValidationStatus.EXPIRED:
          return InAppValidationStatus.EXPIRED;
        case com.daldedor.studio.contracts.client_commerce.InAppValidationStatus.VALID:
          return InAppValidationStatus.VALID;
        case com.daldedor.studio.contracts.client_commerce.InAppValidationStatus.MISSING_SHOP_ITEM:
          return InAppValidationStatus.MISSING_SHOP_ITEM;
        case com.daldedor.studio.contracts.client_commerce.InAppValidationStatus.ALREADY_FULFILLED:
          return InAppValidationStatus.ALREADY_FULFILLED;
        case com.daldedor.studio.contracts.client_commerce.InAppValidationStatus.RETRYABLE_IAP_FAILURE:
          return InAppValidationStatus.RETRYABLE_IAP_FAILURE;
        case com.daldedor.studio.contracts.client_commerce.InAppValidationStatus.IAP_FAILURE:
          return InAppValidationStatus.IAP_FAILURE;
        case com.daldedor.studio.contracts.client_commerce.InAppValidationStatus.PLATFORM_INTERNAL_ERROR:
          return InAppValidationStatus.PLATFORM_INTERNAL_ERROR;
        // Any value without a case ends here with ArgumentException, for example a member added to
        // the contract or an out-of-range integer cast to the enum.
        default:
          throw new ArgumentException("Unknown InAppValidationStatus from the client_commerce contract.");
      }
    }
  }
}
