/*
 * Five flush kinds numbered zero through four; None is the default.
 */
namespace BestHTTP.Decompression.Zlib
{
	public enum FlushType
	{
		None,
		Partial,
		Sync,
		Full,
		Finish
	}
}
