using System;

/// <summary>
/// データにアクセスするためのモデルの実装.
/// 
/// [GET] このモデルにアクセスすることで、石コンバートの結果を返します.
/// </summary>
public class ConvertJewelModel : BaseModel
{
	/// <summary>
	/// Starts non-null, so name is null and num is 0 before a response.
	/// </summary>
	public Param result = new Param();


	[Serializable]
	public class Param
	{
		public string name;					// 石コンバート完了メッセージ
		public int num;							// 獲得石数
	}
}

/* EOF */
