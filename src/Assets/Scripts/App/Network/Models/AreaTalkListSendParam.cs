// エリアの会話一覧取得
public class AreaTalkListSendParam
{
	public int aid;			// エリアID
}
