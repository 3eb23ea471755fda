using System;

public partial class BuildingLevelUpAndCompleteModel
{
	public partial class Param
	{
		/// <summary>
		/// 発生イベントID
		/// </summary>
		public int eventID;
		/// <summary>
		/// 進化したレベルのリスト
		/// </summary>
		public int[] evolvedLvList;
		/// <summary>
		/// レベルが上がるキャラクター名 (無ければ空)
		/// </summary>
		public string upgradeCharaName = string.Empty;
		/// <summary>
		/// レベルが上がるキャラクターID
		/// </summary>
		public int upgradeCharaId;
		/// <summary>
		/// 獲得ポイント情報
		/// </summary>
		public BuildingLevelUpAndCompleteModel.RewardPoint rewardPoint = new BuildingLevelUpAndCompleteModel.RewardPoint();
	}

	/// <summary>
	/// 獲得ポイント情報
	/// </summary>
	[Serializable]
	public class RewardPoint
	{
		/// <summary>
		/// 使用アイテムカテゴリ (ItemCategory)
		/// </summary>
		public int useItemCategory;
	}
}
