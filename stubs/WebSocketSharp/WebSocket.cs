// Stand-in for websocket-sharp (WebSocketSharp.WebSocket): hands on to System.Net.WebSockets.ClientWebSocket, events on a background thread.
using System;
using System.IO;
using System.Text;
using System.Threading;
using Sys = System.Net.WebSockets;

namespace WebSocketSharp
{
	public class MessageEventArgs : EventArgs
	{
		internal MessageEventArgs(Opcode opcode, byte[] rawData)
		{
			Opcode = opcode;
			RawData = rawData;
		}

		public Opcode Opcode { get; private set; }
		public byte[] RawData { get; private set; }
		public string Data { get { return Encoding.UTF8.GetString(RawData); } }
	}

	public class CloseEventArgs : EventArgs
	{
		internal CloseEventArgs(ushort code, string reason, bool wasClean)
		{
			Code = code;
			Reason = reason;
			WasClean = wasClean;
		}

		public ushort Code { get; private set; }
		public string Reason { get; private set; }
		public bool WasClean { get; private set; }
	}

	public class ErrorEventArgs : EventArgs
	{
		internal ErrorEventArgs(string message, Exception exception)
		{
			Message = message;
			Exception = exception;
		}

		public string Message { get; private set; }
		public Exception Exception { get; private set; }
	}

	/// <summary>
	/// Connect blocks until the handshake is done, then a background thread receives and raises OnMessage,
	/// OnClose and OnError there. A text frame "ping" is the server's keep-alive: it raises OnPingRecieved instead.
	/// </summary>
	public class WebSocket : IDisposable
	{
		readonly Uri url;
		readonly object sendLock = new object();
		Sys.ClientWebSocket socket;
		int closeRaised;

		public WebSocket(string url)
		{
			this.url = new Uri(url);
			ReadyState = WebSocketState.Connecting;
		}

		public event EventHandler OnOpen;
		public event EventHandler<MessageEventArgs> OnMessage;
		public event EventHandler<ErrorEventArgs> OnError;
		public event EventHandler<CloseEventArgs> OnClose;
		public event EventHandler OnPingRecieved;

		public WebSocketState ReadyState { get; private set; }
		public Uri Url { get { return url; } }
		public bool IsAlive { get { return ReadyState == WebSocketState.Open; } }

		public void Connect()
		{
			Connect(Timeout.Infinite);
		}

		/// <summary>
		/// This overload with a timeout exists only in this stub; websocket-sharp's Connect takes
		/// no argument and uses its own WaitTime setting instead.
		/// </summary>
		public void Connect(long timeoutMs)
		{
			if (ReadyState == WebSocketState.Open) {
				Error("The connection has already been established.", null);
				return;
			}
			Sys.ClientWebSocket ws = new Sys.ClientWebSocket();
			socket = ws;
			closeRaised = 0;
			ReadyState = WebSocketState.Connecting;
			try {
				using (CancellationTokenSource cts = new CancellationTokenSource(TimeSpan.FromMilliseconds(timeoutMs)))
					ws.ConnectAsync(url, cts.Token).GetAwaiter().GetResult();
			} catch (Exception e) {
				ws.Dispose();
				Fail("An error has occurred during a connect: " + e.Message, e);
				return;
			}
			ReadyState = WebSocketState.Open;
			Raise(delegate { if (OnOpen != null) OnOpen(this, EventArgs.Empty); }, "OnOpen");
			Thread thread = new Thread(Receive);
			thread.IsBackground = true;
			thread.Name = "WebSocket " + url;
			thread.Start(ws);
		}

		public void Send(string data)
		{
			if (ReadyState != WebSocketState.Open) {
				Error("The current state of the connection is not Open.", null);
				return;
			}
			try {
				lock (sendLock)
					socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(data)), Sys.WebSocketMessageType.Text, true, CancellationToken.None).GetAwaiter().GetResult();
			} catch (Exception e) {
				Fail("An error has occurred during a send: " + e.Message, e);
			}
		}

		public void Close()
		{
			if (ReadyState != WebSocketState.Open) {
				ReadyState = WebSocketState.Closed;
				return;
			}
			ReadyState = WebSocketState.Closing;
			try {
				using (CancellationTokenSource cts = new CancellationTokenSource(5000))
					socket.CloseOutputAsync(Sys.WebSocketCloseStatus.NormalClosure, string.Empty, cts.Token).GetAwaiter().GetResult();
			} catch (Exception) {
				socket.Abort();
			}
			// Here OnClose reports WasClean as true even when the close frame could not be sent
			// and the socket was aborted, and it fires without waiting for the server's reply.
			// websocket-sharp sets WasClean from whether the close handshake finished.
			RaiseClose(1005, string.Empty, true);
		}

		void IDisposable.Dispose()
		{
			Close();
		}

		void Receive(object state)
		{
			Sys.ClientWebSocket ws = (Sys.ClientWebSocket)state;
			byte[] buffer = new byte[16384];
			MemoryStream message = new MemoryStream();
			try {
				while (true) {
					Sys.WebSocketReceiveResult r = ws.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).GetAwaiter().GetResult();
					if (r.MessageType == Sys.WebSocketMessageType.Close) {
						if (ws.State == Sys.WebSocketState.CloseReceived)
							ws.CloseOutputAsync(Sys.WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None).GetAwaiter().GetResult();
						RaiseClose((ushort)(r.CloseStatus ?? (Sys.WebSocketCloseStatus)1005), r.CloseStatusDescription ?? string.Empty, true);
						return;
					}
					message.Write(buffer, 0, r.Count);
					if (!r.EndOfMessage)
						continue;
					byte[] data = message.ToArray();
					message.SetLength(0);
					if (ReadyState != WebSocketState.Open)
						continue;
					if (r.MessageType == Sys.WebSocketMessageType.Text && Encoding.UTF8.GetString(data) == "ping")
						Raise(delegate { if (OnPingRecieved != null) OnPingRecieved(this, EventArgs.Empty); }, "OnPingRecieved");
					else {
						MessageEventArgs args = new MessageEventArgs(r.MessageType == Sys.WebSocketMessageType.Text ? Opcode.Text : Opcode.Binary, data);
						Raise(delegate { if (OnMessage != null) OnMessage(this, args); }, "OnMessage");
					}
				}
			} catch (Exception e) {
				if (ws == socket)
					Fail("An exception has occurred while receiving: " + e.Message, e);
			} finally {
				ws.Dispose();
			}
		}

		// As websocket-sharp does, an exception thrown by a handler is reported through OnError.
		void Raise(Action call, string name)
		{
			try {
				call();
			} catch (Exception e) {
				Error("An error has occurred during an " + name + " event: " + e.Message, e);
			}
		}

		void Error(string message, Exception e)
		{
			try {
				EventHandler<ErrorEventArgs> handler = OnError;
				if (handler != null)
					handler(this, new ErrorEventArgs(message, e));
			} catch (Exception x) {
				Console.WriteLine("WebSocket: exception in OnError: " + x);
			}
		}

		void Fail(string message, Exception e)
		{
			if (closeRaised != 0)
				return;
			Error(message, e);
			RaiseClose(1006, message, false);
		}

		void RaiseClose(ushort code, string reason, bool clean)
		{
			ReadyState = WebSocketState.Closed;
			if (Interlocked.Exchange(ref closeRaised, 1) == 0)
				Raise(delegate { if (OnClose != null) OnClose(this, new CloseEventArgs(code, reason, clean)); }, "OnClose");
		}
	}
}
