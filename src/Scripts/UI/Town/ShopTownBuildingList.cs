/*
 * Builds a paged, scrolling list of town buildings from built-building info. Entries are filtered
 * by shop category and by a mode: level-up candidates, buildings under construction, or category
 * only. One prefab item is made for each entry on the current page, and the items are stacked
 * downward in a panel. CreateShopBuildingList caches its arguments, so page changes and closing
 * the filter dialog can rebuild the list with the same inputs; each rebuild first destroys the
 * previous items. Open shows the list and slides the items in from the right with staggered
 * tweens. The "level-up possible only" flag lives in the global config and is read by
 * IsTargetBuilding in LevelUp mode.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 施設のショップリスト
/// </summary>
public class ShopTownBuildingList : MonoBehaviour
{
	[SerializeField] protected GameObject listItemPrefab = null;
	[SerializeField] protected UIPanel listPanel = null;
	/// <summary>
	/// Item n on a page is placed n * listItemHeight below the top of the panel's clip region.
	/// </summary>
	[SerializeField] protected int listItemHeight; // リストのグリッドの縦幅

	// フィルター系
	[SerializeField] protected GameObject objBtnFilter = null;
	[SerializeField] protected UILabel labelFilter = null;

	[SerializeField] private UILabel labelMessage = null;
	[SerializeField] private UI_Pager m_Pager = null;

	/// <summary>
	/// Copy of the last unfiltered input, kept so OnChangePage and the filter callback can rebuild
	/// from the same data.
	/// </summary>
	private TownModel.BuiltBuildingInfo[] m_buildingInfoList = null;

	protected GameObject callbackObject = null;

	/// <summary>
	/// Category from the last CreateShopBuildingList call, reused on rebuilds.
	/// </summary>
	private ShopMenu.Category FilterCategory;
	private System.Action<GameObject> FilterOnNotify; // Category時とMode時のコールバックが違うので保持しておく

	private Mode m_CurrentMode;

	protected List<ShopBuildListItemCommon> itemList = new List<ShopBuildListItemCommon>(); // リスト部品の配列
	public List<ShopBuildListItemCommon> ItemList { get { return itemList; } }

	public struct BuildingData
	{
		public BuildingModel.Param param;
		public TownModel.BuiltBuildingInfo info;
	}
	/// <summary>
	/// Holds only the entries on the current page, in display order. DestroyShopBuildingList sets
	/// it to null, and it stays null when the input is empty.
	/// </summary>
	public BuildingData[] CurrentBuildingDataList { get; private set; }

	public enum Mode
	{
		None,
		LevelUp,
		BuildComp,
	}

	private HashSet<int> m_NewBuildingIds = new HashSet<int>();

	private string m_EmptyMessage = string.Empty;

	public void CreateShopBuildingList(GameObject obj, ShopMenu.Category category, IEnumerable<TownModel.BuiltBuildingInfo> buildingInfoList, Mode mode, System.Action<GameObject> onNotify, string emptyMessage)
	{
		DestroyShopBuildingList();
		// ToArray snapshots the sequence, so later rebuilds use this same set of buildings.
		m_buildingInfoList = buildingInfoList.ToArray();
		m_CurrentMode = mode;

		if (buildingInfoList.Any())
		{
			List<BuildingData> building_list = new List<BuildingData>();
			foreach (TownModel.BuiltBuildingInfo info in buildingInfoList)
			{
				BuildingModel.Param param = Singleton<GlobalDataManager>.I.buildingMaster[info.bId];
				// Skips entries that fail the category or mode test, so the pager below counts
				// only entries that pass.
				if (!IsTargetBuilding(param, info, category, mode))
				{
					continue;
				}

				BuildingData data;
				data.param = param;
				data.info = info;
				building_list.Add(data);
			}

			int start_index = 0;
			int end_index = building_list.Count;
			if (m_Pager != null)
			{
				// Ten entries per page, keeping the pager's current page; the loop below treats
				// StartIndex as inclusive and CurrentPageMax as exclusive. Without a pager, every
				// filtered building is shown on one list.
				m_Pager.Setup(building_list.Count, 10, m_Pager.CurrentPage, OnChangePage);
				start_index = m_Pager.StartIndex;
				end_index = m_Pager.CurrentPageMax;
			}

			List<BuildingData> now_page_data_list = new List<BuildingData>();
			for (int i = start_index; i < end_index; ++i)
			{
				BuildingData data = building_list[i];

				now_page_data_list.Add(data);

				// no2以下
				int num = itemList.Count;

				// instance
				GameObject inst = (GameObject)Instantiate(listItemPrefab, transform.position, transform.rotation);
				ShopBuildListItemCommon item = inst.GetComponent<ShopBuildListItemCommon>();
				item.transform.parent = listPanel.transform;
				// The top of the visible area is height / 2 + clip y. For example, with height
				// 600, clip y 0 and listItemHeight 120, item 0 sits at y 300 and item 2 at y 60.
				// num restarts at 0 on each build because DestroyShopBuildingList cleared
				// itemList.
				item.transform.localPosition = new Vector3(0, listPanel.height * 0.5f + listPanel.baseClipRegion.y - listItemHeight * num, 0);
				// Gives each item the visible vertical band, from its top (Max) to its bottom (Min
				// = Max - panel height).
				item.DispPosMax = listPanel.height * 0.5f + listPanel.baseClipRegion.y;
				item.DispPosMin = item.DispPosMax - listPanel.height;
				item.transform.localScale = Vector3.one;
				item.name = data.param.bId.ToString();

				item.Setup(data, category, onNotify);

				// 格納
				itemList.Add(item);
			}

			CurrentBuildingDataList = now_page_data_list.ToArray();
		}

		m_EmptyMessage = emptyMessage;

		string message = string.Empty;
		// The empty message appears whenever no item was made: empty input, everything filtered
		// out, or an empty page.
		if (itemList.Count <= 0)
		{
			message = emptyMessage;
		}

		if (labelMessage != null && !string.IsNullOrEmpty(message))
		{
			labelMessage.gameObject.SetActive(true);
			labelMessage.text = message;
		}
		else if (labelMessage != null)
		{
			labelMessage.gameObject.SetActive(false);
		}

		ResetScrollView();

		// Stored last so OnChangePage and the filter callback can repeat this exact call.
		FilterCategory = category;
		FilterOnNotify = onNotify;
		callbackObject = obj;
	}

	private void ResetScrollView()
	{
		// クリップタイプがRange時　座標を元に戻す
		Util.ClearPanelScroll(listPanel, Vector3.zero);

		// スクロールバーリセット
		UIScrollView scrollView = listPanel.GetComponent<UIScrollView>();
		// Clamps the scroll view into its content bounds, then returns it to its start position.
		scrollView.RestrictWithinBounds(true);
		scrollView.ResetPosition();
	}

	/// <summary>
	/// The page argument is not read; the rebuild passes m_Pager.CurrentPage to Setup instead.
	/// </summary>
	private void OnChangePage(int page)
	{
		CreateShopBuildingList(callbackObject, FilterCategory, m_buildingInfoList, m_CurrentMode, FilterOnNotify, m_EmptyMessage);
	}

	public void DestroyShopBuildingList()
	{
		foreach (ShopBuildListItemCommon item in itemList)
		{
			// Unity destroys these at the end of the frame, but the list is cleared at once, so
			// new items count from zero.
			Destroy(item.gameObject);
		}
		itemList.Clear();

		CurrentBuildingDataList = null;

		ResetScrollView();
	}

	/// <summary>
	/// List Open
	/// </summary>
	public void Open()
	{
		gameObject.SetActive(true);
		SetupFilterUI();

		StartCoroutine(OpenImp());
	}

	/// <summary>
	/// Open実装
	/// </summary>
	/// <returns></returns>
	private IEnumerator OpenImp()
	{
		// Hides the panel for one frame so the items are shifted off-screen before anything is
		// drawn.
		listPanel.gameObject.SetActive(false);

		yield return new WaitForEndOfFrame();

		for (int i = 0; i < itemList.Count; ++i)
		{
			// アイテムの移動
			iTween.StopByName(itemList[i].gameObject, "open");
			// Cancels any running slide and moves the item 960 units right; MoveToInItem tweens
			// its local x back to 0.
			itemList[i].transform.localPosition += Vector3.right * 960.0f;
		}

		listPanel.gameObject.SetActive(true);

		for (int i = 0; i < itemList.Count; ++i)
		{
			MoveToInItem(itemList[i].gameObject, i);
		}
	}

	/// <summary>
	/// Item移動
	/// </summary>
	/// <param name="obj"></param>
	/// <param name="i"></param>
	private void MoveToInItem(GameObject obj, int i)
	{
		// The tween is named "open" so StopByName can cancel it. For example, item 0 starts after
		// 0.2s and item 3 after 0.5s; each slide lasts 0.2s.
		iTween.MoveTo(obj, iTween.Hash(
			"name", "open",
			"x", 0.0f,
			"islocal", true,
			"time", 0.2f,
			"delay", 0.2f + 0.1f * i,
			"easetype", iTween.EaseType.linear,
			"oncomplete", new System.Action(() =>
			{
				// Scissorが効かない時があるので描画命令を出す
				UIPanel[] panels = obj.gameObject.GetComponentsInChildren<UIPanel>();
				foreach (UIPanel p in panels)
				{
					p.Refresh();
				}
			})
		));
	}

	public void Close()
	{
		if (gameObject != null)
		{
			gameObject.SetActive(false);
		}

		if (m_NewBuildingIds != null)
		{
			m_NewBuildingIds.Clear();
		}
	}

	/// <summary>
	/// Remembered so the filter callback can reapply it to items made by a rebuild.
	/// </summary>
	private bool IsTutorialEnable { get; set; }

	public void SetTutorial(bool isTutorialEnable)
	{
		IsTutorialEnable = isTutorialEnable;

		// Only items that exist now are updated; items made later need another call, as the filter
		// callback makes.
		foreach (ShopBuildListItemCommon item in itemList)
		{
			item.SetTutorialEnable(IsTutorialEnable);
		}
	}

	/// <summary>
	/// 戻るボタン処理
	/// </summary>
	public void OnButton(GameObject buttonObj)
	{
		string buttonName = buttonObj.name;
		// Dispatches on the button's GameObject name, so renaming a button stops its handler.
		switch (buttonName)
		{
			case "Button Back":
				if (null != callbackObject)
				{
					callbackObject.SendMessage("OnShopListClose");
				}
				break;
			case "Button Filter":
				// m_FilterUI and m_OnFilterClose are set up in SetupFilterUI, which Open calls.
				m_FilterUI.gameObject.SetActive(true);
				m_FilterUI.Open(m_OnFilterClose);
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Returns true (hide) only when the level-up-only flag is on and the building is at max level,
	/// lacks resources for the next level, or has levelup other than 1. An unknown bId returns
	/// false.
	/// </summary>
	protected bool FilteringBlock(int bId, int bLevel)
	{
		if (!Singleton<GlobalDataManager>.I.buildingMaster.ContainsKey(bId))
		{
			return false;
		}

		BuildingModel.Param param = Singleton<GlobalDataManager>.I.buildingMaster[bId];
		if (param != null)
		{
			if (IsShowEnableLevelUpOnly)
			{
				//施設のステータスが最大レベル、
				//施設の次レベルmloadjsonで指定しているlevelup列の値が1以上ではない、
				//施設レベルアップ後のステータスがサーバーで定義されていない
				if (param.IsMaxLevel(bLevel) || !param.HasEnoughLevelUpResource(bLevel + 1) || param.levelup != 1)
				{
					return true;
				}
			}
		}

		return false;
	}

	protected UI_ShopTownBuildingListFilter m_FilterUI;
	protected System.Action<bool[]> m_OnFilterClose;

	/// <summary>
	/// The filter prefab is loaded from Resources and parented only once, but the close callback is
	/// rebuilt on every call.
	/// </summary>
	protected void SetupFilterUI()
	{
		if (m_FilterUI == null)
		{
			GameObject obj = Instantiate(Resources.Load("UI/Prefabs/Town/UI_ShopTownBuildingListFilter")) as GameObject;
			obj.transform.parent = transform;
			obj.transform.localScale = Vector3.one;

			m_FilterUI = obj.GetComponent<UI_ShopTownBuildingListFilter>();
			m_FilterUI.gameObject.SetActive(false);
		}

		m_OnFilterClose = delegate (bool[] configs)
		{
			if (m_FilterUI == null)
			{
				return;
			}
			m_FilterUI.gameObject.SetActive(false);

			// Only entry 2, the level-up-only toggle, is read here. If it is unchanged, the dialog
			// just closes without a rebuild.
			bool isShowEnableLevelUpOnly = configs[2];
			if (isShowEnableLevelUpOnly == IsShowEnableLevelUpOnly)
			{
				return;
			}
			else
			{
				IsShowEnableLevelUpOnly = isShowEnableLevelUpOnly;

				if (m_Pager != null)
					m_Pager.SetPage(1, false);

				CreateShopBuildingList(callbackObject, FilterCategory, m_buildingInfoList, m_CurrentMode, FilterOnNotify, m_EmptyMessage);

				// Replays the slide-in from OpenImp, without its end-of-frame wait.
				for (int i = 0; i < itemList.Count; ++i)
				{
					iTween.StopByName(itemList[i].gameObject, "open");
					itemList[i].transform.localPosition += Vector3.right * 960.0f;
				}

				for (int i = 0; i < itemList.Count; ++i)
				{
					MoveToInItem(itemList[i].gameObject, i);
				}

				// チュートリアル用
				SetTutorial(IsTutorialEnable);
			}
		};
	}

	/// <summary>
	/// Backed by the global config, so the setting is shared by every list and by IsTargetBuilding.
	/// </summary>
	private bool IsShowEnableLevelUpOnly
	{// グローバルへ移動
		get
		{
			return Singleton<GlobalDataManager>.I.m_Config.showEnableLevelUpBuildingOnly;
		}
		set
		{
			Singleton<GlobalDataManager>.I.m_Config.showEnableLevelUpBuildingOnly = value;
		}
	}

	/// <summary>
	/// モードとカテゴリ情報で表示すべき施設か
	/// </summary>
	/// <param name="param"></param>
	/// <param name="info"></param>
	/// <param name="targetCategory"></param>
	/// <param name="mode"></param>
	/// <returns></returns>
	private bool IsTargetBuilding(BuildingModel.Param param, TownModel.BuiltBuildingInfo info, ShopMenu.Category targetCategory, Mode mode)
	{
		// Checks category first, then mode. Categories not listed leave every building as a
		// target. Decoration excludes statues, while Character accepts only decoration statues.
		bool isTargetBuilding = true;

		switch (targetCategory)
		{
			case ShopMenu.Category.Decoration:
				isTargetBuilding = param.category == (int)Refer.BuildingCategory.Decoration;
				isTargetBuilding &= param.subCategory != (int)Refer.BuildingSubCategory.Statue;
				break;
			case ShopMenu.Category.House:
				isTargetBuilding = param.category == (int)Refer.BuildingCategory.House;
				break;
			case ShopMenu.Category.Laboratory:
				isTargetBuilding = param.category == (int)Refer.BuildingCategory.Laboratory;
				break;
			case ShopMenu.Category.Resource:
				isTargetBuilding = param.category == (int)Refer.BuildingCategory.Resource;
				break;
			case ShopMenu.Category.Training:
				isTargetBuilding = param.category == (int)Refer.BuildingCategory.TrainingField;
				break;
			case ShopMenu.Category.Character:
				isTargetBuilding = param.category == (int)Refer.BuildingCategory.Decoration;
				isTargetBuilding &= param.subCategory == (int)Refer.BuildingSubCategory.Statue;
				break;
			default:
				break;
		}

		if (!isTargetBuilding)
		{
			return isTargetBuilding;
		}

		switch (mode)
		{
			case Mode.LevelUp:
				// Requires several levels, existing next-level data, no construction in progress
				// and levelup == 1. With the config flag on, it also requires enough materials and
				// a buildable level that is high enough.
				isTargetBuilding = false;
				// レベル1固定の施設とレベルアップできない施設があるのでレベルを持っているかどうか
				if (param.HasMultiLevel())
				{
					// 次のレベルの情報があるか(レベルが最大でないか)
					BuildingModel.BuildingInfo nextLevelData = param.GetBuildingInfoByLevel(info.bLevel + 1);
					isTargetBuilding = nextLevelData != null;

					// レベルアップタスクが進行中でない
					isTargetBuilding &= !BuiltBuildingModel.IsConstruct((BuiltBuildingModel.Status)info.status, Singleton<TownManager>.I.Data.roomMaxNo);

					//レベルアップタスクが可能か
					isTargetBuilding &= param.levelup == 1;

					//資源が不足している場合は非表示
					if (Singleton<GlobalDataManager>.I.m_Config.showEnableLevelUpBuildingOnly)
					{
						isTargetBuilding &= Singleton<TownManager>.I != null
			&& Singleton<TownManager>.I.CheckBuildingMaterialWithoutDialog(nextLevelData);

						if (isTargetBuilding)
						{
							//次のレベルの建設に必要な施設が建てられているか
							TownMasterModel.Buildable buildable = Singleton<TownManager>.I.GetActiveBuildableInfo(param.bId);
							// For example, a level-3 building passes only if its active buildable
							// entry has bLevel 3 or more.
							isTargetBuilding &= buildable.bLevel >= info.bLevel;
						}
					}
				}
				break;
			case Mode.BuildComp:
				// Shows only buildings under construction in the chosen category.
				isTargetBuilding = BuiltBuildingModel.IsConstruct((BuiltBuildingModel.Status)info.status, Singleton<TownManager>.I.Data.roomMaxNo);
				break;
			// Mode.None applies the category test only.
			default:
				break;
		}

		return isTargetBuilding;
	}
}
