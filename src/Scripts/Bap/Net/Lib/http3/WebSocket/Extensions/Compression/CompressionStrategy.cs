/*
 * Three deflate strategies, with Default as zero and HuffmanOnly as two.
 */
namespace BestHTTP.Decompression.Zlib
{
	public enum CompressionStrategy
	{
		Default,
		Filtered,
		HuffmanOnly
	}
}
