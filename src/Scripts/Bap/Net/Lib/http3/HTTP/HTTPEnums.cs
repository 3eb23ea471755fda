/*
 * Enums for supported protocols, HTTP methods and connection lifecycle states, each starting at
 * zero.
 */
namespace BestHTTP
{
	internal enum SupportedProtocols
	{
		HTTP,
		WebSocket
	}
	public enum HTTPMethods
	{
		Get,
		Head,
		Post,
		Put,
		Delete,
		Patch
	}
	internal enum HTTPConnectionStates
	{
		Initial,
		Processing,
		Redirected,
		Upgraded,
		WaitForProtocolShutdown,
		WaitForRecycle,
		Free,
		Closed
	}
}
