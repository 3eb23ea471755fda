/*
 * Adds members to QuestCompleteModel's partial classes: sub-mission rewards on ResultReward, love
 * level ranges on UserCard, and three Info slots whose reward fields are declared in the other
 * partial.
 */
using System;

// クエスト完了: 受信データのうち src/ が読む分
public partial class QuestCompleteModel
{
	public partial class ResultReward
	{
		public QuestCompleteModel.SubMissionReward subMissionRewards;
	}

	public partial class UserCard
	{
		// 絆レベルごとの範囲 (loveInfos の要素)
		public class LoveLevelInfo
		{
			public int loveLevel;
			public int lovePrev;	// 前ラインレベル
			public int loveNext;	// 次ラインレベル
		}
	}

	public partial class SubMissionReward
	{
		/// <summary>
		/// idx1 to idx3 hold one Info each; Info.IsValid tells whether a slot holds a reward.
		/// </summary>
		public QuestCompleteModel.SubMissionReward.ClearIds clearIds;

		public partial class ClearIds
		{
			// サブミッション1～3の報酬
			public QuestCompleteModel.SubMissionReward.ClearIds.Info idx1;
			public QuestCompleteModel.SubMissionReward.ClearIds.Info idx2;
			public QuestCompleteModel.SubMissionReward.ClearIds.Info idx3;

			public partial class Info
			{
				public int id;
			}
		}
	}
}
