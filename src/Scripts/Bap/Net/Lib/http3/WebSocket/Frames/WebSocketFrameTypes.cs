/*
 * Byte-sized frame types whose values match the WebSocket opcodes 0, 1, 2, 8, 9 and 10.
 */
namespace BestHTTP.WebSocket.Frames
{
	public enum WebSocketFrameTypes : byte
	{
		Continuation,
		Text,
		Binary,
		ConnectionClose = 8,
		Ping,
		Pong
	}
}
