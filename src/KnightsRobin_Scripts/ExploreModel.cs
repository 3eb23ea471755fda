using System.Collections.Generic;

/// <summary>
/// 探索
/// </summary>
public class ExploreModel : BaseModel
{
	/// <summary>
	/// ゲッター
	/// </summary>
	public static string GetExploreDefaultImgPath(string img)
	{
		return "TexturesDL/Explore/default/" + img;
	}
	
	public class Param
	{
		/// <summary>
		/// 開放用。
		/// </summary>
		public enum OpenStatus
		{
			Close,
			Open,
		}

		/// <summary>
		/// id
		/// </summary>
		public int id;
		
		/// <summary>
		/// 名前
		/// </summary>
		public string name = string.Empty;

		/// <summary>
		/// duration starts null while the other text fields start empty.
		/// </summary>
		public string duration;

		public string limit = string.Empty;

		public string recoText = string.Empty;

		/// <summary>
		/// 説明
		/// </summary>
		public string description = string.Empty;

		/// <summary>
		/// 依頼者
		/// </summary>
		public string requester = string.Empty;

		public int adWeId1;
		public int adWeValue1;
		public int adWeId2;
		public int adWeValue2;
		
		public int adTrId1;
		public int adTrValue1;
		public int adTrId2;
		public int adTrValue2;
		
		public int adPeId1;
		public int adPeId2;
		public int adPeValue1;
		public int adPeValue2;
		
		/// <summary>
		/// 状態
		/// </summary>
		public int status;

		/// <summary>
		/// Only exactly 1 counts as new; any other value is false.
		/// </summary>
		public bool IsNew { get { return isNew == 1 ? true : false; } }

		public int isNew;

		public List<int> rewardItems = new List<int>();

		/// <summary>
		/// 等級
		/// </summary>
		public int difficulty;

		/// <summary>
		/// イベント
		/// </summary>
		public bool IsEvent { get { return eventFlag == 1 ? true : false; } }

		public int eventFlag;


	}

	public Param result = new Param();
}
