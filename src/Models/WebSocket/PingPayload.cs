/*
 * Ping carrying a message and a send time. Without an explicit time, it records local DateTime.Now
 * ticks, each 100 nanoseconds.
 */
using System;

namespace Platform.Sdk.Models.WebSocket
{
    public class PingPayload
    {
        public string message;
        public long timeSent;

        public PingPayload(string message)
        {
            this.message = message;
            timeSent = DateTime.Now.Ticks;
        }
        public PingPayload(string message, long timeSent)
        {
            this.message = message;
            this.timeSent = timeSent;
        }
    }
}
