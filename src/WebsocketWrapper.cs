/*
 * Keeps a STOMP-over-WebSocket session up for the client: it opens the socket with retries, sends
 * CONNECT, encodes and sends commands, parses incoming frames and passes MESSAGE frames to a
 * dispatcher delegate. OpenAsync starts a WebsocketMonitor whose own thread runs OpenWithRetry and
 * then loops over events that the socket callbacks post to it (data, heartbeats, errors, closes).
 * The monitor reopens the connection after errors, abnormal closes or unanswered heartbeats. With
 * receipts on, each sent command waits in an outgoing queue until the server's RECEIPT for its
 * sequence number arrives, and the queue is resent after each reconnect. Server heartbeats supply
 * the server's time, exposed with a stopwatch of time since. Sends and the outgoing queue are
 * guarded by _messageLock.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Platform.Sdk.Codecs;
using Platform.Sdk.Models.WebSocket;
using Platform.Sdk.Stomp;
using Platform.Sdk.Util;

namespace Platform.Sdk
{
    internal class WebsocketWrapper
    {
        /// <summary>
        /// Receives every MESSAGE frame that is not a heartbeat, along with the buffer it was
        /// parsed from.
        /// </summary>
        public delegate void MessageDispatcher(ref StompFrame frame, ReusableBuffer buffer);


        private const string ContentTypeHeader = "Message-Content-Type";
        private const string ReconnectNumberHeader = "ReconnectNumber";

        private const string StompReceiptsHeader = "STOMPReceipts";
        private const string ClientTimestampHeader = "ClientTimestamp";
        private const string StompReceiptsEnabledValue = "enabled";
        /// <summary>
        /// Multipliers for the random reconnect delay chosen in WaitBeforeRetry.
        /// </summary>
        private static readonly int[] SmallPrimes = {1, 2, 3, 5, 7, 11, 13, 17};


        private readonly HttpRouter _router;
        private readonly TokenHolder _token;
        private readonly ICodec _serializer;
        private readonly MessageDispatcher _dispatcher;
        private readonly IClientLogger _logger;
        private readonly WebSocketSettings _settings;

        private readonly bool _enableHeartbeats;
        private readonly bool _enableMessageReceipts;
        private readonly bool _enableMessageLogging;

        private readonly Client.NetworkStatusChangeHandler _onNetworkStatusChange;
        private readonly Client.ServerTimeAvailable _serverTimeAvailable;
        /// <summary>
        /// Commands sent with receipts on, in sequence-number order, waiting for their RECEIPT; it
        /// is read and changed only under _messageLock.
        /// </summary>
        private readonly Queue<OutboundMessage> _outgoingMessageQueue;

        private bool _closed;
        /// <summary>
        /// Written by the monitor thread and socket callbacks and read by callers of SendCommand on
        /// other threads, hence volatile.
        /// </summary>
        private volatile bool _connected;

        /// <summary>
        /// Starts at 1 and is never reset, so sequence numbers stay unique and ordered across
        /// reconnects and receipts can be matched against the queue.
        /// </summary>
        private int _nextOutboundMessageSequenceNumber;
        /// <summary>
        /// Sent in the ReconnectNumber header; 0 on the first connect and incremented after each
        /// successful one.
        /// </summary>
        private int _sessionReconnectNumber;

        /// <summary>
        /// Send time from the latest server heartbeat; because ServerTimeStopwatch restarts on
        /// every heartbeat, its elapsed time can be added to this value.
        /// </summary>
        private long _timestampInHeartbeat;
        private Stopwatch _serverTimeStopwatch;

        private WebsocketClient _websocket;
        private WebsocketMonitor _monitor;

        public bool IsConnected
        {
            get { return _connected; }
        }

        public long ServerTimeEpochMillis
        {
            get { return _timestampInHeartbeat; }
        }

        public Stopwatch ServerTimeStopwatch
        {
            get { return _serverTimeStopwatch; }
        }

        private readonly object _messageLock = new object();

        public WebsocketWrapper(IClientLogger logger, HttpRouter router, TokenHolder token,
            MessageDispatcher dispatcher,
            ICodec serializer,
            WebSocketSettings settings,
            bool enableHeartbeats, bool enableMessageReceipts, bool enableMessageLogging,
            Client.NetworkStatusChangeHandler onNetworkStatusChange,
            Client.ServerTimeAvailable onServerTimeAvailable)
        {
            _logger = logger;
            _router = router;
            _token = token;
            _dispatcher = dispatcher;
            _settings = settings ?? new WebSocketSettings();
            _enableHeartbeats = enableHeartbeats;
            _enableMessageReceipts = enableMessageReceipts;
            _enableMessageLogging = enableMessageLogging;
            _onNetworkStatusChange = onNetworkStatusChange;
            _serverTimeAvailable = onServerTimeAvailable;
            _serializer = serializer;
            _outgoingMessageQueue = new Queue<OutboundMessage>();
            _nextOutboundMessageSequenceNumber = 1;
            _sessionReconnectNumber = 0;
        }

        private WebsocketClient CreateWebsocket(int reconnectSequenceNumber)
        {
            var headers = MakeWebsocketEndpointHeaders(reconnectSequenceNumber);

            var websocket = new WebsocketClient(
                _router.WebsocketEndpoint(),
                _enableMessageLogging,
                headers,
                _logger);
            // Handlers are attached to each new socket and detached in CleanupWebsocket, so events
            // from a discarded socket no longer reach this wrapper.
            websocket.OnClose += OnWebsocketClosed;
            websocket.OnMessage += OnWebsocketMessage;
            websocket.OnData += OnWebsocketData;
            websocket.OnError += OnWebsocketError;

            // A new socket starts neither connected nor closed; OpenWithRetry sets _connected when
            // the open succeeds.
            _connected = false;
            _closed = false;
            return websocket;
        }

        private Dictionary<string, string> MakeWebsocketEndpointHeaders(int reconnectSequenceNumber)
        {
            var headers = new Dictionary<string, string>
            {
                {ContentTypeHeader, _serializer.GetMediaType().MediaType},
                {ReconnectNumberHeader, reconnectSequenceNumber.ToString()},
                {ClientTimestampHeader, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString()}
            };
            if (_enableMessageReceipts) headers.Add(StompReceiptsHeader, StompReceiptsEnabledValue);
            // The token and the router each add their own upgrade headers after the fixed ones.
            _token.AddWebsocketUpgradeHeaders(headers);
            _router.AddWebsocketUpgradeHeaders(headers);
            return headers;
        }

        public Task OpenAsync()
        {
            // A socket already exists, so this returns success without opening anything.
            if (_websocket != null) return Task.FromResult(true);
            SetNetworkChangeStatus(NetworkStatus.Reconnecting);

            // An earlier monitor thread is stopped before a new one takes over the connection.
            if (_monitor != null) _monitor.Stop();
            _monitor = new WebsocketMonitor(this, _enableHeartbeats);
            // The task completes when the monitor thread's first OpenWithRetry finishes, and
            // faults if that call threw.
            return _monitor.Start();
        }

        private bool OpenWithRetry()
        {
            var startTime = Utils.CurrentTimeMS();
            var attempt = 0;
            _connected = false;
            _logger.Log("Connecting to " + _router.WebsocketEndpoint());

            Exception error = null;
            // Each attempt builds a new socket carrying the current reconnect number; a failed
            // socket is cleaned up, then the loop waits and retries until ReconnectTimeout has
            // passed since the first attempt.
            do
            {
                _websocket = CreateWebsocket(_sessionReconnectNumber);
                _logger.Log("Attempting websocket connect " + (++attempt));
                try
                {
                    var connectTask = _websocket.OpenAsync(_settings.ConnectAttemptTimeout);
                    connectTask.Wait();
                    error = connectTask.Exception;
                    _connected = connectTask.Result;
                }
                catch (Exception e)
                {
                    error = e;
                }

                if (_connected) break;
                CleanupWebsocket().Wait();

                var elapsedMs = (int) (Utils.CurrentTimeMS() - startTime);
                // The retry wait is capped at the time left; with a 30 s ReconnectTimeout and 29.9
                // s elapsed it waits at most 100 ms.
                var maxWaitMs = Math.Max(0, (int) _settings.ReconnectTimeout.TotalMilliseconds - elapsedMs);

                WaitBeforeRetry(maxWaitMs);
            } while (Utils.CurrentTimeMS() - startTime <= _settings.ReconnectTimeout.TotalMilliseconds);

            if (_connected)
            {
                _logger.Log("...connected.");
                _logger.Log("Sending CONNECT");
                // CONNECT goes first, then the reconnect number advances, then unreceipted queued
                // messages are resent on the new socket.
                SendConnect();
                _logger.Log("Sent CONNECT");
                _sessionReconnectNumber++;
                DoPostConnectTasks();
                SetNetworkChangeStatus(NetworkStatus.Connected);
            }
            else
            {
                SetNetworkChangeStatus(NetworkStatus.ReconnectFailed);
                // Only the last attempt's exception is rethrown; if the final attempt just
                // returned false, the method returns false.
                if (error != null) throw error;
            }

            return _connected;
        }

        public Task CloseAsync()
        {
            // Closing twice, or before anything was opened, does nothing.
            if (_websocket == null || _closed) return Task.CompletedTask;

            if (_monitor != null) _monitor.Stop();
            _monitor = null;

            // _closed is set before cleanup so close and error callbacks arriving in between are
            // ignored.
            _closed = true;
            _connected = false;

            SetNetworkChangeStatus(NetworkStatus.Closed);
            return CleanupWebsocket();
        }

        /// <summary>
        /// Runs on the monitor thread after a normal or policy-violation close; the monitor is
        /// dropped rather than stopped because HandleNetworkEvent returns false right after, which
        /// ends its loop.
        /// </summary>
        private Task OnClosedByRemote()
        {
            _closed = true;
            _connected = false;
            _monitor = null;
            SetNetworkChangeStatus(NetworkStatus.Closed);

            return CleanupWebsocket();
        }

        private Task CleanupWebsocket()
        {
            // Detaches handlers, starts the close and clears _websocket at once so a new socket
            // can be made; the old socket is disposed and the simulated load balancer rotated only
            // when the close finishes, which also completes the returned task.
            var cleanupTask = new TaskCompletionSource<bool>();
            _websocket.OnError -= OnWebsocketError;
            _websocket.OnClose -= OnWebsocketClosed;
            _websocket.OnMessage -= OnWebsocketMessage;
            _websocket.OnData -= OnWebsocketData;
            var task = _websocket.CloseAsync();
            var ws = _websocket;
            _websocket = null;
            task.ContinueWith(completedTask =>
            {
                ws.Dispose();
                _router.RotateSimulatedLoadBalancer();
                cleanupTask.SetResult(true);
            });
            return cleanupTask.Task;
        }

        private void SendHeartbeat()
        {
            if (!_connected) return;
            SendCommand(Commands.Heartbeat, new HeartbeatPayload());
        }

        private void SendReceipt(string receiptId)
        {
            if (_enableMessageLogging)
                _logger.Log("Sent receipt " + receiptId);
            // STOMP RECEIPT frame acknowledging a server message, ended by a NUL byte.
            var data = "RECEIPT\nreceipt-id:" + receiptId + "\n\n\0";
            var segment = new ArraySegment<byte>(Encoding.UTF8.GetBytes(data));
            // Sending under _messageLock keeps this frame from being interleaved with other frames
            // on the socket.
            lock (_messageLock)
            {
                _websocket.Send(segment).Wait();
            }
        }

        private void OnReceiveHeartbeat(HeartbeatPayload heartbeatPayload)
        {
            this._timestampInHeartbeat = heartbeatPayload.timeSent;
            // The first heartbeat starts the stopwatch and raises the server-time-available
            // callback once; later ones only restart it.
            if (_serverTimeStopwatch == null)
            {
                _serverTimeStopwatch = Stopwatch.StartNew();
                _logger.Log(string.Format("Initial server time received. Stopwatch using system time? {0}",
                    !Stopwatch.IsHighResolution));
                _serverTimeAvailable?.Invoke();
            }
            else
            {
                _serverTimeStopwatch.Restart();
            }


            // give an indication of activity to the websocket monitor
            if (_monitor != null) _monitor.OnWebsocketHeartbeat();
        }


        private void DoPostConnectTasks()
        {
            // Redeliver any messages that we sent without receipts over the old
            // websocket
            lock (_messageLock)
            {
                foreach (var msg in _outgoingMessageQueue)
                {
                    _websocket.Send(msg.Message.ContentSegment).Wait();
                }
            }
        }

        private void SendConnect()
        {
            lock (_messageLock)
            {
                var cmdBytes = Encoding.UTF8.GetBytes("CONNECT\naccept-version:1.2\n\n");
                // One extra byte for the NUL that ends a STOMP frame.
                var bufferLength = cmdBytes.Length + 1;
                // Bytes are written straight into the backing array, leaving the stream's Length
                // at zero, so ContentSegment marks what to send; disposing returns the buffer to
                // the pool.
                using (var buffer = BufferPool.GetBuffer(bufferLength))
                {
                    var bytes = buffer.Array;
                    Buffer.BlockCopy(cmdBytes, 0, bytes, 0, cmdBytes.Length);
                    bytes[cmdBytes.Length] = 0;
                    buffer.ContentSegment = new ArraySegment<byte>(bytes, 0, bufferLength);
                    _websocket.Send(buffer.ContentSegment).Wait();
                }
            }
        }

        public void SendCommand<T>(Command<T> command, T body) where T : class
        {
            lock (_messageLock)
            {
                ArraySegment<byte> encoded;
                if (_enableMessageReceipts)
                {
                    // With receipts on, the command is encoded with its sequence number as receipt
                    // id and queued before sending, so it is resent after a reconnect even if it
                    // cannot be sent now.
                    var msgId = _nextOutboundMessageSequenceNumber++;
                    var buffer = command.Encode(_serializer, body, msgId.ToString());
                    var msg = new OutboundMessage(msgId, buffer);
                    _outgoingMessageQueue.Enqueue(msg);
                    encoded = msg.Message.ContentSegment;
                }
                else
                {
                    // Without receipts no id is attached and nothing is queued.
                    encoded = command.Encode(_serializer, body, null).ContentSegment;
                }

                // While disconnected, an unreceipted command is dropped and a receipted one waits
                // in the queue for DoPostConnectTasks.
                if (!_connected) return;
                _websocket.Send(encoded).Wait();
            }
        }

        private void OnWebsocketMessage(ReusableBuffer messageBuffer)
        {
            // Any inbound traffic counts as activity for the monitor's inactivity and heartbeat
            // timeouts.
            if (_monitor != null) _monitor.OnWebsocketData(new WebsocketMonitor.DataReceivedEventArgs());
            HandleData(messageBuffer);
        }

        private void OnWebsocketData(ReusableBuffer dataBuffer)
        {
            if (_monitor != null) _monitor.OnWebsocketData(new WebsocketMonitor.DataReceivedEventArgs());
            HandleData(dataBuffer);
        }

        private void HandleData(ReusableBuffer buffer)
        {
            var frame = StompParser.ParseFrame(buffer);
            if (_enableMessageLogging)
            {
                var message = "Websocket HandleData: " + frame.Command + " " + frame.Payload;
                _logger.Log("[" + DateTime.Now.ToString(DateTimeFormatInfo.CurrentInfo.SortableDateTimePattern) + "] " +
                            message);
            }

            // Only MESSAGE and RECEIPT frames change state; CONNECTED, ERROR and unknown commands
            // are only logged.
            switch (frame.Command)
            {
                case "CONNECTED":
                    _logger.Log("Connected to websocket instance: " + frame.InstanceId);
                    break;
                case "MESSAGE":
                    HandleMessage(ref frame, buffer);
                    break;
                case "RECEIPT":
                    HandleReceipt(ref frame);
                    break;
                case "ERROR":
                    _logger.Log("Got error message from server");
                    break;
                default:
                    _logger.Log("Unknown STOMP message type from server: " + frame.Command);
                    break;
            }
        }

        private void HandleReceipt(ref StompFrame frame)
        {
            if (!frame.ReceiptId.HasValue)
            {
                _logger.Error("ERROR: STOMP receipt frame with no receipt-id");
                return;
            }

            // Receipt ids are the sequence numbers assigned in SendCommand, so they can be
            // compared with the front of the queue.
            var receiptMessageId = (int) frame.ReceiptId;
            OutboundMessage next;
            lock (_messageLock) _outgoingMessageQueue.TryPeek(out next);
            // With an empty queue, or a receipt below the front's number, the receipt refers to no
            // queued message and is ignored.
            if (next == null || receiptMessageId < next.SequenceNumber) return;

            // A receipt for the front message removes it and returns its buffer to the pool.
            if (receiptMessageId == next.SequenceNumber)
            {
                // A normal receipt - dequeue the outgoingMessageQueue, and cleanup the queued message.
                lock (_messageLock)
                {
                    _outgoingMessageQueue.Dequeue();
                    next.Message.Dispose();
                }
            }
            else
            {
                // Receipt for a message other than the at front of the queue?!
                // Implies that the server processes some messages out of sequence.
                // Resend all messages in the queue up to and inclusive of the receipted id.
                lock (_messageLock)
                {
                    // Messages are resent in order up to the receipted number; with 3, 4 and 5
                    // queued and receipt 4, messages 3 and 4 are resent and nothing is dequeued.
                    foreach (var outboundMsg in _outgoingMessageQueue)
                    {
                        if (outboundMsg.SequenceNumber > receiptMessageId) break;
                        _websocket.Send(outboundMsg.Message.ContentSegment).Wait();
                    }
                }
            }
        }

        private void HandleMessage(ref StompFrame frame, ReusableBuffer buffer)
        {
            var receipt = frame.Receipt;
            // The receipt goes out before the payload is handled, whether or not handling
            // succeeds.
            if (!string.IsNullOrEmpty(receipt)) SendReceipt(receipt);
            // Heartbeat messages update server time here and never reach the dispatcher; one that
            // fails to decode is logged and dropped.
            if (frame.Payload == "HeartbeatPayload")
            {
                // parse out heartbeat pings
                HeartbeatPayload heartbeatPayload = null;
                try
                {
                    heartbeatPayload = CodecUtil.Deserialize<HeartbeatPayload>(frame.ContentType, buffer);
                }
                catch (Exception e)
                {
                    _logger.Error("Could not decode Heartbeat: " + e.Message);
                }

                if (heartbeatPayload != null) OnReceiveHeartbeat(heartbeatPayload);
            }
            else _dispatcher(ref frame, buffer);
        }

        private void OnWebsocketClosed(WebSocketCloseStatus closeCode, string reason)
        {
            // Close events after CloseAsync or a remote close are ignored.
            if (_closed) return;

            var ev = new WebsocketMonitor.ClosedEventArgs(closeCode, reason);
            // Only the close of a connected socket is passed to the monitor; a socket that never
            // connected is left to OpenWithRetry's own retry loop.
            if (_connected)
            {
                _logger.Log("Websocket closed with code: " + ev.Code + " " + ev.Reason);
                _connected = false;

                if (_monitor != null) _monitor.OnWebsocketClosed(ev);
            }
        }

        private void OnWebsocketError(Exception e)
        {
            if (_closed) return;
            // Clearing _connected here means only the first error of a connection is posted to the
            // monitor, and SendCommand skips sending until a reopen.
            if (!_connected) return;
            _connected = false;
            if (_monitor != null) _monitor.OnWebsocketError(new ErrorEventArgs(e));
        }

        /// <summary>
        /// Exceptions from the status callback are logged so they cannot break the connect or close
        /// path.
        /// </summary>
        private void SetNetworkChangeStatus(NetworkStatus status)
        {
            try
            {
                if (_onNetworkStatusChange != null)
                    _onNetworkStatusChange(status);
            }
            catch (Exception e)
            {
                _logger.Error("Exception in OnNetworkStatusChange handler: " + e.Message);
            }
        }

        public void SimulateDisconnect()
        {
            _websocket?.SimulateClosed();
        }


        public void DumpState()
        {
            // If TryEnter succeeds the lock was free and is released at once; the result is only a
            // snapshot for the log.
            var messageLockIsLocked = !Monitor.TryEnter(_messageLock);
            if (!messageLockIsLocked) Monitor.Exit(_messageLock);
            var message = "WebsocketWrapper: [["
                          + $"_dispatcher is null: {_dispatcher == null}, "
                          + $"_enableHeartbeats: {_enableHeartbeats}, _enableMessageReceipts: {_enableMessageReceipts}, "
                          + $"_closed: {_closed}, _connected: {_connected}, _messageLock locked: {messageLockIsLocked}, "
                          + $"_nextOutboundMessageSequenceNumber: {_nextOutboundMessageSequenceNumber}, _sessionReconnectNumber: {_sessionReconnectNumber}]]";
            _logger.Log("[" + DateTime.Now.ToString(DateTimeFormatInfo.CurrentInfo.SortableDateTimePattern) + "] " + message);
            _websocket?.DumpState();
        }


        private static void WaitBeforeRetry(int maxMs)
        {
            // wait a random time before trying to reconnect to spread the load somewhat on a reconnection storm
            var randomMultiplier = Utils.RandomIn(SmallPrimes);
            // The delay is a random multiplier from SmallPrimes times a random base, capped at
            // maxMs; a multiplier of 7 and base 60 give 420 ms, or less if maxMs is smaller.
            var ms = randomMultiplier*Utils.RandomInRange(50, 88);
            ms = Math.Min(ms, maxMs);
            if (ms > 0) Thread.Sleep(ms);
        }


        /// <summary>
        /// Pairs an encoded command buffer with its sequence number while it waits for a receipt;
        /// HandleReceipt disposes the buffer when the receipt arrives.
        /// </summary>
        internal class OutboundMessage
        {
            public readonly ReusableBuffer Message;
            public readonly int SequenceNumber;

            public OutboundMessage(int sequenceNumber, ReusableBuffer message)
            {
                SequenceNumber = sequenceNumber;
                Message = message;
            }
        }

        /// <summary>
        /// Owns one thread that makes the first connection and then handles all connection events
        /// from a blocking queue, so reconnect decisions run on that single thread.
        /// </summary>
        private class WebsocketMonitor
        {
            private readonly BlockingCollection<EventArgs> _inputQueue;
            private readonly bool _heartbeatsEnabled;
            private readonly Thread _monitorThread;
            private readonly WebsocketWrapper _wrapper;
            /// <summary>
            /// Millisecond time of the last server activity; set to 0 during a reopen.
            /// </summary>
            private long _lastActivityTime;
            /// <summary>
            /// Time a heartbeat was sent without an answer yet; 0 means none is pending.
            /// </summary>
            private long _lastHeartbeatSendTime;
            private bool _running;
            private TaskCompletionSource<bool> _connectTask;

            public WebsocketMonitor(WebsocketWrapper wrapper, bool enableHeartbeats)
            {
                _wrapper = wrapper;
                _monitorThread = new Thread(Run);
                _inputQueue = new BlockingCollection<EventArgs>();
                _running = false;
                _lastActivityTime = 0;
                _lastHeartbeatSendTime = 0;
                _heartbeatsEnabled = enableHeartbeats;
            }

            public Task<bool> Start()
            {
                // While the thread is running, this returns success without starting another
                // connect.
                if(_running) return Task.FromResult(true);

                _lastActivityTime = Utils.CurrentTimeMS();
                var connectTask = new TaskCompletionSource<bool>();
                _connectTask = connectTask;
                _monitorThread.Start();
                return connectTask.Task;
            }

            public void Stop()
            {
                // On the monitor thread itself Stop only ends the loop, because joining one's own
                // thread would never return.
                if (Thread.CurrentThread == _monitorThread)
                {
                    _running = false;
                    return;
                }
                // From any other thread, an EndThreadEvent makes the loop exit and Join waits for
                // the thread to finish.
                _inputQueue.Add(new EndThreadEvent());
                _monitorThread.Join();
            }

            public void OnActivity()
            {
                _lastActivityTime = Utils.CurrentTimeMS();
            }

            private void Run()
            {
                _running = true;
                bool opened;
                try
                {
                    opened = _wrapper.OpenWithRetry();
                }
                catch (Exception e)
                {
                    e = Utils.CleanupException(e);
                    // A failed first connect faults the task returned by OpenAsync and ends the
                    // thread.
                    _connectTask.SetException(e);
                    _connectTask = null;
                    return;
                }

                _connectTask.SetResult(opened);
                _connectTask = null;
                if (!opened)
                {
                    _running = false;
                    return;
                }

                // One heartbeat is sent as soon as the connection is up, before the event loop
                // starts.
                _wrapper.SendHeartbeat();

                while (_running)
                {
                    EventArgs ev;
                    // Waits up to 5 seconds for an event, so CheckConnection runs only after 5
                    // quiet seconds with nothing queued.
                    if (_inputQueue.TryTake(out ev, 5000))
                    {
                        // handle event coming from the websocket
                        opened = HandleNetworkEvent(ev);
                        if (!opened) break;
                    }
                    else
                    {
                        // nothing happened for a while, check on timeouts here
                        opened = CheckConnection();
                        if (!opened) break;
                    }
                }

                _running = false;
            }

            private bool HandleNetworkEvent(EventArgs ev)
            {
                if (ev is DataReceivedEventArgs)
                {
                    OnActivity();
                    // clear waiting for heartbeat response if we have any traffic from the server
                    if (_lastHeartbeatSendTime > 0) _lastHeartbeatSendTime = 0;
                }
                else if (ev is HeartbeatEvent)
                {
                    // heartbeat timestamps can be used as a proxy for keeping activity alive
                    OnActivity();
                    // A server heartbeat always clears a pending heartbeat.
                    _lastHeartbeatSendTime = 0;
                }
                else if (ev is ErrorEventArgs)
                {
                    _wrapper._logger.Log("Websocket monitor attempting to reopening connection due to network error");

                    // network error, try to restablish the socket
                    var opened = ReopenConnection();
                    if (!opened) return false;
                }
                else if (ev is ClosedEventArgs closedEvent)
                {
                    // Normal and policy-violation closes end the session and the loop without
                    // reconnecting; other codes wait a second and reopen.
                    if (closedEvent.Code == WebSocketCloseStatus.NormalClosure ||
                        closedEvent.Code == WebSocketCloseStatus.PolicyViolation)
                    {
                        _wrapper.OnClosedByRemote().Wait();
                        return false;
                    }

                    _wrapper._logger.Log("Websocket monitor reopening connection due to closed socket: " +
                                         closedEvent.Code + " : " + closedEvent.Reason);

                    Thread.Sleep(1000);
                    var opened = ReopenConnection();
                    if (!opened) return false;
                }
                else if (ev is EndThreadEvent)
                {
                    return false;
                }

                return true;
            }

            private bool CheckConnection()
            {
                // With heartbeats off, silence never causes a reopen; only error and close events
                // do.
                if (!_heartbeatsEnabled)
                {
                    return true;
                }

                var now = Utils.CurrentTimeMS();

                // check if we have sent a heartbeeat and are awaiting the response
                if (_lastHeartbeatSendTime > 0 &&
                    now - _lastHeartbeatSendTime > _wrapper._settings.HeartbeatTimeout.TotalMilliseconds)
                {
                    _wrapper._logger.Log("Websocket monitor reopening connection due to unanswered heartbeat");
                    return ReopenConnection();
                }

                // have not gotten any activity for a while?
                var elapsedSinceActivity = now - _lastActivityTime;
                // After InactivityHeartbeat with no traffic a heartbeat is sent and marked
                // pending; it is marked pending even when StifleHeartbeat suppresses the send, so
                // continued silence still ends in a timeout reopen.
                if (_lastHeartbeatSendTime == 0 &&
                    (elapsedSinceActivity >= _wrapper._settings.InactivityHeartbeat.TotalMilliseconds))
                {
                    if (_wrapper._settings.StifleHeartbeat == false)
                    {
                        // only send when inactive and we have not sent out a heartbeat already
                        _wrapper.SendHeartbeat();
                    }

                    _lastHeartbeatSendTime = Utils.CurrentTimeMS();
                }

                return true;
            }

            public void OnWebsocketHeartbeat()
            {
                _inputQueue.Add(new HeartbeatEvent());
            }

            public void OnWebsocketData(DataReceivedEventArgs e)
            {
                _inputQueue.Add(e);
            }

            public void OnWebsocketError(ErrorEventArgs e)
            {
                _inputQueue.Add(e);
            }

            public void OnWebsocketClosed(ClosedEventArgs e)
            {
                _inputQueue.Add(e);
            }

            private bool ReopenConnection()
            {
                try
                {
                    if (_wrapper._onNetworkStatusChange != null)
                        _wrapper._onNetworkStatusChange(NetworkStatus.Reconnecting);
                }
                catch (Exception e)
                {
                    _wrapper._logger.Error("Exception in OnNetworkStatusChange callback: " + e);
                }

                // Timers are cleared and queued events dropped, because those events came from the
                // socket being replaced.
                _lastHeartbeatSendTime = 0;
                _lastActivityTime = 0;
                _wrapper.CleanupWebsocket().Wait();
                EventArgs dropEvent;
                while (_inputQueue.TryTake(out dropEvent))
                {
                }

                var opened = false;
                try
                {
                    // A failed reopen is logged rather than thrown and returns false, which ends
                    // the monitor loop.
                    opened = _wrapper.OpenWithRetry();
                }
                catch (Exception e)
                {
                    e = Utils.CleanupException(e);
                    _wrapper._logger.Error("Unable to reopen websocket connection: " + e.Message);
                }

                if (opened)
                {
                    _lastActivityTime = Utils.CurrentTimeMS();
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Carries no data; its arrival alone marks activity.
            /// </summary>
            public class DataReceivedEventArgs : EventArgs
            {
            }

            public class ClosedEventArgs : EventArgs
            {
                public readonly WebSocketCloseStatus Code;
                public readonly string Reason;

                public ClosedEventArgs(WebSocketCloseStatus code, string reason)
                {
                    Code = code;
                    Reason = reason;
                }
            }

            /// <summary>
            /// Posted by Stop from another thread to end the loop.
            /// </summary>
            private class EndThreadEvent : EventArgs
            {
            }

            private class HeartbeatEvent : EventArgs
            {
            }
        }
    }
}
