/*
 * Stream flavors are numbered from 1950, so DEFLATE is 1951 and GZIP is 1952.
 */
namespace BestHTTP.Decompression.Zlib
{
	internal enum ZlibStreamFlavor
	{
		ZLIB = 1950,
		DEFLATE,
		GZIP
	}
}
