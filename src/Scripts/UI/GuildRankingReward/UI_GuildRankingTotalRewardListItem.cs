/*
 * Shows one cumulative-reward row: the point threshold, the reward name and a reward icon built
 * from the town mission icon prefab. When loop is 1 it also shows the repeat labels, with the
 * description filled from a message template and loopPoint. Any other loop value keeps those
 * labels hidden.
 */
using UnityEngine;

/// <summary>
/// ギルドランキング報酬の累積報酬のアイテムUIクラス.
/// </summary>
public class UI_GuildRankingTotalRewardListItem : MonoBehaviour 
{
	#region SerializeField
	[SerializeField] private UILabel	m_PointLabel		= null;		///< 一定値ラベル.
	[SerializeField] private UILabel	m_MoreLabel			= null;		///< 超えたらラベル.
	[SerializeField] private UILabel	m_MoreDescriptionLabel= null;	///< 超えたら補足説明ラベル
	[SerializeField] private UILabel	m_RewardNameLabel	= null;		///< 配布報酬名ラベル.
	[SerializeField] private GameObject m_RewardIconObj	= null;		///< 報酬アイコンオブジェクト.
	#endregion

	#region public
	public GuildRankingRewardListModel.Param.TotalReward	m_TotalReward	= null;		///< 累積報酬データ.
	#endregion

	#region Private functions
	/// <summary>
	/// 設定.
	/// </summary>
	/// <param name="totalReward">累積報酬データ.</param>
	public void Open( GuildRankingRewardListModel.Param.TotalReward totalReward )
	{
		this.m_TotalReward = totalReward;
	
		// 一定値.
		string pointText = this.m_TotalReward.point.ToString();
		this.m_PointLabel.text	= pointText ;

		// 超えたら.
		this.m_MoreLabel.gameObject.SetActive( false );
		this.m_MoreDescriptionLabel.gameObject.SetActive( false );
		// Both repeat labels are hidden first, so a row opened again with a non-looping reward
		// does not keep them.
		if( this.m_TotalReward.loop == 1 )
		{
			this.m_MoreLabel.gameObject.SetActive( true );
			this.m_MoreDescriptionLabel.gameObject.SetActive( true );
			this.m_MoreDescriptionLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage( Message.Common_msg.GUILD_RANKING_REWARD_TOTAL_MORE2 ), this.m_TotalReward.loopPoint );
		}

		// 報酬名.
		this.m_RewardNameLabel.text		= this.m_TotalReward.rewardName;

		// 報酬.
		GameObject rewardIconObj = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("UI/Prefabs/UI_TownMissionIcon")) as GameObject;
		rewardIconObj.transform.parent			= this.m_RewardIconObj.transform;
		rewardIconObj.transform.localPosition	= Vector3.zero;
		rewardIconObj.transform.localScale		= Vector3.one;
		
		GlobalDataManager.Item item = new GlobalDataManager.Item();

		UI_TownMissionIcon missionIconCtrl = rewardIconObj.GetComponent<UI_TownMissionIcon>();
		// A non-zero boxRarity shows a summary icon whose dialog lists all rewards under
		// rewardName. Otherwise only rewards[0] is shown, so the list must not be empty.
		if( this.m_TotalReward.boxRarity != 0)
		{
			missionIconCtrl.setSumIcon(this.m_TotalReward.boxRarity);
			missionIconCtrl.setDialogInfo(this.m_TotalReward.rewardName, string.Empty, this.m_TotalReward.rewards, null);
		}
		else
		{
			item = this.m_TotalReward.rewards[0];
			missionIconCtrl.setIcon(item, true);
		}

	}
	#endregion
}
