/*
 * Immutable pair of an auth token and its auth type, both set once by the constructor.
 */
namespace Platform.Sdk.Models.Account {
	public class AuthRequest {
		public readonly string AuthToken;
		public readonly string AuthType;

		public AuthRequest(string authToken, string authType) {
			AuthToken = authToken;
			AuthType = authType;
		}
	}
}
