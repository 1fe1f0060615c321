/*
 * Carries the auth token, auth type and client and device details for a login as readonly fields,
 * each assigned once in the constructor and fixed afterwards.
 */
namespace Platform.Sdk.Models.Account {
	public class LoginRequest {
		public readonly string AuthToken;
		public readonly string AuthType;
		public readonly string ClientTypeAccessKey;
		public readonly string DeviceType;
		public readonly string DeviceModel;
		public readonly string DeviceID;
		public readonly string ClientVersion;

		/// <summary>
		/// Each parameter maps onto the field of the same position, with no validation, so null
		/// values pass through unchanged.
		/// </summary>
		public LoginRequest(string authToken, string authType, string clientTypeAccessKey, string deviceType, string deviceModel, string deviceId, string clientVersion) {
			AuthToken = authToken;
			AuthType = authType;
			ClientTypeAccessKey = clientTypeAccessKey;
			DeviceType = deviceType;
			DeviceModel = deviceModel;
			DeviceID = deviceId;
			ClientVersion = clientVersion;
		}
	}
}
