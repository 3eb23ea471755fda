/*
 * Shows a paged, scrolling list of friends loaded from the server, and reports the chosen friend,
 * or a cancel, through the callback given to Open. Open requests page 0, and the response builds
 * the first rows and starts a coroutine. Every five frames that coroutine requests the next page
 * when the view nears the end of the list, and moves rows far outside the view into a pool.
 * m_ItemList keeps one slot per friend in list order, holding null for pooled rows, and
 * m_FriendInfoLists keeps the data each slot is rebuilt from. Closing or choosing a row fires the
 * callback once and destroys every row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class TravelListMenu : MonoBehaviour
{
	[SerializeField]
	private GameObject frameObject;
	[SerializeField]
	private GameObject itemPrefab;
	[SerializeField]
	private UIPanel m_PanelFriendList;
	[SerializeField]
	private UILabel m_LabelNoFriend;

	/// <summary>
	/// Set by Open and cleared after its first call, so closing or selecting reports at most once
	/// per Open.
	/// </summary>
	private Action<bool, FriendInfo> completeCallback;

	/// <summary>
	/// One entry per loaded page, in page order. Slot i reads page i / m_PageItemNumMax, entry i %
	/// m_PageItemNumMax, so each page before the last must hold exactly m_PageItemNumMax friends.
	/// </summary>
	public List<List<FriendInfo>> m_FriendInfoLists = new List<List<FriendInfo>>();

	/// <summary>
	/// One slot per friend row in display order; a null slot means the row was stashed while its
	/// data stays in m_FriendInfoLists.
	/// </summary>
	public List<TravelListItem> m_ItemList = new List<TravelListItem>();
	public List<TravelListItem> m_ItemPool = new List<TravelListItem>();

	public int m_PageItemNumMax = 10;
	/// <summary>
	/// Page count reported by the server; set to -1 when a page arrives out of order or empty,
	/// which stops further page requests.
	/// </summary>
	public int m_PageNumMax = 0;

	// アイテムリストのビューポート内の通常アイテム位置のオフセット
	private Vector3 m_ItemPosOffset = Vector3.zero;
	// アイテム同士の距離
	private Vector3 m_ItemPosMargin = Vector3.down * 160;

	/// <summary>
	/// Page last requested by scrolling; while it equals the loaded page count, that page is in
	/// flight and WatchScrollPosition will not request it again.
	/// </summary>
	public int m_LoadingPageIndex = -1;

	//--------------------------------------------------------------------------

	/// <summary>
	/// ウィンドウを開く
	/// </summary>
	public void Open(System.Action<bool, FriendInfo> onComplete)
	{
		// Stops any running open tween and collapses the frame vertically so that SetupFriendList
		// can scale it back in.
		iTween.StopByName(this.frameObject.gameObject, "open");
		this.frameObject.transform.localScale = new Vector3(1f, 0f);

		this.completeCallback = onComplete;

		this.gameObject.SetActive( true );
		this.LoadFriendList(0);
	}

	/// <summary>
	/// フレンドリスト取得
	/// </summary>
	/// <param name="pageNo"></param>
	private void LoadFriendList(int pageNo)
	{
		this.StartCoroutine(this.RequestFriendList(pageNo));
	}

	/// <summary>
	/// フレンドリストAPI
	/// </summary>
	/// <param name="pageNo"></param>
	/// <returns></returns>
	private IEnumerator RequestFriendList(int pageNo)
	{
		// Input stays regulated while the request runs and is released first in the response
		// handler, before any error handling.
		Singleton<TownManager>.I.InRegulateUI();

		TownFriendModel.RequestFriendList requestData = new TownFriendModel.RequestFriendList();
		requestData.page = pageNo;

		yield return StartCoroutine(
			Singleton<NetworkManager>.I.RequestCoroutine<TownFriendModel.RequestFriendList, TownFriendModel>(
			TownFriendModel.RequestFriendList.path,
			requestData,
			(TownFriendModel ret) =>
			{
				Singleton<TownManager>.I.OutRegulateUI();

				if (ret.Error != App.Network.Error.None)
				{
					// エラー
					Singleton<UIManager>.I.CommonUI.OpenDialog(
						Dialog.Type.YesNo,
						ret.Error,
						(sel) =>
						{
							if (sel == Dialog.Result.Yes)
							{
								// Yes retries the same page; any other answer leaves for the fatal
								// scene.
								LoadFriendList(pageNo);
							}
							else
							{
								SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
							}
						});
				}
				else
				{
                    // Page 0 rebuilds the list from scratch; later pages are appended to it.
                    if (pageNo == 0)
                    {
					    this.SetupFriendList(ret);
                    }
                    else
                    {
                        this.AddListItems(ret, pageNo);
                    }
				}
			}
			)
			);
	}

	/// <summary>
	/// クリックイベント
	/// </summary>
	private void OnClickClose()
	{
		if (this.completeCallback != null)
		{
			this.completeCallback(false, null);
		}

		this.completeCallback = null;
		DestroyListItem();
		this.gameObject.SetActive( false );
	}

	/// <summary>
	/// アイテム選択
	/// </summary>
	/// <param name="item"></param>
	private void OnClickItem( TravelListItem item )
	{
		if (this.completeCallback != null)
		{
			this.completeCallback(true, item.m_FriendInfo);
		}

		this.completeCallback = null;
		DestroyListItem();
		this.gameObject.SetActive( false );
	}

	public void OnDestroy()
	{
		DestroyListItem();
	}

	/// <summary>
	/// フレンドリストの作成
	/// </summary>
	/// <param name="friendModel"></param>
	private void SetupFriendList(TownFriendModel friendModel)
	{
		// The menu may have been closed while the request was in flight, and the response is then
		// dropped.
		if ( !gameObject.activeSelf ) return;

		iTween.ScaleTo(this.frameObject.gameObject, iTween.Hash("name", "open", "y", 1f, "islocal", true, "time", 0.2f, "easetype", iTween.EaseType.linear));

		// フレンドお気に入り表示フラグ
		Singleton<GlobalDataManager>.I.IsFavoriteFriendOpen = friendModel.result.IsFavoriteOpen;
        this.m_PageNumMax = friendModel.result.pageNumMax;
        m_FriendInfoLists.Clear();
        // Clears the in-flight marker so that page 1 can be requested.
        m_LoadingPageIndex = -1;
        m_FriendInfoLists.Add(friendModel.result.friendInfoList);

        // アイテムリスト最上部のみ別座標
        this.m_ItemPosOffset = Vector3.up * (400 - 148);
		this.m_LabelNoFriend.gameObject.SetActive(true);
		this.m_LabelNoFriend.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.FRIEND_HAVE_NO_FOLLOW);

		// The empty-list label is hidden here and shown again below only when page 0 has no
		// friends.
		this.m_LabelNoFriend.gameObject.SetActive(false);

		List<FriendInfo> friendList = friendModel.result.friendInfoList;
		if (0 < friendList.Count)
		{
			for (int i = 0; i < friendList.Count; i++)
			{
				FriendInfo friendInfo = friendList[i];
				TravelListItem item = this.CreateItem(friendInfo);
				item.gameObject.transform.parent	= this.m_PanelFriendList.transform;
				item.gameObject.transform.localPosition	= this.m_ItemPosOffset + m_ItemPosMargin * i;
                item.gameObject.transform.localScale = Vector3.one;
				item.m_OnButtonBG					= this.OnClickItem;

				m_ItemList.Add(item);

                this.PlayItemTween(item, i);
			}
		}
		else
		{
			this.m_LabelNoFriend.gameObject.SetActive(true);
		}

		// スクロール位置の更新を開始
		StartCoroutine( WatchScrollPosition() );
	}

	/// <summary>
	/// フレンドリストの追加
	/// </summary>
	/// <param name="friendModel"></param>
	/// <param name="page"></param>
    public void AddListItems(TownFriendModel friendModel, int page)
    {
        if (!gameObject.activeSelf) return;

        // A page is accepted only if it is the next one expected: with 2 pages loaded, only page 2
        // is added. Any other page, like an empty one, sets m_PageNumMax to -1 and ends paging.
        if (page != m_FriendInfoLists.Count)
        {
            m_PageNumMax = -1;
            return;
        }

        if (friendModel.result.friendInfoList.Count <= 0)
        {
            m_PageNumMax = -1;
            return;
        }

        m_FriendInfoLists.Add(friendModel.result.friendInfoList);
        List<FriendInfo> friendList = friendModel.result.friendInfoList;
        for (int i = 0; i < friendList.Count; i++)
        {
            FriendInfo friendInfo = friendList[i];
            TravelListItem item = this.CreateItem(friendInfo);
            item.gameObject.transform.parent = this.m_PanelFriendList.transform;
            // Rows continue the list-wide slot numbering: page 2, entry 3 with 10 per page is slot
            // 23, at y = 252 - 160 * 23 = -3428.
            item.gameObject.transform.localPosition = this.m_ItemPosOffset + m_ItemPosMargin * (m_PageItemNumMax * page + i);
            item.gameObject.transform.localScale = Vector3.one;
            item.m_OnButtonBG = this.OnClickItem;

            m_ItemList.Add(item);

            // The tween delay uses the index within the page, so each appended page animates like
            // the first.
            this.PlayItemTween(item, i);
        }

    }

	/// <summary>
	/// フレンドUISetup
	/// </summary>
	/// <param name="friendInfo"></param>
	private TravelListItem CreateItem(FriendInfo friendInfo)
	{
		// The row is instantiated without a parent; callers set its parent, position and scale.
		GameObject cell = (GameObject)Instantiate(this.itemPrefab);

		TravelListItem item = cell.GetComponent<TravelListItem>();
		this.SetupFriendListItem(ref item, friendInfo);
		return item;
	}

	/// <summary>
	/// 生成アニメーション
	/// </summary>
	/// <param name="item"></param>
	/// <param name="delayIndex"></param>
	private void PlayItemTween(TravelListItem item, int delayIndex)
	{
		float time = 0.5f;
		// Rows slide in from 800 units to the right over 0.5 s, staggered by 0.05 s, so index 4
		// starts after 0.4 s.
		float delay = 0.2f + 0.05f * delayIndex;
		Vector3 destination = item.transform.localPosition + Vector3.right * 800;
		iTween.MoveFrom(item.gameObject, iTween.Hash("position", destination, "time", time, "delay", delay, "islocal", true));
	}

	/// <summary>
	/// スクロール位置の更新を開始
	/// </summary>
	/// <returns></returns>
	private IEnumerator WatchScrollPosition()
	{
		while ( true )
		{
			// The checks below run once every five frames rather than every frame.
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();

            // viewportY below is the lower edge of the view in row coordinates, taken from the
            // panel's scroll offset and half its view height.
            float panelHeight = this.m_PanelFriendList.GetViewSize().y;
			Vector3 panelPos = this.m_PanelFriendList.transform.localPosition;
			float scrollY = panelPos.y;

			// アイテムリストのビューポートY座標
			float viewportY = (-scrollY) - (panelHeight * 0.5f);
			// アイテムリストの末端の座標
			Vector3 bottomItemPosition = m_ItemPosOffset + m_ItemPosMargin * (float)m_ItemList.Count;
            // A page is requested once the view's lower edge is within 130 of the slot after the
            // last row, no request for it is pending, and more pages exist. One page of 10 rows
            // ends at 252 - 1600 = -1348, so loading starts when viewportY drops below -1218.
            int loadedPageCount = m_FriendInfoLists.Count;
            if (viewportY < (bottomItemPosition.y + 130) && m_LoadingPageIndex < loadedPageCount && loadedPageCount < m_PageNumMax)
            {
                // Recording the page before requesting it blocks repeats until its rows arrive and
                // raise the loaded page count.
                m_LoadingPageIndex = loadedPageCount;
                this.LoadFriendList(m_LoadingPageIndex);
            }

			// ビューポートの上下に余計に表示する余白
			float topLimitY = viewportY + (panelHeight * 1) + 2000;
			float bottomLimitY = viewportY - 2000;

			// アイテムリストの先頭から順番に見ていき、ビューポートの範囲外の古い上部アイテムリストをスタック
			int i = 0;
			// Slots above the upper limit are stashed up to the first slot inside it; rows are
			// evenly spaced downward, so every later slot is lower.
			for (; i < m_ItemList.Count; ++i)
			{
				Vector3 itemPosition = m_ItemPosOffset + m_ItemPosMargin * (float)i;

				// y座標が大きいほど上にあるアイテムリストだと判定
				if (itemPosition.y > topLimitY)
				{
					// 有効なアイテムリストだったらスタック
					if (m_ItemList[i] != null)
					{
						this.StashItem(m_ItemList[i]);
						m_ItemList[i] = null;
					}
				}
				else
				{
					// ビューポートの範囲内リストが現れたらループを抜ける
					break;
				}
			}

			// ビューポートの範囲内のアイテムリストを順番に見ていく
			for (; i >= 0 && i < m_ItemList.Count; ++i)
			{
				Vector3 itemPosition = m_ItemPosOffset + m_ItemPosMargin * (float)i;

				// y座標が小さいほど下にあるアイテムリストだと判定
				if (itemPosition.y > bottomLimitY)
				{

					// An empty slot inside the band is rebuilt from its friend data, reusing a
					// pooled row when one exists; rebuilt rows get no slide-in tween.
					if ( null == m_ItemList[i] )
					{
						var listIndex = i / m_PageItemNumMax;
						var infoIndex = i % m_PageItemNumMax;
						if (listIndex < m_FriendInfoLists.Count && infoIndex < m_FriendInfoLists[listIndex].Count)
						{
							if (0 < this.m_ItemPool.Count)
							{
								var friendInfo = this.m_FriendInfoLists[listIndex][infoIndex];
								TravelListItem item = this.DeStashItem(friendInfo);
								item.gameObject.transform.parent			= m_PanelFriendList.transform;
								item.gameObject.transform.localPosition		= m_ItemPosOffset + m_ItemPosMargin * i;
                                item.gameObject.transform.localScale        = Vector3.one;
								this.m_ItemList[i]							= item;
							}
							else
							{
								var friendInfo = this.m_FriendInfoLists[listIndex][infoIndex];
								var item = CreateItem(friendInfo);
								item.gameObject.transform.parent			= m_PanelFriendList.transform;
								item.gameObject.transform.localPosition		= m_ItemPosOffset + m_ItemPosMargin * i;
                                item.gameObject.transform.localScale        = Vector3.one;
								this.m_ItemList[i] = item;
							}
						}
					}
				}
				else
				{
					// ビューポートの範囲外に出ることを確認できたら残りの下部アイテムリストをスタックしてループを抜ける
					for (; i >= 0 && i < m_ItemList.Count; ++i)
					{
						// From the first slot below the lower limit, every remaining live row is
						// stashed.
						if (m_ItemList[i] != null)
						{
							this.StashItem(m_ItemList[i]);
							m_ItemList[i] = null;
						}
					}

					break;
				}
			}
		}
	}

	/// <summary>
	/// オブジェクトを格納
	/// </summary>
	/// <param name="friendListItem"></param>
	private void StashItem(TravelListItem friendListItem)
	{
		if (null == friendListItem)
		{
			return;
		}

		// Stashed rows keep their parent under the panel but stay inactive until DeStashItem
		// reuses them.
		this.m_ItemPool.Add(friendListItem);
		friendListItem.DisposeItemParts();
		friendListItem.gameObject.SetActive(false);
	}

	/// <summary>
	/// オブジェクトを取り出す
	/// </summary>
	/// <param name="friendInfo"></param>
	/// <returns></returns>
	private TravelListItem DeStashItem(FriendInfo friendInfo)
	{
		if (0 >= this.m_ItemPool.Count)
		{
			return null;
		}

		// The pool is used last-in, first-out.
		TravelListItem item = this.m_ItemPool[this.m_ItemPool.Count - 1];
		if (null != item)
		{
			this.m_ItemPool.Remove(item);
		}

		item.gameObject.SetActive(true);
		// The reused row is refilled with the new friend's data through the same path as a freshly
		// created row.
		this.SetupFriendListItem(ref item, friendInfo);
		return item;
	}

	/// <summary>
	/// フレンドリストアイテムの設定
	/// </summary>
	/// <param name="friendListItem"></param>
	/// <param name="friendInfo"></param>
	private void SetupFriendListItem(ref TravelListItem friendListItem, FriendInfo friendInfo)
	{
		if (null == friendListItem)
		{
			return;
		}

		//---- アイテム全体作成
		friendListItem.CreateItem(friendInfo);
	}

	public void ChangeInfoType()
	{
		if (null == this.m_ItemList)
		{
			return;
		}

		// Stashed slots are null and skipped, and pooled rows are not touched.
		this.m_ItemList.ForEach((TravelListItem x) =>
		{
			if (null != x)
			{
				x.ChangeInfoType();
			}
		});
	}

	private void DestroyListItem()
	{
		// Destroys every live and pooled row and empties both lists; the page data in
		// m_FriendInfoLists remains until the next page 0 response clears it.
		foreach ( var item in m_ItemList )
		{
			if ( null != item )
			{
				Destroy( item.gameObject );
			}
		}

		m_ItemList.Clear();

		foreach ( var item in m_ItemPool )
		{
			if ( null != item )
			{
				Destroy( item.gameObject );
			}
		}

		m_ItemPool.Clear();
	}
}
