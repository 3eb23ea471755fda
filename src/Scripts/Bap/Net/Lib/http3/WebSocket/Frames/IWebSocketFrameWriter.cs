/*
 * A frame writer exposes its frame type and returns its bytes through Get.
 */
using System;

namespace BestHTTP.WebSocket.Frames
{
	public interface IWebSocketFrameWriter
	{
		WebSocketFrameTypes Type { get; }
		byte[] Get();
	}
}
