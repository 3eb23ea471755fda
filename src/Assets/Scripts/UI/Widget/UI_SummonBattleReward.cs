/*
 * Drives a reward screen with three views under one root that exclude each other: floor info,
 * reach rewards and the party deck list. Open stores the data and the close callback, shows the
 * reach tab, and sets the floor label. Each view opener first calls ClearTabs, which destroys the
 * existing tabs and deck rows, hides the deck root and unloads unused assets. The opener then
 * builds its view and recolours the two tab buttons. Input arrives through OnButton, which picks
 * an action by the clicked GameObject's name.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_SummonBattleReward : MonoBehaviour
{
	[SerializeField] private GameObject m_RootUI = null;
	[SerializeField] private UILabel m_FloorLabel = null;
	[SerializeField] private UIButton m_ButtonFloor = null;
	[SerializeField] private UISprite m_SpriteButtonFloor = null;
	[SerializeField] private UISprite m_SpriteButtonFloorTxt = null;
	[SerializeField] private UIButton m_ButtonReach = null;
	[SerializeField] private UISprite m_SpriteButtonReach = null;
	[SerializeField] private UISprite m_SpriteButtonReachTxt = null;
	/// <summary>
	/// The button of the tab now shown gets this colour and the other tab button gets white.
	/// </summary>
	[SerializeField] private Color m_TabButtonDeactiveColor;
	[SerializeField] private GameObject m_ObjNoBtnFloor = null;

	// チーム情報用
	[SerializeField] private UIPanel m_panelDeckList = null;
    [SerializeField] private GameObject m_rootDeckList = null;

    /// <summary>
    /// Invoked by Close before the tabs are destroyed.
    /// </summary>
    public System.Action m_OnClose;

	private InfiniteTopModel.Param m_CurrentData = null;
	private DungeonDeckListModel.Param m_dungeonDecksInfo = null;
	private UI_SummonBattleFloorInfoTab m_FloorInfoTab = null;
	private UI_SummonBattleReachRewardTab m_ReachRewardTab = null;

    private List<UI_PartyFixDungeonDeckListItem> m_deckList = new List<UI_PartyFixDungeonDeckListItem>();

	public void Open(InfiniteTopModel.Param param, System.Action onComplete, DungeonDeckListModel.Param _partyInfo=null)
	{
		m_CurrentData = param;
		m_OnClose = onComplete;
		m_dungeonDecksInfo = _partyInfo;

		this.OpenReachTab();

		// A nonzero allFloorClear leaves the floor label blank; otherwise it shows the section
		// title.
		if (param.allFloorClear > 0) {
			m_FloorLabel.text = string.Empty;
		} else {
			m_FloorLabel.text = m_CurrentData.info.GetSectionTitle();
		}
	}

	/// <summary>
	/// Returns the first floor reward whose current field is nonzero, or the last entry when none
	/// is.
	/// </summary>
	private InfiniteTopModel.InfiniteFloorRewardInfo GetCurrentFloorInfo()
	{
		for (int i = 0; i < m_CurrentData.rewardStatus.floorRewards.Count; i++ ) {
			if (m_CurrentData.rewardStatus.floorRewards[i].current != 0) {
				return m_CurrentData.rewardStatus.floorRewards[i];
			}
		}
		return m_CurrentData.rewardStatus.floorRewards[m_CurrentData.rewardStatus.floorRewards.Count-1];
	}

	public void Close()
	{
		if( m_OnClose != null )
		{
			m_OnClose();
		}
		// The callback runs first, while the tab objects still exist, and the tabs are cleared
		// afterwards.
		this.ClearTabs();
	}

	private void ClearTabs()
	{
		if (m_FloorInfoTab != null) {
			Destroy(m_FloorInfoTab.gameObject);
			m_FloorInfoTab = null;
		}

		if (m_ReachRewardTab != null) {
			Destroy(m_ReachRewardTab.gameObject);
			m_ReachRewardTab = null;
		}

		// デッキ情報
		for( int i=0; i < Util.Size( m_deckList ); ++i )
		{
			UI_PartyFixDungeonDeckListItem item = m_deckList[i];
			if ( item != null ) {
				Destroy( item.gameObject );
			}
		}
		m_deckList.Clear();
        if (m_rootDeckList != null) { m_rootDeckList.gameObject.SetActive(false); }

		// The unload runs after the Destroy calls so that textures no longer referenced by the
		// removed tabs can be freed.
		Resources.UnloadUnusedAssets();
	}

	private void OpenFloorTab()
	{
		// Clicking the floor tab while it is already open does nothing, rather than destroying and
		// rebuilding it.
		if (m_FloorInfoTab != null) { return; }

		// ClearTabs also removes the deck rows, so switching here from the party view leaves
		// nothing behind.
		this.ClearTabs();

		var obj = Instantiate(Resources.Load("UI/Prefabs/SummonBattle/UI_SummonBattleFloorInfoTab")) as GameObject;
		obj.transform.parent = m_RootUI.transform;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.zero;

		m_FloorInfoTab = obj.GetComponent<UI_SummonBattleFloorInfoTab>();
		m_FloorInfoTab.Open(m_CurrentData);

		m_SpriteButtonReachTxt.color = Color.white;
		m_SpriteButtonFloorTxt.color = m_TabButtonDeactiveColor;

		// The chained assignment gives the sprite, hover and default colours one value, so
		// hovering does not change the tint.
		m_SpriteButtonReach.color = m_ButtonReach.hover = m_ButtonReach.defaultColor = Color.white;
		m_SpriteButtonFloor.color = m_ButtonFloor.hover = m_ButtonFloor.defaultColor = m_TabButtonDeactiveColor;

		// This object is shown only while the floor tab is open; OpenReachTab hides it again.
		m_ObjNoBtnFloor.gameObject.TrySetActive(true);
		// The new default colours only show after UpdateColor.
		this.ButtonUpdateColor();
	}

	private void OpenReachTab()
	{
		if (m_ReachRewardTab != null) { return; }

		this.ClearTabs();

		var obj = Instantiate(Resources.Load("UI/Prefabs/SummonBattle/UI_SummonBattleReachRewardTab")) as GameObject;
		obj.transform.parent = m_RootUI.transform;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.zero;

		m_ReachRewardTab = obj.GetComponent<UI_SummonBattleReachRewardTab>();
		m_ReachRewardTab.Open(m_CurrentData);

		m_SpriteButtonReachTxt.color = m_TabButtonDeactiveColor;
		m_SpriteButtonFloorTxt.color = Color.white;

		m_SpriteButtonReach.color = m_ButtonReach.hover = m_ButtonReach.defaultColor = m_TabButtonDeactiveColor;
		m_SpriteButtonFloor.color = m_ButtonFloor.hover = m_ButtonFloor.defaultColor = Color.white;

		m_ObjNoBtnFloor.gameObject.TrySetActive(false);
		this.ButtonUpdateColor();
	}

	private void ButtonUpdateColor()
	{
		m_ButtonReach.UpdateColor(true, true);
		m_ButtonFloor.UpdateColor(true, true);
	}

	// パーティ情報画面
	private void OpenPartyInfo() {
		// Does nothing without deck data or a panel, or while deck rows already exist, meaning the
		// party view is already showing.
		if ( m_dungeonDecksInfo == null || m_panelDeckList == null || Util.Size( m_deckList ) > 0 ) {
			return;
		}
		ClearTabs();	// 先にクリア

		// デッキのItem作成
		CreateDeckList();

		// Both tab buttons turn white because neither tab is open in this view.
		m_SpriteButtonReachTxt.color = Color.white;
		m_SpriteButtonFloorTxt.color = Color.white;

		m_SpriteButtonReach.color = m_ButtonReach.hover = m_ButtonReach.defaultColor = Color.white;
        m_SpriteButtonFloor.color = m_ButtonFloor.hover = m_ButtonFloor.defaultColor = Color.white;

		ButtonUpdateColor();
	}

	private void CreateDeckList() {

		m_rootDeckList.gameObject.SetActive(true);

		// デッキ分作成
		for ( int i=0; i < m_dungeonDecksInfo.dungeonInfo.Count; ++i )
		{
			DungeonDeckListModel.DungeonPartyInfo deckData = m_dungeonDecksInfo.dungeonInfo[i];
			DeckModel.Param deck = deckData.Deck;

			var resObj = Instantiate(Resources.Load("UI/Prefabs/PartyFixDungeon/UI_PartyFixDungeonDeckListItemS")) as GameObject;
			resObj.transform.parent = m_panelDeckList.cachedTransform;
			resObj.transform.localScale = Vector3.one;
            // Rows run down 230 apart from y = 80: deck 0 at 80, deck 1 at -150, deck 2 at -380.
            resObj.transform.localPosition = new Vector3( 0, 80f - 230f * i, 0 );

			var cmp = resObj.GetComponent<UI_PartyFixDungeonDeckListItem>();
			cmp.Open(deck, m_CurrentData, null, gameObject, true, false);
			cmp.SetTeamTitleAsset( m_dungeonDecksInfo.GetTeamAssetPath() );
			cmp.SetDungeonPartyInfo(deckData, null, null);
			cmp.SetEnableIconTap( false );

			m_deckList.Add(cmp);
		}
        // The scroll is reset only after every row exists.
        Util.ClearPanelScroll(m_panelDeckList, Vector3.zero);
	}

	private void OnButton (GameObject buttonObj)
	{
		// Buttons are matched by their GameObject name; a name not listed falls to default and
		// does nothing.
		var name = buttonObj.name;
		switch (name)
		{
		case "Button Back": this.Close(); break;
		case "Button Tab (Floor Info)": this.OpenFloorTab(); break;
		case "Button Tab (Reach Reward)": this.OpenReachTab(); break;
		case "Button Treasure": Singleton<NotificationManager>.I.Open( m_CurrentData.treasureLink ); break;
		case "Button Tab (Party Info)": this.OpenPartyInfo(); break;
		default : break;
		}
	}
}
