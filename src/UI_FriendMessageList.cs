/*
 * Builds a paged, virtualised chat list with one friend. CreateItemList handles the first page and
 * AddListItems handles later pages; each spawns a page's items off-screen, measures them after a
 * frame, stacks layout positions, places them and animates them in. m_LayoutPositions keeps a
 * position for every loaded message, and m_ItemList keeps one slot per message that may be null.
 * WatchScrollPosition starts with the first page and loops for the object's lifetime. It requests
 * the next page through m_RequestNextPageItems when the view nears the top item, and destroys or
 * recreates item objects so that only those near the view exist.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UI_FriendMessageList : MonoBehaviour
{
	[SerializeField]
	private GameObject m_ItemPrefab;
	[SerializeField]
	private GameObject m_FriendItemPrefab;

	[SerializeField]
	private UIPanel m_PanelFriendMessageList;

	public List<UI_FriendMessageListItem> m_ItemList = new List<UI_FriendMessageListItem>();

	public FriendInfo m_FriendInfo;

	public int m_Page;

	public List<List<MessageInfo>> m_MessageInfoLists = new List<List<MessageInfo>>();

	public List<Vector3> m_LayoutPositions = new List<Vector3>();

	/// <summary>
	/// A flat item index is mapped back to its page using this count, so that mapping only holds
	/// when every page before the last has exactly this many messages.
	/// </summary>
	public int m_PageItemNumMax = 10;

	private Vector3 m_ItemPosOffset = Vector3.zero;

	public int m_PageNumMax;

	/// <summary>
	/// This holds the page index last requested and stops the same page from being requested again
	/// while it loads.
	/// </summary>
	private int m_LoadingPageIndex = -1;

	public Action<UI_FriendMessageList, int> m_RequestNextPageItems;

	public void CreateItemList(MessageModel messageModel, FriendInfo friendInfo, int page)
	{
		StartCoroutine(CreateItemListImpl(messageModel, friendInfo, page));
	}

	private IEnumerator CreateItemListImpl(MessageModel messageModel, FriendInfo friendInfo, int page)
	{
		m_FriendInfo = friendInfo;
		m_Page = page;
		m_PageNumMax = messageModel.result.pageNumMax;

		// 行間
		m_ItemPosOffset = Vector3.down * (float)m_PanelFriendMessageList.GetViewSize ().y / 2f + Vector3.down*60;

		List<MessageInfo> messageInfoList = messageModel.result.messageInfoList;

		List<UI_FriendMessageListItem> newItems = new List<UI_FriendMessageListItem>();

		for (int i = 0; i < messageInfoList.Count; i++)
		{
			//見えない位置にアイテム生成.
			MessageInfo messageInfo = messageInfoList[i];

			UI_FriendMessageListItem item = CreateItem(messageInfo);

			item.transform.parent = this.transform;
			// Items start 5000 units to the right, off-screen, until their layout is computed.
			item.transform.localPosition = Vector3.right * 5000;
			item.transform.localScale = Vector3.one;

			newItems.Add(item);
		}

		// Heights are read only after the new items have passed through a frame's end.
		yield return new WaitForEndOfFrame();

		// Positions must be appended before the items join m_ItemList, because ResetLayout reads
		// m_LayoutPositions at the same index as m_ItemList.
		OnCompleteInitMessage(newItems);

		for (int i = 0; i < newItems.Count; i++)
		{
			m_ItemList.Add(newItems[i]);
		}

		ResetLayout();

		for (int i = 0; i < newItems.Count; i++)
		{
			// The stagger index restarts at 0 for each page, so every page animates from zero
			// delay.
			newItems[i].OpenTween(i);
		}

		// The message list is added last, so m_MessageInfoLists.Count equals the number of pages
		// whose items are fully placed.
		m_MessageInfoLists.Add(messageInfoList);

		StartCoroutine(WatchScrollPosition());
	}

	public void AddListItems(MessageModel messageModel, int page)
	{
		// Only the page right after those already stored is accepted, and any other response is
		// dropped. For example, with pages 0 and 1 stored, only page 2 passes.
		if (page != m_MessageInfoLists.Count)
		{
			return;
		}

		StartCoroutine(AddListItemsImpl(messageModel, page));
	}

	private IEnumerator AddListItemsImpl(MessageModel messageModel, int page)
	{
		//リストアップデート
		List<MessageInfo> messageInfoList = messageModel.result.messageInfoList;

		List<UI_FriendMessageListItem> newItems = new List<UI_FriendMessageListItem>();

		for (int i = 0; i < messageInfoList.Count; i++)
		{
			//見えない位置にアイテム生成.
			MessageInfo messgeInfo = messageInfoList[i];

			UI_FriendMessageListItem item = CreateItem(messgeInfo);
			
			item.transform.parent = this.transform;
			item.transform.localPosition = Vector3.right * 5000;
			item.transform.localScale = Vector3.one;
			newItems.Add(item);
		}

		yield return new WaitForEndOfFrame();

		OnCompleteInitMessage(newItems);

		for (int i = 0; i < newItems.Count; i++)
		{
			m_ItemList.Add(newItems[i]);
		}

		ResetLayout();

		for( int i=0; i < newItems.Count; i++ ){
			newItems[i].OpenTween(i);
		}
			
		m_MessageInfoLists.Add(messageInfoList);
	}

	private UI_FriendMessageListItem CreateItem(MessageInfo messageInfo)
	{
		GameObject itemPrefab;
		UnitModel.Param unit;
		bool isSpoileCard = false;

		//チャットの持ち主がフレンドの場合
		if (messageInfo.userId == m_FriendInfo.userInfo.id)
		{
			itemPrefab = m_FriendItemPrefab;
			unit = m_FriendInfo.Unit;
			isSpoileCard = m_FriendInfo.IsSpoileCard;
		}
		//チャットの持ち主が自分の場合
		else
		{
			itemPrefab = m_ItemPrefab;
			unit = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandLeaderUnit;
		}
		
		GameObject itemObject = (GameObject)Instantiate (itemPrefab);
		UI_FriendMessageListItem item = itemObject.GetComponent<UI_FriendMessageListItem>();
		item.CreateItem(messageInfo, unit, isSpoileCard);
	
		return item;
	}

	private void OnCompleteInitMessage(List<UI_FriendMessageListItem> newItems)
	{
		// Each new position is the previous one raised by 30 plus the balloon height, so positions
		// grow upward with index. For example, a previous y of -330 and a balloon of 80 give -220.
		Vector3 lastLayoutPos = m_ItemPosOffset;

		if (m_LayoutPositions.Count > 0)
		{
			lastLayoutPos = m_LayoutPositions[m_LayoutPositions.Count -1];
		}

		for(int i = 0; i < newItems.Count; i++)
		{
			UI_FriendMessageListItem item = newItems[i];
			
			lastLayoutPos = lastLayoutPos + Vector3.up * (30f+item.GetBalloonHeight());
			m_LayoutPositions.Add(lastLayoutPos);
			item.ResizeCollider();
		}
	}

	private void ResetLayout()
	{
		for (int i = 0; i < m_ItemList.Count; i++)
		{
			UI_FriendMessageListItem item = m_ItemList[i];
			if (item == null)
			{
				continue;
			}
			// Null slots are items destroyed by scrolling, and their positions stay reserved in
			// m_LayoutPositions.
			item.transform.localPosition = m_LayoutPositions[i];
		}
	}

	private IEnumerator WatchScrollPosition()
	{
		while(true)
		{
			// The check runs once every five frames.
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();

			float panelHeight = m_PanelFriendMessageList.GetViewSize().y;

			Vector3 tableLocalPos = this.transform.localPosition;
			float scrollY = tableLocalPos.y;

			if (m_LayoutPositions.Count == 0)
			{
				continue;
			}
			//今の見ている場所を更新.

			float viewportY = -scrollY + panelHeight / 2;
						
			int loadedPageCount = m_MessageInfoLists.Count;
			Vector3 topItemPosition = m_LayoutPositions[m_LayoutPositions.Count-1];
			// The next page is requested when the view comes within 130 units of the topmost item,
			// that page has not yet been requested, and more pages exist. For example, with 2
			// pages loaded, m_PageNumMax 5 and m_LoadingPageIndex 1, this requests page 2 and sets
			// the index to 2. Later passes then skip until page 2 is stored.
			if (viewportY > topItemPosition.y-130 && 
			    m_LoadingPageIndex < loadedPageCount && 
			    loadedPageCount < m_PageNumMax)
			{
				m_LoadingPageIndex = loadedPageCount;
				
				if (m_RequestNextPageItems != null)
				{
					m_RequestNextPageItems (this, m_LoadingPageIndex);
				}
			}

			// スクロール位置上下2000の範囲を見る
			float topLimitY = viewportY + 2000;
			// Items are kept from 2000 above the viewport line down to 2000 below it plus the
			// panel height.
			float bottomLimitY = viewportY - (panelHeight+2000);

			int index = 0;
			
			// Positions rise with index, so one index walks three contiguous bands in turn: below
			// the window, inside it, and above it.
			while(index < m_ItemList.Count && m_LayoutPositions[index].y < bottomLimitY)
			{
				if (m_ItemList[index] != null)
				{
					Destroy(m_ItemList[index].gameObject);
					m_ItemList[index] = null;
				}
				index++;
			}
			
			while(index < m_ItemList.Count && m_LayoutPositions[index].y < topLimitY)
			{
				bool resetFlag = false;
				
				if (m_ItemList[index] == null)
				{
					// A destroyed slot is rebuilt by mapping its flat index back to a page. For
					// example, with 10 per page, index 23 is page 2, entry 3.
					int listIndex = index/m_PageItemNumMax;
					int infoIndex = index%m_PageItemNumMax;
					
					if (listIndex < m_MessageInfoLists.Count
					    && infoIndex < m_MessageInfoLists[listIndex].Count)
					{
						MessageInfo messageInfo = m_MessageInfoLists[listIndex][infoIndex];
						
						UI_FriendMessageListItem messageListItem = CreateItem(messageInfo);
						
						messageListItem.transform.parent = this.transform;
						// The recreated item spawns off-screen and ResetLayout moves it to its
						// stored position. Its height is not measured again.
						messageListItem.transform.localPosition = Vector3.right * 5000;
						messageListItem.transform.localScale = Vector3.one;
						
						m_ItemList[index] = messageListItem;
						resetFlag = true;
					}
				}
				
				if (resetFlag)
				{
					ResetLayout();
				}
				index++;
			}
			
			// Items above the window are destroyed as well.
			while(index < m_ItemList.Count)
			{
				if (m_ItemList[index] != null)
				{
					Destroy(m_ItemList[index].gameObject);
					m_ItemList[index] = null;
				}
				index++;
			}
		}
	}
}
