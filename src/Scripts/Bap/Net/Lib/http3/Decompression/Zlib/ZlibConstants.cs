/*
 * Shared zlib constants for window bits, status codes and working buffer sizes; the default buffer
 * of 16384 is sixteen times the 1024 minimum.
 */
namespace BestHTTP.Decompression.Zlib
{
	public static class ZlibConstants
	{
		public const int WindowBitsMax = 15;
		public const int WindowBitsDefault = 15;
		public const int Z_OK = 0;
		public const int Z_STREAM_END = 1;
		public const int Z_NEED_DICT = 2;
		public const int Z_STREAM_ERROR = -2;
		public const int Z_DATA_ERROR = -3;
		public const int Z_BUF_ERROR = -5;
		public const int WorkingBufferSizeDefault = 16384;
		public const int WorkingBufferSizeMin = 1024;
	}
}
