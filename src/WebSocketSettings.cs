using System;

namespace Platform.Sdk
{
	/**
	 * WebSocketSettings specified internal Platform websocket connection behavior.
	 */
	public class WebSocketSettings
	{
		/** How long to wait for the connection to reestablish after receiving a great disconnect. */
		public TimeSpan ConnectAttemptTimeout = TimeSpan.FromSeconds(6);
		/** After this time elapses, give up on the reconnection attempt. */
		public TimeSpan ReconnectTimeout = TimeSpan.FromSeconds(33);     // 27 + (6 * 1)

		/** How long to wait before sending an outgoing heartbeat. */
		public TimeSpan InactivityHeartbeat = TimeSpan.FromSeconds(30);

		/** Connection will be dropped if no message is received within this time. */
		public TimeSpan HeartbeatTimeout = TimeSpan.FromSeconds(30);
		/// <summary>
		/// Internal, so only code in this assembly can set it; it defaults to false, so it stays
		/// off unless that code turns it on.
		/// </summary>
		internal bool StifleHeartbeat = false;
	}
}
