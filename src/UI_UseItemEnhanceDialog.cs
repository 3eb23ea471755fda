/*
 * Runs an enhancement dialog that is paid for by trading items, and that targets another location
 * in the area. Open finds the target location UI from the dialog's base info, and OpenImpl waits
 * for the display info request. InitParam caches the level, the trade cost for each level and the
 * value for each level, which GetCostItems and GetTargetValue then read. On decision the trade
 * request is sent first. Only a successful response updates the saved player and area data and
 * passes the target location id and special actions to the base decision handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using App.Network;


public class UI_UseItemEnhanceDialog : UI_EventObjectEnhanceDialog
{
	//-----------------------------------------
	// field
	//-----------------------------------------
	protected UI_AreaLocation targetLocationUI;
	/// <summary>
	/// Zero-based slot into m_viewItemList and m_extendOffsetPosList, set in InitParam from
	/// m_selectId.
	/// </summary>
	private int index;
	private ObjectLevelModel.DisplayObjectStatus.ReceiveParam.Param m_stageObjectParam;

	[Serializable]
	public class ViewItem
	{
		public GameObject statusObj;
		public List<Texture2D> images = new List<Texture2D>();
	}
	[SerializeField]
	public UITexture imgObj;

	private LocationModel.Param.LocationDialogParam locationDialogParam;
	private List<ObjectLevelModel.DisplayObjectStatus.ReceiveParam.Param.StageObjectStatusList> stageObjectStatusList;
	/// <summary>
	/// Cost lists indexed by level: the entry at position lv holds the items needed to raise the
	/// level from lv by one.
	/// </summary>
	private List<List<ItemModel.Param>> costItems = new List<List<ItemModel.Param>>();

	[SerializeField]
	private List<ViewItem> m_viewItemList = new List<ViewItem>();

	[SerializeField]
	private List<Vector3> m_extendOffsetPosList = new List<Vector3>();

	/// <summary>
	/// The stage counts from 1, plus one for each threshold in nextChangeBuildingLvList that
	/// CurrentLevel has reached. With thresholds 5 and 10 and level 7, it is 2.
	/// </summary>
	private int GetNowEnhanceStage
	{
		get
		{
			int nowEnhanceStage = 1;
			for (int i = 0; i < m_stageObjectParam.nextChangeBuildingLvList.Count; i++)
			{
				if (CurrentLevel >= m_stageObjectParam.nextChangeBuildingLvList[i]) nowEnhanceStage++;
			}
			return nowEnhanceStage;
		}
	}


	public override void Open(
		LocationModel.Param item, 
		List< UI_AreaLocation > areaLocations, 
		Action<int, List<SpecialLocationActionParam>> onEvent, 
		Action onClose, 
		int select)
	{
		// A missing targetLocationId gives -1, and Find then leaves targetLocationUI null when no
		// area location matches.
		int targetLocationId = item.locationDialogParam.baseInfo.GetInt("targetLocationId", -1);
		targetLocationUI = areaLocations.Find(a => a.LocationParam.locationId == targetLocationId);
		base.Open(item,areaLocations,onEvent,onClose,select);
	}



	protected override IEnumerator OpenImpl()
	{
		// The coroutine yields each frame until the display info request calls back.
		bool done = false;
		RequestDisplayInfo(()=>{done = true;});
		while(!done)
		{
			yield return null;
		}
	}


	//-----------------------------------------
	// override
	//-----------------------------------------
	protected override void InitParam(ObjectLevelModel.DisplayObjectStatus.ReceiveParam.Param param)
	{
		Title = param.supplement.title;
		CurrentLevel = param.userEventStatusLv;
		MaxLevel = param.maxValue;

		m_stageObjectParam = param;

		// 強化する対象の情報
		index = m_selectId - 1;
		// With a valid slot, that slot's status object and the image for the current stage are
		// shown, and the level-up target title is left empty. Otherwise the supplement's display
		// text is used.
		if(0 <= index && index < m_viewItemList.Count)
		{
			m_viewItemList[index].statusObj.SetActive(true);
			if (GetNowEnhanceStage-1 < m_viewItemList[index].images.Count)
			{
				imgObj.mainTexture = m_viewItemList[index].images[GetNowEnhanceStage-1];
			}
			LevelupTargetTitle = string.Empty;
		}
		else
		{
			LevelupTargetTitle = param.supplement.displayParam;
		}

		// 活性化情報
		locationDialogParam = param.locationDialogParam;

		// コスト情報(交易)
		costItems.Clear();
		// Each trade source becomes one level's cost list, kept in list order.
		foreach(var shopTradeSource in param.shopTradeSourceList)
		{
			List<ItemModel.Param> items = new List<ItemModel.Param>();
			foreach(var data in shopTradeSource.sourceList)
			{
				var item = new ItemModel.Param();
				item.iId = (int)data.id;
				item.num = (int)data.num;
				items.Add(item);
			}
			costItems.Add(items);
		}

		// 段階情報
		stageObjectStatusList = param.stageObjectStatusList;

		var stage = stageObjectStatusList.Find( v => v.lv == CurrentLevel );
		if (stage != null)
		{
			currentValue = stage.val;
		}
	}
	protected override List<ItemModel.Param> GetCostItems(int currentLv, int targetLv)
	{
		Dictionary<int, int> dict = new Dictionary<int, int>();
		// Sums the amounts for each item id over every level step from currentLv up to targetLv.
		// From 2 to 4 it merges costItems[2] and costItems[3], so an item costing 3 and then 5
		// becomes 8. Steps past the end of the list add nothing.
		for (int lv = currentLv; lv < targetLv; lv++)
		{
			if (costItems.Count <= lv) continue;
			var lvCostItems = costItems[lv];
			foreach (var item in lvCostItems)
			{
				if (dict.ContainsKey(item.iId))
				{
					dict[item.iId] = dict[item.iId] + item.num;
				}
				else
				{
					dict[item.iId] = item.num;
				}
			}
		}
		List<ItemModel.Param> items = new List<ItemModel.Param>();
		foreach(var kvpair in dict)
		{
			var item = new ItemModel.Param();
			item.iId = kvpair.Key;
			item.num = kvpair.Value;
			items.Add(item);
		}

		return items;
	}
	protected override int GetTargetValue(int targetLv)
	{
		// A level with no stage entry gives 0.
		var stage = stageObjectStatusList.Find( v => v.lv == targetLv );
		if (stage != null)
		{
			return stage.val;
		}
		return 0;
	}


	protected bool IsNeedReload()
	{
		var isNeedReload = false;
		// A reload is needed when the target level reaches the next stage threshold. With
		// thresholds 5 and 10, level 7 (stage 2) and target 10, the threshold at index 1 is 10, so
		// the result is true.
		if(GetNowEnhanceStage-1 < m_stageObjectParam.nextChangeBuildingLvList.Count && m_stageObjectParam.nextChangeBuildingLvList[GetNowEnhanceStage-1] <= TargetLevel){
			isNeedReload = true;
		}
		return isNeedReload;
	}





	protected override void OnDecideButton(int target, List<SpecialLocationActionParam> result)
	{
		// The base decision handler runs only after the trade succeeds, with the location id and
		// actions passed back by RequestTradeItem.
		m_PlaceInfo.SetActive(false);

		// 交易
		RequestTradeItem((int i, List<SpecialLocationActionParam> x)=>{
			base.OnDecideButton(i, x);
		});
	}

	/// <summary>
	/// アイテム交易
	/// </summary>
	/// <param name="onComplete">Int: target location id, List<SpecialLocationActionParam>: special location act params</param>
	private void RequestTradeItem(Action<int, List<SpecialLocationActionParam>> onComplete)
	{
		var url = ObjectLevelModel.TradeItem.SendParam.URL;
		
		var customSendParam = new ObjectLevelModel.TradeItem.SendParam(Singleton<GlobalDataManager>.I.m_CurrentArea.areaId, m_selectId, TargetLevel,0,targetLocationUI.LocationParam.locationId);
		
		Singleton<NetworkManager>.I.Request<ObjectLevelModel.TradeItem.SendParam, ObjectLevelModel.TradeItem.ReceiveParam>(url, customSendParam, delegate(ObjectLevelModel.TradeItem.ReceiveParam ret)
		{
			switch (ret.Error)
			{
				case Error.None:
					// Save data.
					Singleton<GlobalDataManager>.I.m_Player.stockItems = ret.result.items;
					// The returned dialog param replaces the one stored for the target location in
					// the current area's quest list.
					var locationIndex = Singleton<GlobalDataManager>.I.m_CurrentArea.questList.locations.FindIndex(o => o.locationId == targetLocationUI.LocationParam.locationId);
					Singleton<GlobalDataManager>.I.m_CurrentArea.questList.locations[locationIndex].locationDialogParam = ret.result.locationDialogParam;
					var specialActs = ret.result.specialLocationActs;
					// A non-zero offset set for this slot is copied onto the target location's
					// special action as its effect position.
					if(m_extendOffsetPosList.Count > index && m_extendOffsetPosList[index] != Vector3.zero){
						specialActs.Find(o => o.locationId == targetLocationUI.LocationParam.locationId).otherLocationEffectPosition = m_extendOffsetPosList[index];
					}
				
					Singleton<GlobalDataManager>.I.isNeedReloadTownTypeArea = IsNeedReload();
					Util.SafeInvoke(onComplete, targetLocationUI.LocationParam.locationId, specialActs);
					break;
				default:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate(Dialog.Result sel)
					{
						// Yes resends the same request with the same callback; any other answer
						// goes to the fatal scene.
						if (sel == Dialog.Result.Yes)
						{
							RequestTradeItem(onComplete);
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
}
