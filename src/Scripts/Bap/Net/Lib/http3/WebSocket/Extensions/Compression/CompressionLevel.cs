/*
 * Levels run from zero to nine, and None, BestSpeed, Default and BestCompression share the values
 * 0, 1, 6 and 9.
 */
namespace BestHTTP.Decompression.Zlib
{
	public enum CompressionLevel
	{
		None,
		Level0 = 0,
		BestSpeed,
		Level1 = 1,
		Level2,
		Level3,
		Level4,
		Level5,
		Default,
		Level6 = 6,
		Level7,
		Level8,
		BestCompression,
		Level9 = 9
	}
}
