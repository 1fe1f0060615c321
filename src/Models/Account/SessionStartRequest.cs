/*
 * Keeps two field-name constants marked obsolete, so the compiler warns on each use and points
 * callers to SessionFields.
 */
using System;

namespace Platform.Sdk.Models.Account {
	public class SessionStartRequest {
		[Obsolete("Use SessionFields.ClientSessionIdField instead")]
		public const string ClientSessionIdField = "client_session_id";
		[Obsolete("Use SessionFields.SkuIdField instead")]
		public const string SkuIdField = "sku_id";
	}
}
