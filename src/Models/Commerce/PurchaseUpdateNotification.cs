/*
 * Mutable purchase update whose invoice status is kept as a string in purchaseStatus, with
 * invoiceStatus converting on every get and set.
 */
namespace Platform.Sdk.Models.Commerce {

	public class PurchaseUpdateNotification {

		public string invoiceId;
		public bool isSuccess;
		public string purchaseStatus;
		public string message;
		public string engineResponse;
		public long completionTime;
		public InAppPurchaseProperties iapProperties;

		public InvoiceStatus invoiceStatus {
			get { return InvoiceStatusConverter.FromString(purchaseStatus); }
			set { purchaseStatus = value.ToString(); }
		}

		public bool IsInAppPurchase {
			// True exactly when iapProperties is set.
			get { return iapProperties != null; }
		}
	}
}
