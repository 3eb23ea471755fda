/*
 * Three deflate flavors numbered zero to two, with Store as zero.
 */
namespace BestHTTP.Decompression.Zlib
{
	internal enum DeflateFlavor
	{
		Store,
		Fast,
		Slow
	}
}
