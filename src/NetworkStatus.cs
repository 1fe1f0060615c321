/*
 * Declares four connection states: connected, reconnecting, failed reconnection and closed.
 */
namespace Platform.Sdk
{
    public enum NetworkStatus
    {
        Connected,
        Reconnecting,
        ReconnectFailed,
        Closed
    }
}
