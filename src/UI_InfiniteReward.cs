/*
 * Runs a reward screen with three tabs built from prefabs (reach rewards, floor info, block info)
 * and an optional party deck list, all placed under m_RootUI. Open stores the data, the close
 * callback and the optional party info, then opens the reach tab first. OnButton maps button names
 * to the tab openers. Only one view exists at a time: each opener returns if its own view is
 * already up, and otherwise calls ClearTabs to destroy the other views before building its own.
 * The open view's button and text get m_TabButtonDeactiveColor, the others get white, and
 * ButtonUpdateColor then applies these colors to all three buttons.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UI_InfiniteReward : MonoBehaviour
{
	[SerializeField] GameObject m_RootUI;
	[SerializeField] UILabel m_FloorLabel;
	[SerializeField] UILabel m_FloorLabel2;
	[SerializeField] UIButton m_ButtonFloor;
	[SerializeField] UISprite m_SpriteButtonFloor;
	[SerializeField] UISprite m_SpriteButtonFloorTxt;
	[SerializeField] UIButton m_ButtonReach;
	[SerializeField] UISprite m_SpriteButtonReach;
	[SerializeField] UISprite m_SpriteButtonReachTxt;
	[SerializeField] UIButton m_ButtonBlock;
	[SerializeField] UISprite m_SpriteButtonBlock;
	[SerializeField] UISprite m_SpriteButtonBlockTxt;
	/// <summary>
	/// Tint for the button and text of whichever view is open.
	/// </summary>
	[SerializeField] Color m_TabButtonDeactiveColor;
	[SerializeField] GameObject m_ObjFloor;
	[SerializeField] GameObject m_ObjNoBtnFloor;
	[SerializeField] UIPanel m_panelDeckList;
	[SerializeField] GameObject m_rootDeckList;
	
	/// <summary>
	/// Called by Close before the views are destroyed.
	/// </summary>
	public Action m_OnClose;

	private InfiniteTopModel.Param m_CurrentData;
	private DungeonDeckListModel.Param m_dungeonDecksInfo;

	private UI_InfiniteFloorInfoTab m_FloorInfoTab;
	private UI_InfiniteReachRewardTab m_ReachRewardTab;
	private UI_InfiniteBlockInfoTab m_BlockInfoTab;
	
	/// <summary>
	/// Deck items made by CreateDeckList; while this list is not empty, the party view counts as
	/// open.
	/// </summary>
	private List<UI_PartyFixDungeonDeckListItem> m_deckList = new List<UI_PartyFixDungeonDeckListItem>();

	public void Open( InfiniteTopModel.Param param , Action onComplete, DungeonDeckListModel.Param _partyInfo = null )
	{
		m_CurrentData = param;
		m_OnClose = onComplete;
		m_dungeonDecksInfo = _partyInfo;

		// m_CurrentData must be set before this call, because the new tab's Open receives it.
		OpenReachTab();
		
		if(m_CurrentData.rewardStatus != null && m_FloorLabel != null  && m_FloorLabel2 != null)
		{
			m_FloorLabel.text = m_FloorLabel2.text = m_CurrentData.rewardStatus.currentFloor.ToString();
		}

		// The two objects are toggled as a pair, so exactly one of them is active.
		bool isExistLimitReward = m_CurrentData.IsExistLimitedReward();
		if(m_ObjFloor != null)
		{
			m_ObjFloor.gameObject.SetActive(isExistLimitReward);
		}
		if(m_ObjNoBtnFloor != null)
		{
			m_ObjNoBtnFloor.gameObject.SetActive(!isExistLimitReward);
		}
	}

	private InfiniteTopModel.InfiniteFloorRewardInfo GetCurrentFloorInfo()
	{
		// The method returns the first floor reward whose current is nonzero: with values 0, 0, 5,
		// 0 it returns index 2, and with all zeros it returns the last entry.
		for (int i = 0; i < m_CurrentData.rewardStatus.floorRewards.Count; i++) {
			if (m_CurrentData.rewardStatus.floorRewards [i].current != 0) {
				return m_CurrentData.rewardStatus.floorRewards [i];
			}
		}
		return m_CurrentData.rewardStatus.floorRewards [m_CurrentData.rewardStatus.floorRewards.Count - 1];
	}

	public void Close()
	{
		if(m_OnClose != null)
		{
			m_OnClose();
		}

		// The callback runs before the views are torn down.
		ClearTabs();
	}
	
	private void ClearTabs()
	{
		if(m_FloorInfoTab != null)
		{
			GameObject.Destroy(m_FloorInfoTab.gameObject);
			m_FloorInfoTab = null;
		}
		
		if(m_ReachRewardTab != null)
		{
			GameObject.Destroy(m_ReachRewardTab.gameObject);
			m_ReachRewardTab = null;
		}

		if(m_BlockInfoTab != null)
		{
			GameObject.Destroy(m_BlockInfoTab.gameObject);
			m_BlockInfoTab = null;
		}

		for(int i = 0; i < Util.Size(m_deckList); i++)
		{
			UI_PartyFixDungeonDeckListItem item = m_deckList[i];
			if(item != null)
			{
				GameObject.Destroy(item.gameObject);
			}
		}
		m_deckList.Clear();

		if(m_rootDeckList != null)
		{
			m_rootDeckList.gameObject.SetActive(false);
		}

		// Lets Unity free prefab assets that the destroyed views no longer reference.
		Resources.UnloadUnusedAssets();
	}

	private void OpenFloorTab()
	{
		// Returning here means a second tap on the open tab does not rebuild it.
		if(m_FloorInfoTab != null)
		{
			return;
		}	

		ClearTabs();
	
		GameObject tab = Instantiate(Resources.Load("UI/Prefabs/InfiniteDungeon/UI_InfiniteFloorInfoTab")) as GameObject;
		// The tab is reparented under the root with its scale and position reset, so the prefab
		// sits at the root's origin.
		tab.transform.parent = m_RootUI.transform;
		tab.transform.localScale = Vector3.one;
		tab.transform.localPosition = Vector3.zero;
	
		m_FloorInfoTab = tab.GetComponent<UI_InfiniteFloorInfoTab>();
		m_FloorInfoTab.Open(m_CurrentData);
	
		m_SpriteButtonReachTxt.color	= Color.white;
		m_SpriteButtonFloorTxt.color 	= m_TabButtonDeactiveColor;
		m_SpriteButtonBlockTxt.color 	= Color.white;
	
		m_ButtonReach.hover = m_ButtonReach.defaultColor = m_SpriteButtonReach.color	= Color.white;
		m_ButtonFloor.hover = m_ButtonFloor.defaultColor = m_SpriteButtonFloor.color 	= m_TabButtonDeactiveColor;
		m_ButtonBlock.hover = m_ButtonBlock.defaultColor = m_SpriteButtonBlock.color 	= Color.white;
		
		ButtonUpdateColor();
	}
	
	private void OpenReachTab()
	{
		if(m_ReachRewardTab != null)
		{
			return;
		}	

		ClearTabs();
	
		GameObject tab = Instantiate(Resources.Load("UI/Prefabs/InfiniteDungeon/UI_InfiniteReachRewardTab")) as GameObject;
		tab.transform.parent = m_RootUI.transform;
		tab.transform.localScale = Vector3.one;
		tab.transform.localPosition = Vector3.zero;

		m_ReachRewardTab = tab.GetComponent<UI_InfiniteReachRewardTab>();
		m_ReachRewardTab.Open(m_CurrentData);
	
		m_SpriteButtonReachTxt.color	= m_TabButtonDeactiveColor;
		m_SpriteButtonFloorTxt.color 	= Color.white;
		m_SpriteButtonBlockTxt.color 	= Color.white;

		m_ButtonReach.hover = m_ButtonReach.defaultColor = m_SpriteButtonReach.color 	= m_TabButtonDeactiveColor;
		m_ButtonFloor.hover = m_ButtonFloor.defaultColor = m_SpriteButtonFloor.color 	=	Color.white;
		m_ButtonBlock.hover = m_ButtonBlock.defaultColor = m_SpriteButtonBlock.color 	=	Color.white;
	
		ButtonUpdateColor();
	}

	private void OpenBlockTab()
	{
		if(m_BlockInfoTab != null)
		{
			return;
		}	

		ClearTabs();
		
		GameObject tab = Instantiate(Resources.Load("UI/Prefabs/InfiniteDungeon/UI_InfiniteBlockInfoTab")) as GameObject;
		tab.transform.parent = m_RootUI.transform;
		tab.transform.localScale = Vector3.one;
		tab.transform.localPosition = Vector3.zero;
		
		m_BlockInfoTab = tab.GetComponent<UI_InfiniteBlockInfoTab>();
		m_BlockInfoTab.Open(m_CurrentData);
		
		m_SpriteButtonReachTxt.color	= Color.white;
		m_SpriteButtonFloorTxt.color 	= Color.white;
		m_SpriteButtonBlockTxt.color 	= m_TabButtonDeactiveColor;
		
		m_ButtonReach.hover = m_ButtonReach.defaultColor = m_SpriteButtonReach.color 	= Color.white;
		m_ButtonFloor.hover = m_ButtonFloor.defaultColor = m_SpriteButtonFloor.color 	= Color.white;
		m_ButtonBlock.hover = m_ButtonBlock.defaultColor = m_SpriteButtonBlock.color 	= m_TabButtonDeactiveColor;
		
		ButtonUpdateColor();
	}

	private void ButtonUpdateColor()
	{
		m_ButtonReach.UpdateColor(true, true);
		m_ButtonFloor.UpdateColor(true, true);
		m_ButtonBlock.UpdateColor(true, true);
	}

	private void OpenPartyInfo()
	{
		// The party view opens only when deck info was passed to Open, the panel is assigned, and
		// the deck items do not already exist.
		if( m_dungeonDecksInfo == null || m_panelDeckList == null || Util.Size(m_deckList) > 0 )
		{
			return;
		}	
		
		ClearTabs();

		CreateDeckList();
		
		m_SpriteButtonReachTxt.color	= Color.white;
		m_SpriteButtonFloorTxt.color 	= Color.white;
		// The party view uses the block tab's highlight, since it has no button colors of its own.
		m_SpriteButtonBlockTxt.color 	= m_TabButtonDeactiveColor;
		
		m_ButtonReach.hover = m_ButtonReach.defaultColor = m_SpriteButtonReach.color	= Color.white;
		m_ButtonFloor.hover = m_ButtonFloor.defaultColor = m_SpriteButtonFloor.color 	= Color.white;
		m_ButtonBlock.hover = m_ButtonBlock.defaultColor = m_SpriteButtonBlock.color 	= m_TabButtonDeactiveColor;
		
		ButtonUpdateColor();
	}

	private void CreateDeckList()
	{
		m_rootDeckList.gameObject.SetActive(true);

		for(int i = 0; i < m_dungeonDecksInfo.dungeonInfo.Count; i++)
		{
			DungeonDeckListModel.DungeonPartyInfo dungeonInfo = m_dungeonDecksInfo.dungeonInfo[i];
			DeckModel.Param deck = dungeonInfo.Deck;

			GameObject item = Instantiate(Resources.Load("UI/Prefabs/PartyFixDungeon/UI_PartyFixDungeonDeckListItemS")) as GameObject;
			item.transform.parent 			= m_panelDeckList.cachedTransform;
			item.transform.localScale		= Vector3.one;
			// Items are stacked downward 230 units apart: y is 80, -150 and -380 for i = 0, 1 and
			// 2.
			item.transform.localPosition 	= new Vector3(0, 80 - i * 230, 0);
	
			UI_PartyFixDungeonDeckListItem itemCtrl = item.GetComponent<UI_PartyFixDungeonDeckListItem>();
			itemCtrl.Open(deck, m_CurrentData, null, this.gameObject, true, false, false);
			itemCtrl.SetTeamTitleAsset(m_dungeonDecksInfo.GetTeamAssetPath());
			itemCtrl.SetDungeonPartyInfo(dungeonInfo, null, null);
			itemCtrl.SetEnableIconTap(false);

			m_deckList.Add(itemCtrl);
		}
		Util.ClearPanelScroll(m_panelDeckList, Vector3.zero);
	}

	private void OnButton( GameObject buttonObj )
	{
		// Buttons are matched by GameObject name, so renaming a button in the prefab breaks its
		// routing, and names that match no case are ignored.
		switch ( buttonObj.name )
		{
			case "Button Back":
				Close();
				break;
			case "Button Tab (Floor Info)":
				OpenFloorTab();
				break;
			case "Button Tab (Reach Reward)":
				OpenReachTab();
				break;
			case "Button Tab (Block Info)":
				OpenBlockTab();
				break;
			case "Button Treasure":
				Singleton<NotificationManager>.I.Open(m_CurrentData.treasureLink, null);
				break;
			case "Button Tab (Party Info)":
				OpenPartyInfo();
				break;
		}
	}
}
