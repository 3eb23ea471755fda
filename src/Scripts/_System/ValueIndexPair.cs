/// <summary>
/// 値と添字の組（Select((v, i) => ...) でできる匿名型 new { v, i } の名前つき版）
/// </summary>
public sealed class ValueIndexPair<TV, TI>
{
	public TV v { get; private set; }
	public TI i { get; private set; }

	/// <summary>
	/// Both values are fixed here; the private setters keep them from changing later.
	/// </summary>
	public ValueIndexPair(TV v, TI i)
	{
		this.v = v;
		this.i = i;
	}
}
