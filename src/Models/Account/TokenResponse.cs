/*
 * Pairs an access token with account data as a string, both readonly after construction.
 */
namespace Platform.Sdk.Models.Account {
	public class TokenResponse {
		public readonly string AccessToken;
		public readonly string AccountData;

		public TokenResponse(string accessToken, string accountData) {
			AccessToken = accessToken;
			AccountData = accountData;
		}
	}
}
