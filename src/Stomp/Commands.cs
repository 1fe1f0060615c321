using System.Collections.Generic;

namespace Platform.Sdk.Stomp
{
    /// <summary>
    /// Commands that a STOMP frame can use, as documented 
    /// at <code>https://stomp.github.io/stomp-specification-1.2.html</code>.
    /// </summary>
    public static class Commands
    {
        /// <summary>
        /// Any constant added here must also go into AllCommands, or ParseFrame rejects frames that
        /// use it.
        /// </summary>
        public const string SEND = "SEND";
        public const string SUBSCRIBE = "SUBSCRIBE";
        public const string UNSUBSCRIBE = "UNSUBSCRIBE";
        public const string BEGIN = "BEGIN";
        public const string COMMIT = "COMMIT";
        public const string ABORT = "ABORT";
        public const string ACK = "ACK";
        public const string NACK = "NACK";
        public const string DISCONNECT = "DISCONNECT";
        public const string CONNECT = "CONNECT";
        /// <summary>
        /// STOMP is the client's alternative to CONNECT; CONNECTED, MESSAGE, RECEIPT and ERROR come
        /// from the server.
        /// </summary>
        public const string STOMP = "STOMP";
        public const string CONNECTED = "CONNECTED";
        public const string MESSAGE = "MESSAGE";
        public const string RECEIPT = "RECEIPT";
        public const string ERROR = "ERROR";

        /// <summary>
        /// Set of all the commands listed by the STOMP protocol.
        /// </summary>
        public static readonly HashSet<string> AllCommands = new HashSet<string> {
            SEND, SUBSCRIBE, UNSUBSCRIBE, BEGIN, COMMIT, ABORT, ACK, NACK, DISCONNECT, CONNECT, STOMP, CONNECTED, MESSAGE, RECEIPT, ERROR
        };
    }
}
