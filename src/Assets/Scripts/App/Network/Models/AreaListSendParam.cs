// エリア一覧取得
public class AreaListSendParam
{
	public int wid;			// ワールドID
	public string apHash;
}
