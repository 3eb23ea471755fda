/*
 * Hosts three tabbed guild panels, for the friend's guild, the guild ranking and guild search,
 * each inside its own background object. Open records the guild to show and the shared guild
 * object, then switches to the first tab. ChangeTab hides every tab, lights the chosen one,
 * creates that tab's panel on first use and opens it again each time the tab is entered. Created
 * panels are kept and reused on later switches, and each one takes the m_OnClose callback when it
 * is created.
 */
using System;
using System.Linq;
using UnityEngine;


/// <summary>
/// フレンド＆ギルド.
/// </summary>
public class UI_FriendGuild : MonoBehaviour
{
	/// <summary>
	/// タブの種類.
	/// </summary>
	private enum TabType
	{
		/// <summary>
		/// None matches no real tab, so the first ChangeTab after Open always goes through.
		/// </summary>
		None		= -1,
		MyGuild		= 0,
		Ranking,
		Search,
	}


	/// <summary>
	/// ページ取得用ボタン.
	/// </summary>
	[SerializeField]
	private	UISprite			m_TabFriendGuildButton	= null;
	/// <summary>
	/// Ranking tab sprite, swapped between tab_on and tab_off by ChangeTab.
	/// </summary>
	[SerializeField]
	private	UISprite			m_TabRankingButton		= null;
	[SerializeField]
	private	UISprite			m_TabSearchButton		= null;

	/// <summary>
	/// フレンドギルド用背景.
	/// </summary>
	[SerializeField]
	private	GameObject			m_FriendGuildBg	= null;
	/// <summary>
	/// ランキング用背景.
	/// </summary>
	[SerializeField]
	private	GameObject			m_RankingBg	= null;
	/// <summary>
	/// 検索用背景.
	/// </summary>
	[SerializeField]
	private	GameObject			m_SearchBg		= null;


	/// <summary>
	/// 親オブジェクト.
	/// </summary>
	private	GameObject			m_GuildObj				= null;
	/// <summary>
	/// ギルド用ぶたばこ.
	/// </summary>
	private	UI_GuildShowInfo	m_GuildShowInfo		= null;
	/// <summary>
	/// ギルド検索用ぶたばこ.
	/// </summary>
	private	UI_GuildSearch		m_GuildSearch			= null;
	/// <summary>
	/// ギルドランキング用ぶたばこ.
	/// </summary>
	private	UI_GuildRanking		m_GuildRanking			= null;
	/// <summary>
	/// ギルドＴＯＰのタブの種類.
	/// </summary>
	private	TabType				m_TabType				= TabType.None;
	/// <summary>
	/// フレンドギルド情報.
	/// </summary>
	private	GuildShowModel.Param	m_FriendGuildShowInfo	= null;


	/// <summary>
	/// 閉じるボタンを押した時.
	/// </summary>
	public System.Action<bool>	m_OnClose = null;

	/// <summary>
	/// 開始.
	/// </summary>
	private void Awake()
	{
	}

	/// <summary>
	/// 終了.
	/// </summary>
	private void OnDestroy()
	{
	}

	/// <summary>
	/// 変更ページ設定.
	/// </summary>
	private void OnSelectItem( UI_GuildListItem item )
	{
	}

	/// <summary>
	/// 開く.
	/// </summary>
	public void Open( GuildShowModel.Param guild, GameObject guildObj )
	{
		// Reset to None so that reopening does not hit ChangeTab's same-tab check and skip showing
		// the guild.
		m_TabType					= TabType.None;
		m_FriendGuildShowInfo		= guild;
		m_GuildObj					= guildObj;
		// m_OnClose must already be set at this point, because creating the first panel copies it.
		ChangeTab( TabType.MyGuild );
	}

	/// <summary>
	/// 閉じる.
	/// </summary>
	public void Close()
	{
		// Destroys this whole object; no callback is raised from here.
		Destroy( gameObject );
	}
	
	/// <summary>
	/// タブ変更.
	/// </summary>
	private void ChangeTab( TabType tabType )
	{
		// Clicking the active tab does nothing, so its panel is not reopened and its request is
		// not sent again.
		if( m_TabType == tabType )
		{
			//	同じタブをクリックされたので無視.
			return;
		}
	
		m_TabType = tabType;

		//	タブのアイコン全部オフにする.
		m_TabFriendGuildButton.spriteName = "tab_off";
		m_TabRankingButton.spriteName	= "tab_off";
		m_TabSearchButton.spriteName	= "tab_off";

		//	タブの背景オフ.
		m_FriendGuildBg.SetActive(false);
		m_RankingBg.SetActive(false);
		m_SearchBg.SetActive(false);


		switch(tabType)
		{
		case TabType.MyGuild:
			m_TabFriendGuildButton.spriteName = "tab_on";
			m_FriendGuildBg.gameObject.SetActive(true);

			//	ぶた箱がないので作る.
			if( m_GuildShowInfo == null )
			{
				var prefab	= Resources.Load( "UI/Prefabs/UI_GuildShowInfo" ) as GameObject;
				var obj		= Instantiate( prefab ) as GameObject;

				obj.transform.parent		= m_FriendGuildBg.transform;
				obj.transform.localScale	= Vector3.one;
				obj.transform.localPosition	= Vector3.zero;
					
				m_GuildShowInfo = obj.GetComponent<UI_GuildShowInfo>();
				
				// The delegate reference is copied at creation, so later assignments to m_OnClose
				// do not reach a panel that already exists.
				m_GuildShowInfo.m_OnClose = m_OnClose;
			}

			//	開く.
			var role = (UserGuildInfoModel.UserGuildRole)m_FriendGuildShowInfo.baseInfo.masterUser.guildInfo.role;
			
			// The role passed is the guild master user's role, cast from the stored guild info,
			// and the guild is shown in Join mode.
			m_GuildShowInfo.Open( UI_GuildShowInfo.ViewMode.Join, m_GuildObj, m_FriendGuildShowInfo, false, role );
			break;

		case TabType.Ranking:
			m_TabRankingButton.spriteName = "tab_on";
			m_RankingBg.gameObject.SetActive(true);

			//	ぶた箱がないので作る.
			if( m_GuildRanking == null )
			{
				var prefab			= Resources.Load( "UI/Prefabs/UI_GuildRanking" ) as GameObject;
				var obj				= Instantiate( prefab ) as GameObject;

				obj.transform.parent		= m_RankingBg.transform;
				obj.transform.localScale	= Vector3.one;
				obj.transform.localPosition	= Vector3.zero;


				m_GuildRanking = obj.GetComponent<UI_GuildRanking>();
				
				m_GuildRanking.m_OnClose = m_OnClose;
			}

			//	ギルドのランキング情報を取得する.
			m_GuildRanking.Open( false, m_GuildObj );
			// The ranking list is requested on every entry to this tab, with an empty completion
			// callback.
			m_GuildRanking.RequestRankingList(()=>{ });
			break;

		case TabType.Search:
			m_TabSearchButton.spriteName = "tab_on";
			m_SearchBg.gameObject.SetActive(true);

			//	ぶた箱がないので作る.
			if( m_GuildSearch == null )
			{						
				var prefab			= Resources.Load( "UI/Prefabs/UI_GuildSearch" ) as GameObject;
				var obj				= Instantiate( prefab ) as GameObject;

				obj.transform.parent		= m_SearchBg.transform;
				obj.transform.localScale	= Vector3.one;
				obj.transform.localPosition	= Vector3.zero;

				m_GuildSearch = obj.GetComponent<UI_GuildSearch>();
				
				m_GuildSearch.m_OnClose = m_OnClose;
			}

			//	開く.
			m_GuildSearch.Open( false, m_GuildObj );
			// The search request is likewise sent on every entry to this tab. Panels of other tabs
			// stay alive under their hidden backgrounds.
			m_GuildSearch.RequestSearchGuild(false, () => {});
			break;
		}
	}

	/// <summary>
	/// All three tab handlers ignore the clicked object and differ only in the tab they select.
	/// </summary>
	private void OnClickTabMyGuildButton( GameObject buttonObj )
	{
		ChangeTab( TabType.MyGuild );
	}

	private void OnClickTabRankingButton( GameObject buttonObj )
	{
		ChangeTab( TabType.Ranking );
	}

	private void OnClickTabSearchButton( GameObject buttonObj )
	{
		ChangeTab( TabType.Search );
	}
}
