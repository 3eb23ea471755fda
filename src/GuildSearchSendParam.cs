/// <summary>
/// acceptType -1 means no filter and lies outside the range of GuildInfoModel.GuildAcceptType.
/// </summary>
public class GuildSearchSendParam
{
    // サーバー側の仕様に合うように直した場所はコメントで記載

	public string name;
	public int minRank;
	public int maxRank;
	public int minLevel;
	public int maxLevel;
	public int isActive;			// 1=アクティブのみ
	public int acceptType;			// -1=条件無し 0=公開 1=承認 2=非公開
	public int country;
	public int forJoin;
}
