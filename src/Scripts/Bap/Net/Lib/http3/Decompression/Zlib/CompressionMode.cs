/*
 * Two modes: Compress is zero and Decompress is one.
 */
namespace BestHTTP.Decompression.Zlib
{
	public enum CompressionMode
	{
		Compress,
		Decompress
	}
}
