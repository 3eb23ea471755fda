/*
 * Shows one ranking-reward row: the rank or rank range the reward covers, the reward count and a
 * reward icon built from a town mission icon prefab. Ranks 1 to 3 get a sprite and a larger count
 * font, and other ranges get a text label. A non-zero box rarity switches the icon to a summary
 * icon listing all rewards.
 */
using UnityEngine;

/// <summary>
/// ギルドランキング報酬のアイテムUIクラス.
/// </summary>
public class UI_GuildRankingRewardListItem : MonoBehaviour 
{
	#region SerializeField
	[SerializeField] private UISprite 	m_RankingIcon	= null;		///< ランキングアイコン.
	[SerializeField] private UILabel	m_RankingLabel	= null;		///< ランキングラベル.
	[SerializeField] private GameObject m_RewardIconObj	= null;		///< 報酬アイコンオブジェクト.
	[SerializeField] private UILabel	m_RewardNumLabel= null;		///< 報酬数量ラベル.
	#endregion

	#region public
	public GuildRankingRewardListModel.Param.RankingReward	m_RankingReward	= null;		///< ランキング報酬データ.
	#endregion

	#region Private functions
	/// <summary>
	/// 設定.
	/// </summary>
	/// <param name="rankingReward">ランキング報酬データ.</param>
	public void Open( GuildRankingRewardListModel.Param.RankingReward rankingReward )
	{
		this.m_RankingReward = rankingReward;

		// 順位表示の初期化.
		this.m_RankingIcon.gameObject.SetActive( false );
		this.m_RankingLabel.gameObject.SetActive( false );

		// Only fromRank decides the style. From 70 - 8 × (rank - 1), fromRank 1 gives font size
		// 70, 2 gives 62 and 3 gives 54; every other rank uses 45.
		if( 1 <= this.m_RankingReward.fromRank && this.m_RankingReward.fromRank <= 3 )
		{
			// アイコン.
			this.m_RankingIcon.gameObject.SetActive( true );
			this.m_RankingIcon.spriteName = "icn_ranking_" + this.m_RankingReward.fromRank;
			this.m_RewardNumLabel.fontSize = 70 - 8 * ( this.m_RankingReward.fromRank - 1 );
		}
		else
		{
			// 順位文字列.
			this.m_RankingLabel.gameObject.SetActive( true );
			string fromText = this.m_RankingReward.fromRank.ToString();
			// A range prints as from-to, for example fromRank 4 and toRank 10 give "4-10"; a
			// single rank prints alone.
			if( this.m_RankingReward.fromRank != this.m_RankingReward.toRank )
			{
				fromText += "-" + this.m_RankingReward.toRank;
			}
			this.m_RankingLabel.text = fromText;
			this.m_RewardNumLabel.fontSize = 45;
		}

		// 報酬数量.
		this.m_RewardNumLabel.text	= "x " + this.m_RankingReward.rewards[0].num;

		// 報酬アイコン.
		GameObject rewardIconObj = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("UI/Prefabs/UI_TownMissionIcon")) as GameObject;
		rewardIconObj.transform.parent			= this.m_RewardIconObj.transform;
		rewardIconObj.transform.localPosition	= Vector3.zero;
		rewardIconObj.transform.localScale		= Vector3.one;
		
		GlobalDataManager.Item item = new GlobalDataManager.Item();
		
		UI_TownMissionIcon missionIconCtrl = rewardIconObj.GetComponent<UI_TownMissionIcon>();

		// The count label and the non-box branch both read rewards[0], so the rewards list needs
		// at least one entry.
		if( this.m_RankingReward.boxRarity != 0)
		{
			missionIconCtrl.setSumIcon(this.m_RankingReward.boxRarity);
			missionIconCtrl.setDialogInfo(string.Empty, string.Empty, this.m_RankingReward.rewards, null);
		}
		else
		{
			item = this.m_RankingReward.rewards[0];
			missionIconCtrl.setIcon(item, false);
		}
	}
	#endregion
}
