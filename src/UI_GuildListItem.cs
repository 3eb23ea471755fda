// ------------------------------------------------------------------------------------------
//  <summary>
//  ギルド検索結果のリストアイテム
//  </summary>
// ------------------------------------------------------------------------------------------

using System;
using UnityEngine;

/// <summary>
/// A guild search list row. Open fills every label from one GuildInfoModel.Param and shows the
/// guild side. SwitchDisplayedInfo flips between the guild and master backgrounds, and a click
/// hands this row to m_OnButton.
/// </summary>
public class UI_GuildListItem : MonoBehaviour
{
	public enum DisplayType
	{
		GUILD,
		GUILD_MASTER,
	}

	[SerializeField]
	private GameObject m_GuildFlagImageObj;
	[SerializeField]
	private UILabel m_GuildNameLabel;
	[SerializeField]
	private UILabel m_GuildLevelLabel;
	[SerializeField]
	private UILabel m_GuildMemberLabel;
	[SerializeField]
	private UILabel m_GuildAcceptTypeLabel;
	[SerializeField]
	private GameObject m_RankingObj;
	[SerializeField]
	private UILabel m_RankingLabel;
	[SerializeField]
	private GameObject m_GuildInfoBg;	//  ギルド情報を表示している時のBG
	[SerializeField]
	private GameObject m_MasterInfoBg;	//  ギルドマスター情報を表示している時のBG
	[SerializeField]
	private UILabel m_MasterNameLabel;
	[SerializeField]
	private UILabel m_MasterRankLabel;

	/// <summary>
	/// Created on the first Open and kept afterwards, so reopening the row for another guild only
	/// calls SetData again.
	/// </summary>
	private UI_GuildFlag m_GuildFlag;
	public GuildInfoModel.Param m_guildInfo;				//  ギルド情報
	public Action<UI_GuildListItem> m_OnButton;			// ボタンコールバック.

	void OnDestroy()
	{
		m_GuildFlag = null;
		m_OnButton = null;
	}

	/// <summary>
	/// 開く.
	/// </summary>
	public void Open(GuildInfoModel.Param guildInfo, bool showRank)
	{
		m_guildInfo = guildInfo;

		// ギルドマークの生成.
		if (m_GuildFlag == null)
		{
			// The flag prefab is loaded from Resources and fitted to m_GuildFlagImageObj's origin
			// at unit scale.
			GameObject flagObj = Instantiate(Resources.Load("UI/Prefabs/UI_GuildFlag")) as GameObject;
			flagObj.transform.parent = m_GuildFlagImageObj.transform;
			flagObj.transform.localScale = Vector3.one;
			flagObj.transform.localPosition = Vector3.zero;
			m_GuildFlag = flagObj.GetComponent<UI_GuildFlag>();
		}
		m_GuildFlag.SetData(guildInfo.flagAccessory, guildInfo.flagDesign, guildInfo.flagColor);

		m_GuildNameLabel.text = guildInfo.name;
		m_GuildLevelLabel.text = guildInfo.level.ToString();
		m_GuildMemberLabel.text = GuildInfoHelper.GetMemberCount(guildInfo.memberCount, guildInfo.maxMemberCount);
		// acceptType is cast to GuildAcceptType to pick the label text.
		m_GuildAcceptTypeLabel.text = GuildInfoHelper.GetAcceptTypeString((GuildInfoModel.GuildAcceptType)guildInfo.acceptType);

		m_RankingObj.SetActive(showRank);
		// A ranking of 0 shows "-". Other rankings use digit grouping in the current culture, so
		// 12345 can show as 12,345.
		m_RankingLabel.text = (guildInfo.currentRanking == 0) ? "-" : guildInfo.currentRanking.ToString("#,0");

		// Master name and level are filled now even though they start hidden, so switching to the
		// master view needs no further data.
		m_MasterNameLabel.text = guildInfo.masterUser.userInfo.name;
		m_MasterRankLabel.text = guildInfo.masterUser.userStatus.level.ToString();

		//  最初はギルド情報の表示としておく
		SwitchDisplayedInfo(DisplayType.GUILD);
	}

	public void SwitchDisplayedInfo(DisplayType displayType)
	{
		// Exactly one of the two backgrounds is active for each DisplayType value.
		m_GuildInfoBg.SetActive(displayType == DisplayType.GUILD);
		m_MasterInfoBg.SetActive(displayType == DisplayType.GUILD_MASTER);
	}

	/// <summary>
	/// ボタン押下.
	/// </summary>
	private void OnClickButton(GameObject buttonObj)
	{
		// Nothing happens when no callback has been set.
		if (m_OnButton != null)
		{
			m_OnButton(this);
		}
	}
}
