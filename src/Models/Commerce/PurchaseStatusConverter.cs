/*
 * Maps the client_commerce contract's purchase status onto the SDK's own PurchaseStatus, one case
 * for each of four statuses, and throws for any other value.
 */
using System;

namespace Platform.Sdk.Models.Commerce {

	public class PurchaseStatusConverter {
		public static PurchaseStatus Transform(com.daldedor.studio.contracts.client_commerce.PurchaseStatus clientPurchaseStatus) {
			switch (clientPurchaseStatus)
			{
				case com.daldedor.studio.contracts.client_commerce.PurchaseStatus.DENIED:
					return PurchaseStatus.DENIED;
				case com.daldedor.studio.contracts.client_commerce.PurchaseStatus.MISSING_FUNDS:
					return PurchaseStatus.MISSING_FUNDS;
				case com.daldedor.studio.contracts.client_commerce.PurchaseStatus.IN_PROGRESS:
					return PurchaseStatus.IN_PROGRESS;
				case com.daldedor.studio.contracts.client_commerce.PurchaseStatus.PAID:
					return PurchaseStatus.PAID;
				default:
					// Reached by any contract value outside the four handled cases, including
					// numeric values with no named member, so callers must be ready for
					// ArgumentException.
					throw new ArgumentException("Unknown purchase status from the client_commerce contract.");
			}

		}
	}
}
