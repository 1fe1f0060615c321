/*
 * Holds the client ID plus client and device details for registration, all readonly and fixed at
 * construction; unlike the login request it carries no auth token or auth type.
 */
namespace Platform.Sdk.Models.Account {
	public class RegisterRequest {
		public readonly string ClientID;
		public readonly string ClientTypeAccessKey;
		public readonly string DeviceType;
		public readonly string DeviceModel;
		public readonly string DeviceID;
		public readonly string ClientVersion;

		/// <summary>
		/// Stores every argument as given, with no null or format checks.
		/// </summary>
		public RegisterRequest(string clientId, string clientTypeAccessKey, string deviceType, string deviceModel, string deviceId, string clientVersion) {
			ClientID = clientId;
			ClientTypeAccessKey = clientTypeAccessKey;
			DeviceType = deviceType;
			DeviceModel = deviceModel;
			DeviceID = deviceId;
			ClientVersion = clientVersion;
		}
	}
}
