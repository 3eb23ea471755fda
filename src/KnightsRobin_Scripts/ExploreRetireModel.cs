using System.Collections.Generic;

/// <summary>
/// 探索　リタイイイ
/// </summary>
public class ExploreRetireModel : BaseModel
{
	/// <summary>
	/// レスポンス！
	/// </summary>
	public class Param
	{
		public List<CardModel.Param> cards = new List<CardModel.Param>();
		public List<UserExploreModel.Param> userExplores = new List<UserExploreModel.Param>();
	}
	
	/// <summary>
	/// The request sends only dn. The response returns the updated cards and userExplores.
	/// </summary>
	public static string URL = "ajax/explore/cancel";
	
	public Param result = new Param();
}

/// <summary>
/// 探索リタイイイ 送信内容
/// </summary>
public class ExploreRetireSendParam
{
	public int dn;
}
