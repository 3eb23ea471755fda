/*
 * Builds, sorts and animates the scrolling building list of a town shop popup.
 * CreateShopBuildingList destroys the old rows, then builds rows in one of two ways: for Storage,
 * from the player's kept buildings (filtered, merged by id and level, then sorted by the saved
 * settings); for other categories, from the given master params of the matching building category.
 * Open shows the object, prepares the filter UI and starts OpenImp, which slides the rows in from
 * the right with staggered delays. The filter close callback writes the chosen sort and filter
 * settings into global save data and config, then rebuilds and re-animates the list. Category,
 * notify callback and caller are stored at the end of each build so that later rebuilds can reuse
 * them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public class ShopBuildingList : MonoBehaviour
{
	// シーン上にインスペクターで設定
	[SerializeField]
	protected GameObject listItemPrefab;
	[SerializeField]
	protected UIPanel listPanel;						// 画面の枠
	[SerializeField]
	protected int listItemHeight;						// リストの項目の高さ
	[SerializeField]
	protected GameObject objBtnFilter;
	[SerializeField]
	protected UILabel labelFilter;
	[SerializeField]
	private Transform m_FilterParent;
	[SerializeField]
	private UI_Pager m_Pager;


	// 設置所リストの場合に保持しておくパラメータリスト
	public List<BuildingModel.Param>	shopBuildingParamList = null;
	public System.String				TitleText{ get; private set; }

	public List<ShopBuildingListItem>	ItemList{ get{ return itemList; } }

	/// <summary>
	/// Receives "OnShopListClose" through SendMessage when the Back button is pressed.
	/// </summary>
	protected GameObject				callbackObject = null;				// 表示した側のUIマネージャ

	private bool IsTutorialEnable{ get; set; }
	
	protected List<ShopBuildingListItem> itemList = new List<ShopBuildingListItem>();	// 表示中のリストの項目
	
	private ShopMenu.Category FilterCategory;
	private Action<GameObject> FilterOnNotify;
	/// <summary>
	/// Building ids whose rows showed NEW during a storage build, so that later rows with the same
	/// id but a different level also show the mark; cleared on Close.
	/// </summary>
	private HashSet<int> m_NewBuildingIds = new HashSet<int>();

	// フィルターUIを閉じた時のコールバック
	protected Action<ConfigModel.Param.SortTypeBuilding, ConfigModel.Param.SortOrder, List<ConfigModel.Param.FilterTypeBuilding>, bool[]> m_OnFilterClose;
	protected UI_ShopBuildingListFilter m_FilterUI;
	private Coroutine m_OpenCoroutine;

	// フィルターの設定を参照するプロパティ
	protected List<ConfigModel.Param.FilterTypeBuilding> FilterTypes
	{
		// Reads and writes the shared save data directly, so assigning this replaces the stored
		// list itself.
		get { return GlobalDataManager.I.m_CommonSaveData.filter.buildingStorageFilterTypes_v2; }
		set { GlobalDataManager.I.m_CommonSaveData.filter.buildingStorageFilterTypes_v2 = value; }
	}
	// ソートの設定を参照するプロパティ
	protected ConfigModel.Param.SortOrder SortOrder
	{
		get { return GlobalDataManager.I.m_CommonSaveData.sort_v2.buildingOrder; }
		set { GlobalDataManager.I.m_CommonSaveData.sort_v2.buildingOrder = value; }
	}
	// ソートの設定を参照するプロパティ
	protected ConfigModel.Param.SortTypeBuilding SortType
	{
		get { return GlobalDataManager.I.m_CommonSaveData.sort_v2.buildingType; }
		set { GlobalDataManager.I.m_CommonSaveData.sort_v2.buildingType = value; }
	}
	// Configの参照を参照するプロパティ
	private bool IsShowMaxLevelOnly
	{
		get { return GlobalDataManager.I.m_Config.isShowMaxLevelOnly; }
		set { GlobalDataManager.I.m_Config.isShowMaxLevelOnly = value; }
	}
	private bool IsShowWithoutMaxLevel
	{
		get { return GlobalDataManager.I.m_Config.isShowWithoutMaxLevel; }
		set { GlobalDataManager.I.m_Config.isShowWithoutMaxLevel = value; }
	}

	// 設置所建設リスト項目を作る
	public void CreateShopBuildingList(GameObject obj, ShopMenu.Category category, List<BuildingModel.Param> buildingParamList, Action<GameObject> onNotify)
	{
		// Clearing first guarantees itemList is empty, which the merge lookup and the row index
		// positioning below rely on.
		DestroyShopBuildingList();
		shopBuildingParamList = buildingParamList;
		// Stays hidden until OpenImp or the filter callback activates it, so rows are not seen
		// before their slide-in offset is applied.
		listPanel.gameObject.SetActive(false);

		if (category == ShopMenu.Category.Storage)
		{
			// 倉庫設置所
			bool hasWarning = false;
			TitleText = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_CATEGORY_STORAGE);
			objBtnFilter.SetActive(true);
			var keepList = GlobalDataManager.I.m_Player.town.keepList
				.Where(k => !FilteringBlock(k.bId, k.bLevel)).ToArray();
			// A length mismatch means the filter removed at least one kept entry; this picks which
			// empty-list title is shown below.
			if (keepList.Length != GlobalDataManager.I.m_Player.town.keepList.Count) {
				hasWarning = true;
			}
			if (m_Pager != null)
			{
				m_Pager.gameObject.SetActive(false);
			}
			for (int i = 0; i < keepList.Length; i++)
			{
				var param = keepList[i];

				TownModel.BuiltBuildingInfo building = new TownModel.BuiltBuildingInfo();
				building.ubId = 0;
				building.bId = param.bId;
				building.bLevel = param.bLevel;

				// Kept entries with the same bId and bLevel share one row. For example, entries
				// with num 3 and num 1 give one row: first AddKeepNum(2) on top of whatever Setup
				// sets, then AddKeepNum(1).
				var cur = itemList.Find(o => o.BuildingId == building.bId && o.BuildingLevel == building.bLevel && null != o.BuiltBuilding);

				if (null != cur)
				{
					cur.AddKeepNum(param.num);
				}
				else
				{
					// Local scale is reset to one after reparenting under the panel.
					GameObject itemObject = (GameObject)Instantiate(listItemPrefab, transform.position, transform.rotation);
					ShopBuildingListItem item = itemObject.GetComponent<ShopBuildingListItem>();
					item.transform.parent = listPanel.transform;
					item.transform.localScale = Vector3.one;
					item.Setup(building, category, param.sortId, onNotify);
					item.AddKeepNum(param.num - 1);

					itemList.Add(item);

					// NEWマークの設定
					if(item.IsNew)
					{
						m_NewBuildingIds.Add(item.BuildingId);
					}
					else if(m_NewBuildingIds.Contains(item.BuildingId))
					{
						item.ShowNewObject(true);
					}
				}
			}

			// ソート
			SortItemList(ref itemList);

			for (var i = 0; i < itemList.Count; i++)
			{
				// Row i sits listItemHeight*i below the panel top. With a height of 400, a clip y
				// of 0 and a row height of 100, row 0 is at y 200 and row 2 is at y 0, with a
				// display range from 200 down to -200.
				itemList[i].transform.localPosition = new Vector3(0,
					                                      listPanel.height * 0.5f + listPanel.baseClipRegion.y - listItemHeight * i, 0);
				itemList[i].DispPosMax = listPanel.height * 0.5f + listPanel.baseClipRegion.y;
				itemList[i].DispPosMin = itemList[i].DispPosMax - listPanel.height;
			}
			if(0 >= itemList.Count)
			{
				if (hasWarning) {
					TitleText = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_SHOP_NO_BUILDING);
				} else {
					TitleText = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_SHOP_STORAGE_EMPTY);
				}
			}
		}
		else
		{
			// 施設設置所
			objBtnFilter.SetActive(false);
			if (m_Pager != null)
			{
				m_Pager.gameObject.SetActive(false);
			}
			switch (category)
			{
			case ShopMenu.Category.House:		TitleText = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_CATEGORY_FACILITY);break;
			case ShopMenu.Category.Training:	TitleText = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_CATEGORY_TRAINING);break;
			case ShopMenu.Category.Decoration:	TitleText = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_CATEGORY_DECO);break;
			}

			if (shopBuildingParamList != null)
			{
				// Only params whose category matches the mapped building category are kept;
				// GetBuildingCategory falls back to Decoration for unlisted shop categories.
				List<BuildingModel.Param> sortFilteredList = shopBuildingParamList.FindAll(o => o.category == (int)GetBuildingCategory(category));
				foreach (var param in sortFilteredList)
				{
					// When the town data has enableShopList at 0, params with shop at 0 are
					// skipped.
					if (Singleton<TownManager>.I.Data.enableShopList == 0 && param.shop == 0)
					{
						continue;
					}
					// Params whose bId is absent from the city buildable master are skipped.
					if (Singleton<GlobalDataManager>.I.townMaster.cityBuildableMasterArr.FindIndex(o => o.bId == param.bId) == -1)
					{
						continue;
					}

					// The count before Add is the new row's index, and it drives the vertical
					// position.
					int idx = itemList.Count;
					GameObject itemObject = (GameObject)Instantiate(listItemPrefab, transform.position, transform.rotation);
					ShopBuildingListItem item = itemObject.GetComponent<ShopBuildingListItem>();
					item.transform.parent = listPanel.transform;
					item.transform.localPosition = new Vector3(0, listPanel.height * 0.5f + listPanel.baseClipRegion.y - listItemHeight * idx, 0);
					item.DispPosMax = listPanel.height * 0.5f + listPanel.baseClipRegion.y;
					item.DispPosMin = item.DispPosMax - listPanel.height;
					item.transform.localScale = Vector3.one;
					item.name = param.bId.ToString();
					item.Setup(param.bId, category, onNotify);

					itemList.Add(item);

				}
			}
			if(0 >= itemList.Count)
			{
				TitleText = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_SHOP_BUILDING_EMPTY);
			}
		}

		// スクロールバーを上に持っていく
		ResetScrollView();

		// Stored so that OnChangePage and the filter callback can rebuild with the same arguments.
		FilterCategory = category;
		FilterOnNotify = onNotify;
		callbackObject = obj;
	}

	private void ResetScrollView()
	{
		// Clears the panel's scroll offset, then clamps and resets the scroll view so that the
		// list starts at the top.
		Util.ClearPanelScroll(listPanel, Vector3.zero);

		UIScrollView scrollView = listPanel.GetComponent<UIScrollView>();
		scrollView.RestrictWithinBounds(true);
		scrollView.ResetPosition();
	}

	private void OnChangePage(int page)
	{
		// The page argument is not read; the list is rebuilt from the stored arguments and the
		// slide-in restarts.
		CreateShopBuildingList(callbackObject, FilterCategory, shopBuildingParamList, FilterOnNotify);
		
		// Any pending OpenImp is stopped so that two of them never offset the same rows twice.
		if (m_OpenCoroutine != null)
		{
			StopCoroutine(m_OpenCoroutine);
			m_OpenCoroutine = null;
		}
		m_OpenCoroutine = StartCoroutine(OpenImp());
	}
	
	// リストを削除する
	public void DestroyShopBuildingList()
	{
		// Destroys each row's GameObject; the panel scroll is reset afterwards because the content
		// has gone.
		foreach (var item in itemList)
		{
			Destroy(item.gameObject);
		}
		itemList.Clear();

		ResetScrollView();
	}

	// 設置所を開く
	public void Open()
	{
		gameObject.SetActive(true);

		// The filter UI and m_OnFilterClose are created here, so the Filter button depends on Open
		// having run first.
		SetupFilterUI();

		if (m_OpenCoroutine != null)
		{
			StopCoroutine(m_OpenCoroutine);
			m_OpenCoroutine = null;
		}

		m_OpenCoroutine = StartCoroutine(OpenImp());
	}

	private IEnumerator OpenImp()
	{
		// Waits until the end of the frame before the panel is shown and the rows are moved.
		yield return new WaitForEndOfFrame();

		listPanel.gameObject.SetActive(true);

		for (int i = 0; i < itemList.Count; i++)
		{
			// Any running "open" tween is stopped before the 960-unit right offset is added, so
			// the offset is not added mid-move; MoveToInItem then tweens x back to 0.
			iTween.StopByName(itemList[i].gameObject, "open");
			itemList[i].transform.localPosition += Vector3.right * 960;
		}

		for (int i = 0; i < itemList.Count; i++)
		{
			MoveToInItem(itemList[i].gameObject, i);
		}

		m_OpenCoroutine = null;
	}

	private void MoveToInItem(GameObject obj, int i)
	{
		// Each row moves for 0.2s after a delay of 0.2 + 0.1*i, so row 0 starts at 0.2s and row 3
		// at 0.5s; on completion the child UIPanels are refreshed.
		iTween.MoveTo(
			obj,
			iTween.Hash(
				"name", "open",
				"x", 0f,
				"islocal", true,
				"time", 0.2f,
				"delay", 0.2f + 0.1f * i,
				"easetype", iTween.EaseType.linear,
				"oncomplete", new Action(()=>{
					foreach (var panel in obj.gameObject.GetComponentsInChildren<UIPanel>())
					{
						panel.Refresh();
					}
				})
			)
		);
	}

	// 設置所を閉じる
	public void Close()
	{
		gameObject.SetActive(false);
		// NEW ids are cleared so that the next storage build decides the marks afresh.
		m_NewBuildingIds.Clear();
	}

	// ショップのカテゴリから建物のカテゴリを取得する
	private Refer.BuildingCategory GetBuildingCategory(ShopMenu.Category category)
	{
		// Decoration is the fallback for any shop category not matched below, such as Storage.
		Refer.BuildingCategory buildingCategory = Refer.BuildingCategory.Decoration;
		switch (category)
		{
		case ShopMenu.Category.Decoration:	buildingCategory = Refer.BuildingCategory.Decoration;		break;
		case ShopMenu.Category.House:		buildingCategory = Refer.BuildingCategory.House;			break;
		case ShopMenu.Category.Laboratory:	buildingCategory = Refer.BuildingCategory.Laboratory;		break;
		case ShopMenu.Category.Resource:	buildingCategory = Refer.BuildingCategory.Resource;			break;
		case ShopMenu.Category.Training:	buildingCategory = Refer.BuildingCategory.TrainingField;	break;
		}
		return buildingCategory;
	}

	/// <summary>
	/// Stores the flag and applies it to the current rows; the filter callback reapplies it after a
	/// rebuild creates new rows.
	/// </summary>
	public void SetTutorial(bool isTutorialEnable)
	{
		IsTutorialEnable = isTutorialEnable;
		foreach (var item in itemList)
		{
			item.SetTutorialEnable(IsTutorialEnable);
		}
	}
	
	// ボタンイベント
	public void OnButton(GameObject buttonObj)
	{
		// Buttons are told apart by their GameObject name.
		switch (buttonObj.name)
		{
		case "Button Back":
			if (null != callbackObject)
			{
				callbackObject.SendMessage("OnShopListClose");
			}
			break;

		case "Button Filter":
			m_FilterUI.gameObject.SetActive(true);
			m_FilterUI.Open(SortType, SortOrder, FilterTypes, m_OnFilterClose);
			break;
		}
	}
	/// <summary>
	/// Returns true when an entry should be hidden. An unknown bId returns false, so the entry is
	/// kept; any matching type filter hides the entry; max-only hides non-max levels and
	/// without-max hides max levels, so with both set every known entry is hidden.
	/// </summary>
	protected bool FilteringBlock(int bId, int bLevel)
	{
		if (!GlobalDataManager.I.buildingMaster.ContainsKey(bId)) {
			// 現クライアント知らんやつ弾くフィルタ
			return false;
		}
		BuildingModel.Param param = GlobalDataManager.I.buildingMaster[bId];
		if (param != null)
		{
			// タイプのフィルタ
			foreach (var filter in FilterTypes)
			{
				if (BuildingFilterExtention.FilteringBlock(filter, param))
				{
					return true;
				}
			}

			// レベルのフィルタ
			if (IsShowMaxLevelOnly)
			{
				if( !param.IsMaxLevel(bLevel) ) {
					return true;
				}
			}
			if (IsShowWithoutMaxLevel)
			{
				if( param.IsMaxLevel(bLevel) ) {
					return true;
				}
			}
		}
		// すべてのフィルタで引っかからなかったらアイテムを返す
		return false;
	}

	// フィルターUIの準備
	protected void SetupFilterUI()
	{
		if (m_FilterUI == null)
		{
			// The filter UI is instantiated from Resources only once, placed under m_FilterParent
			// and hidden until the Filter button opens it.
			GameObject filterObj = Instantiate(Resources.Load("UI/Prefabs/Town/UI_ShopBuildingListFilter")) as GameObject;
			filterObj.transform.parent = m_FilterParent;
			filterObj.transform.localScale = Vector3.one;
			filterObj.transform.localPosition = Vector3.zero;
			m_FilterUI = filterObj.GetComponent<UI_ShopBuildingListFilter>();
			m_FilterUI.gameObject.SetActive(false);
		}

		// Reassigned on every call; the closure reads the live settings properties and the stored
		// build arguments.
		m_OnFilterClose = (sortType, sortOrder, filters, configs) =>
		{
			if (m_FilterUI == null)
			{
				return;
			}
			m_FilterUI.gameObject.SetActive(false);

			// Index 0 carries the max-level-only flag and index 1 the without-max-level flag.
			bool isShowMaxLevelOnly = configs[0];
			bool isShowWithoutMaxLevel = configs[1];

			// 設定が変わっていなければ何もしない
			if (SortType == sortType && SortOrder == sortOrder && FilterTypes.SequenceEqual(filters)
				&& IsShowMaxLevelOnly == isShowMaxLevelOnly && IsShowWithoutMaxLevel == isShowWithoutMaxLevel)
			{
				return;
			}

			SortType = sortType;
			SortOrder = sortOrder;
			FilterTypes = filters;
			IsShowMaxLevelOnly = isShowMaxLevelOnly;
			IsShowWithoutMaxLevel = isShowWithoutMaxLevel;

			if (m_Pager != null)
			{
				m_Pager.SetPage(1, false);
			}

			// リストを作り直す
			CreateShopBuildingList(callbackObject, FilterCategory, shopBuildingParamList, FilterOnNotify);

			listPanel.gameObject.SetActive(true);

			for (int i = 0; i < itemList.Count; i++)
			{
				iTween.StopByName(itemList[i].gameObject, "open");
				itemList[i].transform.localPosition += Vector3.right * 960;
			}

			for (int i = 0; i < itemList.Count; i++)
			{
				MoveToInItem(itemList[i].gameObject, i);
			}

			// New rows need the tutorial state reapplied.
			SetTutorial(IsTutorialEnable);
		};
	}

	// リストのソート
	private void SortItemList(ref List<ShopBuildingListItem> list)
	{
		// A null key (an unknown sort type) leaves the current order unchanged.
		Func<ShopBuildingListItem, int> sortFunc = SortTypeToSortFunc(SortType);
		if (sortFunc == null)
		{
			return;
		}

		if (SortOrder == ConfigModel.Param.SortOrder.Asc)
		{
			// OrderBy is stable, so rows with equal keys keep their build order; the ref parameter
			// lets the new list replace itemList.
			list = list.OrderBy(sortFunc).ToList();
		}
		else
		{
			list = list.OrderByDescending(sortFunc).ToList();
		}
	}

	// ソートの種類からソートのキーを取得する
	protected Func<ShopBuildingListItem, int> SortTypeToSortFunc(ConfigModel.Param.SortTypeBuilding s)
	{
		switch (s)
		{
		case ConfigModel.Param.SortTypeBuilding.SortId:			return i => i.BuildingId;
		case ConfigModel.Param.SortTypeBuilding.Acquisition:	return i => i.AcquisitionOrder;
		case ConfigModel.Param.SortTypeBuilding.Level:			return i => i.BuildingLevel;
		case ConfigModel.Param.SortTypeBuilding.Stock:			return i => i.KeepNum;
		default:												return null;
		}
	}
}
