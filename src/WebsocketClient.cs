/*
 * Wraps a ClientWebSocket. OpenAsync builds a new socket with the custom headers and connects it
 * under a timeout. On success it fires OnOpen and starts a dedicated receive thread. That thread
 * blocks on each ReceiveAsync and assembles whole messages into a pooled buffer. It then sends
 * text to OnMessage and binary to OnData, and hands a close frame to HandleClose. CloseAsync and
 * the receive thread share the _clientClosed flag, so failures caused by a local close end the
 * loop quietly instead of raising OnError.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using Platform.Sdk.Util;

namespace Platform.Sdk
{
	/**
	 * WebsocketClient wraps the ClientWebSocket class implementing threading, logging, etc.
	 */
	internal sealed class WebsocketClient : IDisposable
	{
		#region Events

		public event WebSocketOpenEventHandler OnOpen;
		public event WebSocketMessageEventHandler OnMessage;
		public event WebSocketDataEventHandler OnData;
		public event WebSocketErrorEventHandler OnError;
		public event WebSocketCloseEventHandler OnClose;

		/** See: https://github.com/dotnet/docs/blob/main/samples/snippets/csharp/VS_Snippets_CLR/System.Net.WebSockets.ClientWebSocket/CS/client.cs */
		public delegate void WebSocketCloseEventHandler(WebSocketCloseStatus closeCode, string reason);

		public delegate void WebSocketDataEventHandler(ReusableBuffer dataBuffer);

		public delegate void WebSocketErrorEventHandler(Exception ex);

		// Signature to match websocket-sharp's library:
		public delegate void WebSocketMessageEventHandler(ReusableBuffer messageBuffer);

		public delegate void WebSocketOpenEventHandler();

		#endregion

		/// <summary>
		/// OpenAsync replaces this instance on every attempt. Dispose sets it to null, after which
		/// State reports Closed.
		/// </summary>
		private ClientWebSocket _socket = new ClientWebSocket();
		private readonly Uri _uri;
		private readonly IEnumerable<KeyValuePair<string, string>> _customHeaders;
		private readonly IClientLogger _logger;
		private readonly bool _enableMessageLogging;
		/// <summary>
		/// CloseAsync sets this flag. The receive thread and HandleClose read it to tell a locally
		/// requested shutdown from a remote one or a failure.
		/// </summary>
		private bool _clientClosed;
		private Thread _receiveThread;


		public WebsocketClient(Uri websocketUrl, bool enableMessageLogging,
			IEnumerable<KeyValuePair<string, string>> customHeaders = null, IClientLogger logger = null)
		{
			_uri = websocketUrl;
			_customHeaders = customHeaders;
			_logger = logger;
			_enableMessageLogging = enableMessageLogging;
			_clientClosed = false;

			// A scheme such as "http" throws ArgumentException here, at construction, rather than
			// at connect time.
			var scheme = _uri.Scheme;
			if (!scheme.Equals("ws") && !scheme.Equals("wss"))
			{
				throw new ArgumentException("Unsupported protocol: " + scheme);
			}
		}

		/// <summary>
		/// The task resolves true once connected and the receive thread is running. It resolves
		/// false on a timeout or an exception thrown during setup. It faults with the connect
		/// exception when the connect faults. OnOpen runs before the receive thread starts, so no
		/// OnMessage or OnData can fire until it returns.
		/// </summary>
		public Task<bool> OpenAsync(TimeSpan timeout)
		{
			var openTask = new TaskCompletionSource<bool>();

			try
			{
				// A ClientWebSocket can only be connected once, so each attempt needs a new one.
				// Headers must be set before ConnectAsync.
				_socket = new ClientWebSocket();
				if (_customHeaders != null)
				{
					foreach (var kv in _customHeaders)
					{
						_socket.Options.SetRequestHeader(kv.Key, kv.Value);
					}
				}
				var cancelTokenSource = new CancellationTokenSource();
				// The timeout becomes whole milliseconds: 6 seconds gives 6000. When it expires
				// the connect ends Canceled and takes the false branch below.
				cancelTokenSource.CancelAfter((int)timeout.TotalMilliseconds);
				var connectTask = _socket.ConnectAsync(_uri, cancelTokenSource.Token);
				connectTask.ContinueWith(result =>
				{
					if (connectTask.Status == TaskStatus.Faulted)
					{
						OnConnectionException(connectTask.Exception);
						openTask.SetException(connectTask.Exception);
					}
					else if (connectTask.Status != TaskStatus.RanToCompletion)
					{
						_logger.Log("Websocket connect didn't complete. Status: " + connectTask.Status);
						openTask.SetResult(false);
					}
					else
					{
						try
						{
							OnOpen?.Invoke();
						}
						catch (Exception ex)
						{
							_logger.Log("Exception in OnOpen: " + ex);
						}

						_receiveThread = new Thread(Receive);
						_receiveThread.Start();
						openTask.SetResult(true);
					}
				});
			}
			catch (Exception ex)
			{
				OnConnectionException(ex);
				openTask.SetResult(false);
			}

			return openTask.Task;
		}

		/// <summary>
		/// Reports a failed connect as OnError followed by OnClose with EndpointUnavailable. Each
		/// callback has its own guard, so a throwing OnError does not suppress OnClose.
		/// </summary>
		private void OnConnectionException(Exception ex)
		{
			ex = ex.CleanupException();
			_logger.Error("Exception connecting: " + ex.Message);
			try
			{
				OnError?.Invoke(ex);
			}
			catch (Exception e)
			{
				_logger.Error("Exception in OnError callback: " + e);
			}
			try
			{
				OnClose?.Invoke(WebSocketCloseStatus.EndpointUnavailable, ex.Message);
			}
			catch (Exception e)
			{
				_logger.Error("Exception in OnClose callback: " + e);
			}
		}

		/// <summary>
		/// A disposed (null) socket reads as Closed rather than throwing.
		/// </summary>
		public WebSocketState State => _socket?.State ?? WebSocketState.Closed;

		public Task Send(ArraySegment<byte> bytes)
		{
			// An empty segment is skipped; nothing is sent.
			if (bytes.Count == 0)
			{
				Console.Error.WriteLine("no bytes?");
				return Task.CompletedTask;
			}

			return _socket.SendAsync(bytes, WebSocketMessageType.Binary, endOfMessage: true,
				CancellationToken.None);
		}

		private void Receive()
		{
			// One 8192-byte segment is reused for every fragment. Each fragment is copied into the
			// pooled stream before the next receive overwrites it.
			var receiveBytes = new ArraySegment<byte>(new byte[8192]);
			try
			{
				while (_socket.State == WebSocketState.Open)
				{
					// Disposed at the end of each iteration, after the handlers have returned.
					using var buffer = BufferPool.GetBuffer();
					var mem = buffer.Stream;
					WebSocketReceiveResult wsResult;
					do
					{
						var task = _socket.ReceiveAsync(receiveBytes, CancellationToken.None);
						task.Wait();
						if (task.Status != TaskStatus.RanToCompletion)
						{
							// Here the pending receive was ended by CloseAsync, so the thread
							// exits without reporting an error.
							if (_clientClosed)
							{
								// Client closed from unblocking:
								return;
							}
							if (task.Exception != null)
							{
								throw task.Exception;
							}
							throw new WebSocketException("Receive operation didn't complete");
						}
						wsResult = task.Result;
						// A 20000-byte message could arrive as 8192, 8192 and 3616 bytes. Each
						// part is appended until EndOfMessage.
						if (wsResult.Count > 0)
						{
							mem.Write(receiveBytes.Array, 0, wsResult.Count);
							if (_enableMessageLogging)
							{
								LogWithTime("Websocket received " + wsResult.MessageType + " with " + wsResult.Count + " bytes");
							}
						}
					}
					while (!wsResult.EndOfMessage);

					// Rewinds the buffer so handlers read the message from its start.
					buffer.Position = 0;
					if (wsResult.MessageType == WebSocketMessageType.Text)
					{
						HandleMessage(buffer);
					}
					else if (wsResult.MessageType == WebSocketMessageType.Binary)
					{
						HandleData(buffer);
					}
					else if (wsResult.MessageType == WebSocketMessageType.Close)
					{
						HandleClose(wsResult);
						// A close frame ends the loop and the thread.
						break;
					}
				}
			}
			catch (Exception e)
			{
				// Exceptions raised after a local close are expected and not reported.
				if (_clientClosed)
				{
					// Client closed from unblocking:
					return;
				}

				_logger.Log("Exception in receive thread: " + e.ExceptionSummary());
				try
				{
					OnError?.Invoke(e);
				}
				catch (Exception ex)
				{
					_logger.Error("Exception in OnError callback: " + ex);
				}
			}
		}

		private void HandleMessage(ReusableBuffer buffer)
		{
			try
			{
				OnMessage?.Invoke(buffer);
			}
			catch (Exception e)
			{
				_logger.Error("Exception handling socket message: " + e);
			}
		}

		private void HandleData(ReusableBuffer buffer)
		{
			try
			{
				OnData?.Invoke(buffer);
			}
			catch (Exception e)
			{
				_logger.Error("Exception handling socket data: " + e);
			}
		}

		/// <summary>
		/// Does nothing further if the client started the close. Otherwise it completes the close,
		/// then raises OnClose with the peer's status, or NormalClosure when the peer sent none.
		/// </summary>
		private void HandleClose(WebSocketReceiveResult result)
		{
			_logger.Error("Websocket got closed result: " + result.CloseStatus + " " +
				result.CloseStatusDescription);
			if (_clientClosed)
			{
				return;
			}
			try
			{
				CloseAsync().ContinueWith(_ =>
				{
					OnClose?.Invoke(result.CloseStatus ?? WebSocketCloseStatus.NormalClosure,
						result.CloseStatusDescription);
				});
			}
			catch (Exception e)
			{
				_logger.Error("Exception handling socket close: " + e);
			}
		}

		public Task CloseAsync()
		{
			// Set before closing, so the receive thread treats the resulting unblock as expected.
			_clientClosed = true;
			return State == WebSocketState.Closed
				? Task.CompletedTask
				: _socket.CloseAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
		}

		// For testing:
		public void SimulateClosed()
		{
			// Unlike CloseAsync, this leaves _clientClosed false, so the receive thread's error
			// and close handling still run.
			if (State != WebSocketState.Closed)
			{
				_socket.CloseAsync(WebSocketCloseStatus.ProtocolError, string.Empty, CancellationToken.None);
			}
		}

		/// <summary>
		/// After this, State reports Closed.
		/// </summary>
		public void Dispose()
		{
			_socket?.Dispose();
			_socket = null;
		}

		#region Debugging

		/// <summary>
		/// Logs the URI, the closed flag, the receive thread's state and every custom header with
		/// its value.
		/// </summary>
		public void DumpState()
		{
			string headersStr = _customHeaders == null ? "null" :
				string.Join(",", _customHeaders.Select(kv => kv.Key + " => " + kv.Value));
			string stateStr = "WebsocketClient state: [[" +
				$"_uri: {_uri}, " +
				$"_clientClosed: {_clientClosed}, " +
				$"_receiveThread: [IsAlive({_receiveThread?.IsAlive}), ThreadState{_receiveThread?.ThreadState}], " +
				"_customHeaders: [" + headersStr + "] ]]";
			LogWithTime(stateStr);
		}

		private void LogWithTime(string msg)
		{
			// Prefixes local time in the sortable pattern.
			_logger.Log("[" + DateTime.Now.ToString(System.Globalization.DateTimeFormatInfo.CurrentInfo.SortableDateTimePattern) + "] " + msg);
		}

		#endregion
	}
}
