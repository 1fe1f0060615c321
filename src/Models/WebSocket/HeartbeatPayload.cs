/*
 * Heartbeat timestamp; the default constructor records local time as DateTime ticks, each 100
 * nanoseconds.
 */
using System;

namespace Platform.Sdk.Models.WebSocket
{
    public class HeartbeatPayload
    {
        public long timeSent;

        public HeartbeatPayload()
        {
            timeSent = DateTime.Now.Ticks;
        }
        public HeartbeatPayload(long timeSent)
        {
            this.timeSent = timeSent;
        }
    }
}
