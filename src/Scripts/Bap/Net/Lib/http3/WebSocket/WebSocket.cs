/*
 * Wraps a ClientWebSocket so that events raised on thread-pool threads reach callers on Unity's
 * main thread. Open starts a background Run task and a hidden DontDestroyOnLoad GameObject whose
 * Update empties a lock-guarded action queue each frame. Every callback is posted to that queue
 * instead of being invoked directly, and sends go through a one-slot semaphore one at a time. When
 * Run ends it sets a finished flag, and the dispatcher object destroys itself in the frame that
 * first sees the flag, after running what was queued.
 */
using System;
using System.Collections.Generic;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP.WebSocket
{
	/// <summary>
	/// WebSocketクライアント（System.Net.WebSockets で接続する）
	/// 受信などの通知は、メインスレッドで毎フレーム呼び出す
	/// </summary>
	public class WebSocket
	{
		public Action<WebSocket> OnOpen;
		public Action<WebSocket, string> OnMessage;
		public Action<WebSocket, ushort, string> OnClosed;
		public Action<WebSocket, Exception> OnError;
		public Action<WebSocket, byte[]> OnPong;

		/// <summary>接続維持の確認を送るか</summary>
		public bool StartPingThread;
		/// <summary>接続維持の確認の間隔（ミリ秒）</summary>
		public int PingFrequency = 1000;

		private readonly Uri m_Uri;
		private readonly ClientWebSocket m_Socket = new ClientWebSocket();
		private readonly SemaphoreSlim m_SendLock = new SemaphoreSlim(1, 1);
		private readonly Queue<Action> m_Events = new Queue<Action>();
		private GameObject m_Dispatcher;
		/// <summary>
		/// Marked volatile because the receive task writes it while Update on the main thread reads
		/// it.
		/// </summary>
		private volatile bool m_Finished;	// 受信を終えた（最後の通知まで積み終えた）

		public WebSocket(Uri uri)
		{
			m_Uri = uri;
		}

		public bool IsOpen
		{
			get { return m_Socket.State == WebSocketState.Open; }
		}

		public void Open()
		{
			// KeepAliveInterval must be set before ConnectAsync, which Run calls after this.
			if (StartPingThread)
			{
				m_Socket.Options.KeepAliveInterval = TimeSpan.FromMilliseconds(PingFrequency);
			}
			m_Dispatcher = new GameObject("WebSocket " + m_Uri.Host);
			m_Dispatcher.AddComponent<Dispatcher>().owner = this;
			UnityEngine.Object.DontDestroyOnLoad(m_Dispatcher);
			// Run executes on the thread pool, so Open returns before the connection exists; the
			// outcome arrives through OnOpen or OnError.
			Task.Run(Run);
		}

		public void Send(string message)
		{
			// The send is not awaited; a failure shows up only as an OnError callback.
			SendAsync(message);
		}

		public void Close(ushort code, string message)
		{
			if (m_Socket.State == WebSocketState.Open)
			{
				// Only the output side is closed. The receive loop keeps running in CloseSent
				// until the server's close frame arrives, and that frame produces OnClosed.
				m_Socket.CloseOutputAsync((WebSocketCloseStatus)code, message, CancellationToken.None);
			}
		}

		private async void SendAsync(string message)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(message);
			// ClientWebSocket allows only one send at a time, so concurrent Send calls wait here
			// in turn.
			await m_SendLock.WaitAsync().ConfigureAwait(false);
			try
			{
				await m_Socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None).ConfigureAwait(false);
			}
			catch (Exception e)
			{
				// Nothing awaits this async void method, so the exception is passed to the main
				// thread through the queue instead of being thrown.
				Post(() => { if (OnError != null) OnError(this, e); });
			}
			finally
			{
				m_SendLock.Release();
			}
		}

		private async Task Run()
		{
			try
			{
				await m_Socket.ConnectAsync(m_Uri, CancellationToken.None).ConfigureAwait(false);
				Post(() => { if (OnOpen != null) OnOpen(this); });
				// Pong is started without being awaited and runs alongside the receive loop.
				if (StartPingThread) _ = Pong();

				// A message longer than the buffer needs several reads, which collect in message
				// until EndOfMessage. For example, a 20000-byte text takes at least three reads,
				// such as 8192 + 8192 + 3616 bytes, and is posted once.
				byte[] buffer = new byte[8192];
				List<byte> message = new List<byte>();
				// CloseSent is included so that after Close the loop keeps reading until the
				// server answers with its close frame.
				while (m_Socket.State == WebSocketState.Open || m_Socket.State == WebSocketState.CloseSent)
				{
					WebSocketReceiveResult result = await m_Socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).ConfigureAwait(false);
					if (result.MessageType == WebSocketMessageType.Close)
					{
						break;
					}
					for (int i = 0; i < result.Count; i++) message.Add(buffer[i]);
					if (result.EndOfMessage)
					{
						// Binary messages are also decoded as UTF-8 text, because MessageType is
						// checked only for Close.
						string text = Encoding.UTF8.GetString(message.ToArray());
						message.Clear();
						Post(() => { if (OnMessage != null) OnMessage(this, text); });
					}
				}
				// A missing close status is reported as NormalClosure (1000), and a missing
				// description as an empty string.
				ushort code = (ushort)(m_Socket.CloseStatus ?? WebSocketCloseStatus.NormalClosure);
				string description = m_Socket.CloseStatusDescription ?? string.Empty;
				Post(() => { if (OnClosed != null) OnClosed(this, code, description); });
			}
			catch (Exception e)
			{
				// Connect and receive failures both land here, so OnClosed is not posted in that
				// case; m_Finished is still set.
				Post(() => { if (OnError != null) OnError(this, e); });
			}
			finally
			{
				m_Finished = true;
			}
		}

		/// <summary>確認（ping）の答え（pong）: ClientWebSocket は pong を知らせないので、確認の間隔ごとにソケットがまだ開いていれば答えとする</summary>
		private async Task Pong()
		{
			// Reports a pong every PingFrequency milliseconds while the socket is open. The second
			// state check skips the report if the socket closed during the delay.
			while (m_Socket.State == WebSocketState.Open)
			{
				await Task.Delay(PingFrequency).ConfigureAwait(false);
				if (m_Socket.State == WebSocketState.Open) Post(() => { if (OnPong != null) OnPong(this, new byte[0]); });
			}
		}

		private void Post(Action action)
		{
			// Post runs on background threads while Dispatch runs on the main thread, so both take
			// the same lock.
			lock (m_Events)
			{
				m_Events.Enqueue(action);
			}
		}

		/// <summary>溜まった通知をメインスレッドで呼ぶ</summary>
		private void Dispatch()
		{
			while (true)
			{
				// Each action is dequeued under the lock but invoked outside it, so background
				// posting is not held up while a callback runs.
				Action action;
				lock (m_Events)
				{
					if (m_Events.Count == 0)
					{
						return;
					}
					action = m_Events.Dequeue();
				}
				action();
			}
		}

		private class Dispatcher : MonoBehaviour
		{
			public WebSocket owner;

			private void Update()
			{
				// The flag is read before draining. Run sets it only after posting its last event,
				// so that event is drained in this same frame before the object is destroyed.
				bool finished = owner.m_Finished;
				owner.Dispatch();
				if (finished)
				{
					Destroy(gameObject);
				}
			}
		}
	}
}
