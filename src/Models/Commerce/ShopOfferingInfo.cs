/*
 * Mutable record of a shop offering: identity, creator, time window, name, sale limit and sold
 * count, price and offering data as strings, and deletion state.
 */
namespace Platform.Sdk.Models.Commerce {

	public class ShopOfferingInfo {
		public string app;
		public string shopOfferingId;
		public string creatorId;
		public long createdOn;
		public long offerStartsOn;
		public long offerEndsOn;
		public string name;
		public string description;
		public bool limited;
		public long limitCount;
		public long soldCount;
		public string priceData;
		public string offeringData;
		public bool deleted;
		public long deletedOn;

		/// <summary>
		/// Leaves every field at its default, null strings, zero numbers and false flags, for code
		/// that fills the fields afterwards.
		/// </summary>
		public ShopOfferingInfo() {
		}

		/// <summary>
		/// Copies each argument into the field of the same name, in declaration order, without
		/// checks.
		/// </summary>
		public ShopOfferingInfo(string app, string shopOfferingId, string creatorId, long createdOn, long offerStartsOn, long offerEndsOn, string name, string description, bool limited, long limitCount, long soldCount, string priceData, string offeringData, bool deleted, long deletedOn) {
			this.app = app;
			this.shopOfferingId = shopOfferingId;
			this.creatorId = creatorId;
			this.createdOn = createdOn;
			this.offerStartsOn = offerStartsOn;
			this.offerEndsOn = offerEndsOn;
			this.name = name;
			this.description = description;
			this.limited = limited;
			this.limitCount = limitCount;
			this.soldCount = soldCount;
			this.priceData = priceData;
			this.offeringData = offeringData;
			this.deleted = deleted;
			this.deletedOn = deletedOn;
		}
	}
}
