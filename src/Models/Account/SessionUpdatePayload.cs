/*
 * Wraps a single token string, fixed at construction, for a session update.
 */
namespace Platform.Sdk.Models.Account {
	public class SessionUpdatePayload {
		public readonly string Token;

		public SessionUpdatePayload(string token) {
			Token = token;
		}
	}
}
