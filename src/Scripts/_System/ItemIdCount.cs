/// <summary>
/// アイテムIDと個数の組（匿名型 new { iId, num } の名前つき版）
/// </summary>
public sealed class ItemIdCount<TId, TNum>
{
	public TId iId { get; private set; }
	public TNum num { get; private set; }

	/// <summary>
	/// Both values are fixed here; the private setters keep them from changing later.
	/// </summary>
	public ItemIdCount(TId iId, TNum num)
	{
		this.iId = iId;
		this.num = num;
	}
}
