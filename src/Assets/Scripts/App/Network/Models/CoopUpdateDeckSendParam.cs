// 協力クエストのデッキ更新
public class CoopUpdateDeckSendParam
{
	/// <summary>
	/// Set by the caller; nothing here checks its format or emptiness.
	/// </summary>
	public string ueid;
}
