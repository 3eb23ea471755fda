// 協力クエスト一覧取得
public class CoopQuestModelSendParam
{
	public int isArea;		// エリア画面からの取得なら1

	/// <summary>
	/// True is stored as 1 and false as 0.
	/// </summary>
	public void SetIsArea(bool isArea)
	{
		this.isArea = isArea ? 1 : 0;
	}
}
