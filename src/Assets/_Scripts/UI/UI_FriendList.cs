/*
 * Shows friend entries as a paged, scroll-recycled list in one of five display modes, building
 * item objects from a prefab, stacking them at fixed vertical steps and sliding them in.
 * CreateFriendList takes the first page and starts WatchScrollPosition. That coroutine polls the
 * scroll offset, asks the owner for the next page through m_RequestNextPageItems, and moves
 * off-screen items into a pool and back. m_FriendInfoList and m_ItemList share indexes: entry i's
 * data is m_FriendInfoList[i], and its object is m_ItemList[i], or null while pooled. Follow
 * buttons send server requests and refresh the item on success, with error or retry dialogs
 * otherwise.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UI_FriendList : MonoBehaviour
{
	public enum DispType
	{
		FOLLOW,
		FOLLOWER,
		SEARCH_BY_LEVEL,
		SEARCH_BY_NAME,
		MESSAGE
	}

	/// <summary>
	/// Data for every appended entry in display order; slots are never nulled, and AppendList also
	/// uses it to skip entries whose userInfo.id is already listed.
	/// </summary>
	private	List<FriendInfo> m_FriendInfoList	= new List<FriendInfo>();

	/// <summary>
	/// One slot per entry, kept the same length as m_FriendInfoList; the scroll watcher sets a slot
	/// to null when it pools that item.
	/// </summary>
	public	List<UI_FriendListItem>	m_ItemList	= new List<UI_FriendListItem>();
	/// <summary>
	/// Deactivated items waiting for reuse; they stay parented under this list until reused or
	/// destroyed.
	/// </summary>
	public	List<UI_FriendListItem>	m_ItemPool	= new List<UI_FriendListItem>();

	[SerializeField]
	private Vector3		m_ItemPosOffset			= Vector3.zero;
	/// <summary>
	/// Not serialized, so each index is always 160 units lower: index 3 sits at m_ItemPosOffset +
	/// (0, -480, 0).
	/// </summary>
	private Vector3		m_ItemPosMargin			= Vector3.down * 160f;

	[SerializeField]
	private UIPanel		m_PanelFriendList		= null;
	[SerializeField]
	private UILabel		m_LabelNoFriend			= null;

	/// <summary>
	/// Page total reported by the server; AddListItems sets it to -1 on a stale or empty page, and
	/// then the watcher's "loaded &lt; max" test can never pass, so paging stops.
	/// </summary>
	public int			m_PageNumMax			= 0;

	[SerializeField]
	private GameObject	m_ItemPrefab			= null;
	[SerializeField]
	private GameObject	m_ItemSearchPrefab		= null;

	public DispType		m_DispType				= DispType.FOLLOW;

	/// <summary>
	/// Index of the last page requested, -1 before any request; the watcher requests again only
	/// after m_LoadedPageCount has moved past it.
	/// </summary>
	public int			m_LoadingPageIndex		= -1;
	/// <summary>
	/// Pages accepted so far, which is also the index of the page AddListItems will accept next.
	/// </summary>
	private int			m_LoadedPageCount		= 0;

	public Action<FriendInfo, int, bool>	m_OpenMessageDetailPage		= null;
	public Action<FriendInfo>				m_OpenFriendDetailDialog	= null;
	/// <summary>
	/// Receives this list and the page index to load; AddListItems keeps the reply only if its page
	/// matches m_LoadedPageCount.
	/// </summary>
	public Action<UI_FriendList, int>		m_RequestNextPageItems		= null;

	public Action							m_FollowSuccess				= null;
	public Action							m_UnfollowSuccess			= null;
	public Action							m_DeleteFollowSuccess		= null;

	//--------------------------------
	public void OnDestroy()
	{
		// Items are parented under this object, so live and pooled ones are destroyed explicitly,
		// skipping slots the watcher has nulled.
		m_ItemList.ForEach(x =>
		{
			if (x != null)
			{
				GameObject.Destroy(x.gameObject);
			}
		});
		m_ItemList.Clear();

		m_ItemPool.ForEach(x =>
		{
			if (x != null)
			{
				GameObject.Destroy(x.gameObject);
			}
		});
		m_ItemPool.Clear();
	}
	//--------------------------------
	public void CreateFriendList(FriendModel friendModel, DispType dispType)
	{
		m_PageNumMax = friendModel.result.pageNumMax;
		m_DispType = dispType;

		// ページのカウントを進める.
		AddLoadedPageCount();

		// The first page counts as page 0, so after this call m_LoadedPageCount is 1 and the
		// watcher's first request is for page 1.
		List<FriendInfo> data = friendModel.result.friendInfoList;

		// リストがない時の表示.
		m_LabelNoFriend.gameObject.SetActive(true);
		m_LabelNoFriend.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.FRIEND_INPUT_NAME_TO_FIND);

		// The label stays hidden whenever the page has entries; for an empty page each mode sets
		// its own text, and the default case keeps the search prompt set above.
		m_LabelNoFriend.gameObject.SetActive(false);
		if (0 < data.Count)
		{
			AppendList(data);
		}
		else
		{
			m_LabelNoFriend.gameObject.SetActive(true);
			switch (m_DispType)
			{
				case DispType.FOLLOW:
					m_LabelNoFriend.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.FRIEND_HAVE_NO_FOLLOW);
					break;

				case DispType.FOLLOWER:
					m_LabelNoFriend.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.FRIEND_HAVE_NO_FOLLOWER);
					break;

				case DispType.SEARCH_BY_NAME:
				case DispType.SEARCH_BY_LEVEL:
					m_LabelNoFriend.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.FRIEND_NOT_FOUND);
					break;

				case DispType.MESSAGE:
					m_LabelNoFriend.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.FRIEND_HAVE_NO_FRIEND);
					m_LabelNoFriend.text += "\n\n" + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.FRIEND_HAVE_NO_FRIEND_DESC);
					break;

				default:
					break;
			}
		}

		// Started by name so OnEnable can stop and restart it by the same string.
		StartCoroutine("WatchScrollPosition");
	}
	public void OnEnable()
	{
		// Unity stops coroutines when the object is deactivated; only MESSAGE mode restarts the
		// watcher, stopping it first so two copies never run.
		if (m_DispType == DispType.MESSAGE)
		{
			StopCoroutine("WatchScrollPosition");
			StartCoroutine("WatchScrollPosition");
		}
	}
	//--------------------------------
	public void AddListItems(FriendModel friendModel, int page)
	{
		// Example: after the first page the count is 1 and page 1 is requested; a reply for page 1
		// is appended and the count becomes 2, while a reply labelled 0 or 2 ends paging.
		if (page != m_LoadedPageCount)
		{
			m_PageNumMax = -1;
			return;
		}

		if (friendModel.result.friendInfoList.Count <= 0)
		{
			m_PageNumMax = -1;
			return;
		}

		// ページのカウントを進める.
		AddLoadedPageCount();

		AppendList(friendModel.result.friendInfoList);
	}
	//--------------------------------
	private void AppendList(List<FriendInfo> friendInfoList)
	{
		// New rows continue below existing ones; skipped duplicates take no index, so positions
		// stay contiguous, and the tween delay restarts at 0 for each batch.
		int startIndex = m_ItemList.Count;
		int appendedItemCount = 0;
		for (int i = 0; i < friendInfoList.Count; i++)
		{
			FriendInfo friendInfo = friendInfoList[i];
			// Linear search over all entries so far, so appending m entries to n costs about n·m
			// id comparisons.
			if (m_FriendInfoList.Exists((x) => x.userInfo.id == friendInfo.userInfo.id))
			{
				continue;
			}

			UI_FriendListItem item = CreateItem(friendInfo);
			PositionItem(item, startIndex + appendedItemCount);
			PlayItemTween(item, appendedItemCount);	// みんなが一斉に動かないように遅延を設ける
			m_ItemList.Add(item);
			m_FriendInfoList.Add(friendInfo);
			appendedItemCount++;
		}
	}
	//--------------------------------
	private void AddLoadedPageCount()
	{
		m_LoadedPageCount++;
	}
	//--------------------------------
	// リストから非表示になったときにプールに退避する.
	private	void StashItem(UI_FriendListItem friendListItem)
	{
		if (friendListItem == null)
		{
			return;
		}

		// Reset through DisposeItemParts and deactivated; the watcher nulls the list slot itself.
		m_ItemPool.Add(friendListItem);
		friendListItem.DisposeItemParts();
		friendListItem.gameObject.SetActive(false);
	}
	//--------------------------------
	// プールからリストに表示するために取り出す.
	private	UI_FriendListItem DeStashItem(FriendInfo friendInfo)
	{
		// プールに存在しない.
		if (m_ItemPool.Count <= 0)
		{
			return (null);
		}

		// プールからリストアイテムを取り出す.
		UI_FriendListItem item = m_ItemPool[m_ItemPool.Count - 1];
		// Takes the most recently pooled item; the watcher calls this only when the pool is
		// non-empty.
		if (null != item) 
		{
			m_ItemPool.Remove(item);
		}
		
		// リストアイテムを表示状態にして、リストに追加する.
		item.gameObject.SetActive(true);

		// 設定を入れ替える.
		SetupFriendListItem(ref item, friendInfo);
		
		// 取り出したリストアイテムを返す.
		return (item);
	}
	//--------------------------------
	// 各状態のResource地を取得する.
	private GameObject GetItemPrefab()
	{
		// Both search modes use the search prefab; every other mode, including unknown values,
		// uses m_ItemPrefab.
		GameObject prefab = m_ItemPrefab;
		switch (m_DispType)
		{
			case DispType.FOLLOW:
				prefab = m_ItemPrefab;
				break;

			case DispType.FOLLOWER:
				prefab = m_ItemPrefab;
				break;

			case DispType.SEARCH_BY_LEVEL:
				prefab = m_ItemSearchPrefab;
				break;

			case DispType.SEARCH_BY_NAME:
				prefab = m_ItemSearchPrefab;
				break;

			case DispType.MESSAGE:
				prefab = m_ItemPrefab;
				break;

			default:
				break;
		}

		return (prefab);
	}
	//--------------------------------
	// 各状態のDispTypeに変換する.
	private UI_FriendListItem.DispType GetItemDispType()
	{
		// Same mapping as the list's mode, except both search modes collapse to the item's single
		// SEARCH mode.
		UI_FriendListItem.DispType dispType = UI_FriendListItem.DispType.FOLLOW;
		switch (m_DispType)
		{
			case DispType.FOLLOW:
				dispType = UI_FriendListItem.DispType.FOLLOW;
				break;

			case DispType.FOLLOWER:
				dispType = UI_FriendListItem.DispType.FOLLOWER;
				break;

			case DispType.SEARCH_BY_LEVEL:
				dispType = UI_FriendListItem.DispType.SEARCH;
				break;

			case DispType.SEARCH_BY_NAME:
				dispType = UI_FriendListItem.DispType.SEARCH;
				break;

			case DispType.MESSAGE:
				dispType = UI_FriendListItem.DispType.MESSAGE;
				break;

			default:
				break;
		}

		return (dispType);
	}
	//--------------------------------
	public void ChangeInfoType()
	{
		if (null == m_ItemList)
		{
			return;
		}

		// Only live items are told to change page; pooled slots are null and get fresh setup when
		// reused.
		m_ItemList.ForEach(x =>
		{
			if (x != null)
			{
				x.ChangePage();
			}
		});
	}
	//--------------------------------
	// リストアイテムに値を設定していく.
	private void SetupFriendListItem(ref UI_FriendListItem friendListItem, FriendInfo friendInfo)
	{
		if (null == friendListItem)
		{
			return;
		}

		// Callbacks are reassigned on every setup because pooled items are reused for different
		// entries; the background handler captures the friendInfo passed here.
		UI_FriendListItem.DispType	dispType	= GetItemDispType();
		switch (m_DispType)
		{
			case DispType.FOLLOW:
			case DispType.FOLLOWER:
			case DispType.SEARCH_BY_LEVEL:
			case DispType.SEARCH_BY_NAME:
				friendListItem.m_OnButton = ExecFollow;
				friendListItem.m_OnButtonBG = item =>
				{
					if (m_OpenFriendDetailDialog != null)
					{
						m_OpenFriendDetailDialog(friendInfo);
					}
				};
				break;

			case DispType.MESSAGE:
				friendListItem.m_OnButtonBG = item =>
				{
					if (m_OpenMessageDetailPage != null)
					{
						// Uses the data currently on the item rather than the captured argument,
						// passing 0 and true as fixed arguments.
						m_OpenMessageDetailPage(item.m_FriendInfo, 0, true);
					}
				};
				break;
		}

		FriendListItemSetupInfo info = new FriendListItemSetupInfo(friendInfo, dispType);
		friendListItem.Setup(info, null);
	}
	//--------------------------------
	// 新規にリストアイテムを作成する.
	private UI_FriendListItem CreateItem(FriendInfo friendInfo)
	{
		GameObject prefab = GetItemPrefab();
		GameObject obj = GameObject.Instantiate(prefab) as GameObject;

		UI_FriendListItem item = obj.GetComponent<UI_FriendListItem>();
		// Assigning transform.parent keeps the world scale, so local scale is reset to 1 after
		// reparenting.
		item.transform.parent = transform;
		item.transform.localScale = Vector3.one;

		// 値設定
		SetupFriendListItem(ref item, friendInfo);

		return (item);
	}
	//--------------------------------
	private void PositionItem(UI_FriendListItem item, int index)
	{
		item.transform.localPosition = GetItemPositionForIndex(index);
	}
	//--------------------------------
	private Vector3 GetItemPositionForIndex(int index)
	{
		// Example with a zero offset: index 2 gives y = -320, and the slot after 20 items is at y
		// = -3200.
		return m_ItemPosOffset + m_ItemPosMargin * index;
	}
	//--------------------------------
	private void PlayItemTween(UI_FriendListItem item, int delayIndex)
	{
		float duration = 0.5f;
		float delay = 0.05f * delayIndex;
		// MoveFrom starts 800 units to the right and slides back to the placed position in 0.5 s;
		// a batch's fifth item (delayIndex 4) waits 0.2 s.
		Vector3 fromPosition = item.transform.localPosition + Vector3.right * 800;
		iTween.MoveFrom(item.gameObject, iTween.Hash("position", fromPosition, "time", duration, "delay", delay, "islocal", true));
	}
	//--------------------------------
	private System.Collections.IEnumerator WatchScrollPosition()
	{
		while (true)
		{
			// Five end-of-frame waits, so each pass runs about once every five frames.
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();

			// viewportの可視領域を計算する.
			float panelHeight = m_PanelFriendList.GetViewSize().y;
			Vector3 position = transform.localPosition;
			float scrollY = position.y;
			// Scrolling moves this transform up, so -scrollY is the scrolled distance; with
			// scrollY 1000 and panel height 800, the visible bottom in list space is -1400.
			float viewportY = -scrollY - panelHeight / 2;

			// もっと見るボタンが見える位置に来たら、次のページを読み込む.
			Vector3 bottomItemPosition = GetItemPositionForIndex(m_ItemList.Count);
			int loadedPageCount = m_LoadedPageCount;
			// Fires when the visible bottom is within 130 units above the empty slot after the
			// last item (below -3070 for 20 items), no request is pending for the next page, and
			// pages remain.
			if ((viewportY < (bottomItemPosition.y + 130f))
			 && (m_LoadingPageIndex < loadedPageCount)
			 && (loadedPageCount < m_PageNumMax))
			{
				// Recording the page blocks repeat requests until AddListItems advances
				// m_LoadedPageCount.
				m_LoadingPageIndex = loadedPageCount;
				if (m_RequestNextPageItems != null)
				{
					m_RequestNextPageItems(this, m_LoadingPageIndex);
				}
			}

			// 上部の範囲外にあるものはプールに退避する.
			float topLimitY = viewportY + panelHeight + 2000f;
			float bottomLimitY = viewportY - 2000f;
			int i = 0;
			for (; i < m_ItemList.Count; i++)
			{
				// リスト上部の境界に来たならそこで終わり.
				Vector3 itemPos = m_ItemPosOffset + m_ItemPosMargin * i;
				// Index 0 is highest and y falls with index, so the first item at or below the top
				// limit ends the pooling pass.
				if (itemPos.y <= topLimitY)
				{
					break;
				}

				// リストアイテムが存在しないならスルー.
				if (null == m_ItemList[i])
				{
					continue;
				}
				
				// プール退避
				StashItem(m_ItemList[i]);
				m_ItemList[i] = null;
			}

			for (; i < m_ItemList.Count; i++)
			{
				// リスト下部の境界に来たならそれ以上の演算は不要.
				Vector3 itemPos = m_ItemPosOffset + m_ItemPosMargin * i;
				// Items from here to the bottom limit are in the window; missing ones are refilled
				// from the pool or newly created, placed without a tween.
				if (itemPos.y <= bottomLimitY)
				{
					break;
				}

				// リストに表示するべきアイテムが存在するときはプールから取り出してくる.
				if ((m_ItemList[i] == null) && (i < m_FriendInfoList.Count))
				{
					FriendInfo	friendInfo	= m_FriendInfoList[i];
					
					// プールからリスト表示へ格上げするアイテムを取り出す.
					UI_FriendListItem friendListItem = null;
					if (0 < m_ItemPool.Count)
					{
						friendListItem = DeStashItem(friendInfo);
					}
					// なければ新規に作る.
					else
					{
						friendListItem = CreateItem(friendInfo);
					}
					
					// 位置リセットしてリストにセットする.
					PositionItem(friendListItem, i);
					m_ItemList[i] = friendListItem;
				}
			}

			// 残っているものは全部プールに戻す.
			for (;i < m_ItemList.Count;i++)
			{
				// リストアイテムが存在しないならスルー.
				if (null == m_ItemList[i])
				{
					continue;
				}
				
				// プール退避
				StashItem(m_ItemList[i]);
				// Everything past the bottom limit is pooled, and its null slot lets the middle
				// loop refill it when scrolled back.
				m_ItemList[i] = null;
			}
		}
	}
	//--------------------------------
	public void UpdateAllItems()
	{
		// Only live items refresh; pooled ones are rebuilt through SetupFriendListItem when
		// reused.
		for (int i = 0;i < m_ItemList.Count;i++)
		{
			UI_FriendListItem item = m_ItemList[i];
			if (item != null)
			{
				item.UpdateView();
			}
		}
	}
	//--------------------------------
	public void UpdateItem(FriendInfo info)
	{
		// 指定されたデータと一致するものを探して更新する.
		UI_FriendListItem item = m_ItemList.Find((it) => it != null ? (object)it.m_FriendInfo == (object)info : false);
		if (item != null)
		{
			item.UpdateView();
		}
	}
	//--------------------------------
	private void ExecFollow(UI_FriendListItem item)
	{
		// Blocks other input until the request ends; the block is lifted on success or after the
		// OK dialog for the follow-limit errors.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		
		var param = new FriendFollowSendParam();
		param.friendUserId = item.m_FriendInfo.userInfo.id;
		Singleton<NetworkManager>.I.Request<FriendFollowSendParam, FriendFollowModel>(FriendFollowModel.URL, param, delegate (FriendFollowModel ret)
		{
			App.Network.Error error = ret.Error;
			if ((error == App.Network.Error.ERR_FRIEND_FOLLOW_MAX) ||
				(error == App.Network.Error.ERR_FRIEND_FOLLOWER_MAX))
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, delegate(Dialog.Result res){
					
					// 押せなくなったフォローボタンをもとに戻す.
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					item.m_Button.isEnabled = true;
				});
				return;
			}
			
			// リトライ.
			if (error != App.Network.Error.None)
			{
				// Yes resends the same request through a recursive call; No leaves for the Fatal
				// scene.
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate(Dialog.Result sel) {
					if (sel == Dialog.Result.Yes)
					{
						ExecFollow(item);
					}
					else
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				return;
			}

			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

			// Changes the shared FriendInfo, so the same object in m_FriendInfoList also reflects
			// the follow.
			item.m_FriendInfo.following = true;
			
			// ボタンの表示更新
			item.UpdateView();
			
			if (m_FollowSuccess != null)
			{
				m_FollowSuccess();
			}
		}, string.Empty);
	}

	// アンフォローの実行、リトライ
	private void ExecUnfollow(UI_FriendListItem item)
	{
		// Same blocking pattern as ExecFollow; the DB error shows an OK dialog and leaves the
		// following flag unchanged.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		
		var param = new FriendUnfollowSendParam();
		param.friendUserId = item.m_FriendInfo.userInfo.id;
		Singleton<NetworkManager>.I.Request<FriendUnfollowSendParam, FriendUnfollowModel>(FriendUnfollowModel.URL, param, delegate (FriendUnfollowModel ret)
		{
			switch (ret.Error)
			{
				case App.Network.Error.None:
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					
					item.m_FriendInfo.following = false;
					
					// ボタンの表示更新
					item.UpdateView();
					
					if (m_UnfollowSuccess != null)
					{
						m_UnfollowSuccess();
					}
					break;
				case App.Network.Error.ERR_FRIEND_UNFOLLOW_SET_DB_ERROR:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, delegate(Dialog.Result res){ Singleton<UIManager>.I.CommonUI.FrontalCollider = false; });
					break;
				default:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate(Dialog.Result sel) {
						if (sel == Dialog.Result.Yes)
						{
							ExecUnfollow(item);
						}
						else
						{
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
					break;
			}
		}, string.Empty);
	}

	// フォロワー削除の実行、リトライ
	private void ExecDeleteFollow(UI_FriendListItem item)
	{
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		
		var param = new FriendUnfollowSendParam();
		param.friendUserId = item.m_FriendInfo.userInfo.id;
		// Reuses the unfollow request parameters but posts to the delete-follower endpoint;
		// success clears follower rather than following.
		Singleton<NetworkManager>.I.Request<FriendUnfollowSendParam, FriendDeleteFollowModel>(FriendDeleteFollowModel.URL, param, delegate (FriendDeleteFollowModel ret)
		{
			switch (ret.Error)
			{
				case App.Network.Error.None:
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					
					item.m_FriendInfo.follower = false;
					
					// ボタンの表示更新
					item.UpdateView();
					
					if (m_DeleteFollowSuccess != null)
					{
						m_DeleteFollowSuccess();
					}
					break;
				case App.Network.Error.ERR_FRIEND_UNFOLLOW_SET_DB_ERROR:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, delegate(Dialog.Result res){ Singleton<UIManager>.I.CommonUI.FrontalCollider = false; });
					break;
				default:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate(Dialog.Result sel) {
						if (sel == Dialog.Result.Yes)
						{
							ExecDeleteFollow(item);
						}
						else
						{
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
					break;
			}
		}, string.Empty);
	}

	// 個体毎のタイミングを設定したItween
	private void MoveItween(GameObject obj, int num)
	{
		// Moves to local x 0, y = num × -200 with easeInQuad; num 3 lands at y -600 after a 0.15 s
		// delay.
		iTween.MoveTo(obj, iTween.Hash("x", 0, "y", num * -200, "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.easeInQuad, "delay", num * 0.05f));
	}

	// アイテムではなくフレンドリストマネージャーを操作する
	private void ButtonSetup(GameObject button, GameObject callBackObjSet)
	{
		// Points the button's UIButtonMessage at the given object so a click calls its OnClick.
		UIButtonMessage script = button.GetComponentInChildren<UIButtonMessage>();
							
		script.target = callBackObjSet;
		script.functionName = "OnClick";
	}
}

/// <summary>
/// Bundles an entry's data with the item display mode handed to UI_FriendListItem.Setup.
/// </summary>
public class FriendListItemSetupInfo : IFriendListItemSetupInfo
{
	public FriendInfo							FriendInfo;
	public UI_FriendListItem.DispType			DispType;

	public FriendListItemSetupInfo(FriendInfo friendInfo, UI_FriendListItem.DispType dispType)
	{
		FriendInfo	= friendInfo;
		DispType	= dispType;
	}
}
