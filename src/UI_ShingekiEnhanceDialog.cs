/*
 * Runs the enhance dialog for a location whose display shows wall and cannon levels. Open finds
 * the target location's UI from the "targetLocationId" setting before the base opens. OpenImpl
 * waits until RequestDisplayInfo reports done, and InitParam turns the received parameters into
 * the title, levels, per-level cost recipes and status values. OnOpenComplete places a preview of
 * the location in the dialog. The decide button sends a trade request, and its reply updates the
 * player's stock and the target location's wall and cannons before the base decide handling runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UI_ShingekiEnhanceDialog : UI_EventObjectEnhanceDialog
{
	protected UI_AreaLocation targetLocationUI;

	private LocationModel.Param.LocationDialogParam locationDialogParam;

	private List<ObjectLevelModel.DisplayObjectStatus.ReceiveParam.Param.StageObjectStatusList> stageObjectStatusList;

	private List<List<ItemModel.Param>> costItems = new List<List<ItemModel.Param>>();

	[SerializeField]
	private List<GameObject> textLabels = new List<GameObject>();

	public override void Open(LocationModel.Param item, List<UI_AreaLocation> areaLocations, Action<int, List<SpecialLocationActionParam>> onEvent, Action onClose, int select)
	{
		int targetLocationId = item.locationDialogParam.baseInfo.GetInt("targetLocationId", -1);
		this.targetLocationUI = areaLocations.Find((UI_AreaLocation a) => a.LocationParam.locationId == targetLocationId);
		base.Open(item, areaLocations, onEvent, onClose, select);
	}

	protected override IEnumerator OpenImpl()
	{
		bool done = false;
		// The flag turns the callback-based request into a coroutine that yields each frame until
		// the reply arrives.
		this.RequestDisplayInfo(delegate
		{
			done = true;
		});
		while (!done)
		{
			yield return null;
		}
		yield break;
	}

	protected override void InitParam(ObjectLevelModel.DisplayObjectStatus.ReceiveParam.Param param)
	{
		this.Title = param.supplement.title;
		this.CurrentLevel = param.userEventStatusLv;
		this.MaxLevel = param.maxValue;
		// Select ids start at 1 and map to textLabels by position; a matching label supplies the
		// title and LevelupTargetTitle is cleared, otherwise the server's display text is used.
		int labelIndex = this.m_selectId - 1;
		if (0 <= labelIndex && labelIndex < this.textLabels.Count)
		{
			this.textLabels[labelIndex].SetActive(true);
			this.LevelupTargetTitle = string.Empty;
		}
		else
		{
			this.LevelupTargetTitle = param.supplement.displayParam;
		}
		this.locationDialogParam = param.locationDialogParam;
		// Cleared first so a repeated InitParam does not append to old recipes; entry i is the
		// recipe for going from level i to i + 1, as GetCostItems reads it.
		this.costItems.Clear();
		foreach (ObjectLevelModel.DisplayObjectStatus.ReceiveParam.Param.EnhanceRecipe recipe in param.shopTradeSourceList)
		{
			List<ItemModel.Param> recipeItems = new List<ItemModel.Param>();
			foreach (ObjectLevelModel.DisplayObjectStatus.ReceiveParam.Param.EnhanceRecipe.SourceItem sourceItem in recipe.sourceList)
			{
				ItemModel.Param costItem = new ItemModel.Param();
				costItem.iId = sourceItem.id;
				costItem.num = sourceItem.num;
				recipeItems.Add(costItem);
			}
			this.costItems.Add(recipeItems);
		}
		this.stageObjectStatusList = param.stageObjectStatusList;
		// With no entry for the current level, currentValue keeps its previous value.
		ObjectLevelModel.DisplayObjectStatus.ReceiveParam.Param.StageObjectStatusList stageObjectStatusList = param.stageObjectStatusList.Find((ObjectLevelModel.DisplayObjectStatus.ReceiveParam.Param.StageObjectStatusList v) => v.lv == this.CurrentLevel);
		if (stageObjectStatusList != null)
		{
			this.currentValue = stageObjectStatusList.val;
		}
	}

	protected override void OnOpenComplete()
	{
		base.OnOpenComplete();
		string assetName = this.locationDialogParam.baseInfo.AssetName;
		if (string.IsNullOrEmpty(assetName))
		{
			return;
		}
		GameObject locationObject = (GameObject)UnityEngine.Object.Instantiate(Singleton<ResourceManager>.I.Load(assetName));
		if (locationObject == null)
		{
			return;
		}
		// The preview takes objectRoot's layer and sits at its origin with unit scale.
		locationObject.transform.parent = this.objectRoot;
		locationObject.layer = this.objectRoot.gameObject.layer;
		locationObject.transform.localPosition = Vector3.zero;
		locationObject.transform.localScale = Vector3.one;
		UI_AreaLocationShingeki areaLocation = locationObject.GetComponent<UI_AreaLocationShingeki>();
		// Opened with no location and with its buttons off as a display-only preview, so the wall
		// and cannons are set right after from this dialog's own parameters.
		areaLocation.Open(null, QuestModel.Param.Status.Normal, false, false, null, null, 1f, null, null);
		areaLocation.SetButtonEnable(false);
		areaLocation.SetButtonReactionEnable(false);
		int wallType = this.locationDialogParam.baseInfo.GetInt("wall", -1);
		int cannonNum = this.locationDialogParam.baseInfo.GetInt("cannon", -1);
		areaLocation.UpdateDisplay(wallType, cannonNum);
	}

	protected override List<ItemModel.Param> GetCostItems(int currentLv, int targetLv)
	{
		Dictionary<int, int> numById = new Dictionary<int, int>();
		// Sums the recipe for each level step from currentLv up to targetLv - 1, stopping after
		// the last recipe, and merges equal item ids; for example, going from level 1 to 3, 2 of
		// item 10 in recipe 1 plus 3 in recipe 2 give one entry of 5.
		for (int i = currentLv; i < targetLv; i++)
		{
			if (this.costItems.Count <= i)
			{
				break;
			}
			List<ItemModel.Param> levelItems = this.costItems[i];
			foreach (ItemModel.Param item in levelItems)
			{
				if (numById.ContainsKey(item.iId))
				{
					numById[item.iId] += item.num;
				}
				else
				{
					numById[item.iId] = item.num;
				}
			}
		}
		List<ItemModel.Param> totalItems = new List<ItemModel.Param>();
		foreach (KeyValuePair<int, int> entry in numById)
		{
			ItemModel.Param costItem = new ItemModel.Param();
			costItem.iId = entry.Key;
			costItem.num = entry.Value;
			totalItems.Add(costItem);
		}
		return totalItems;
	}

	protected override int GetTargetValue(int targetLv)
	{
		// Levels with no status entry give 0.
		ObjectLevelModel.DisplayObjectStatus.ReceiveParam.Param.StageObjectStatusList stageObjectStatusList = this.stageObjectStatusList.Find((ObjectLevelModel.DisplayObjectStatus.ReceiveParam.Param.StageObjectStatusList v) => v.lv == targetLv);
		if (stageObjectStatusList != null)
		{
			return stageObjectStatusList.val;
		}
		return 0;
	}

	protected override void OnDecideButton(int target, List<SpecialLocationActionParam> result)
	{
		this.m_PlaceInfo.SetActive(false);
		// The target and result passed in are ignored; the base call gets the target location id
		// and the server's special location actions instead.
		this.RequestTradeItem(delegate(int i, List<SpecialLocationActionParam> x)
		{
			base.OnDecideButton(i, x);
		});
	}

	private void RequestTradeItem(Action<int, List<SpecialLocationActionParam>> onComplete)
	{
		string url = ObjectLevelModel.TradeItem.SendParam.URL;
		ObjectLevelModel.TradeItem.SendParam param = new ObjectLevelModel.TradeItem.SendParam(Singleton<GlobalDataManager>.I.m_CurrentArea.areaId, this.m_selectId, this.TargetLevel, 0, this.targetLocationUI.LocationParam.locationId);
		Singleton<NetworkManager>.I.Request<ObjectLevelModel.TradeItem.SendParam, ObjectLevelModel.TradeItem.ReceiveParam>(url, param, delegate(ObjectLevelModel.TradeItem.ReceiveParam ret)
		{
			App.Network.Error error = ret.Error;
			if (error != App.Network.Error.None)
			{
				// On error, Yes retries the same request with the same callback, and any other
				// answer goes to the fatal scene.
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate(Dialog.Result sel)
				{
					if (sel == Dialog.Result.Yes)
					{
						this.RequestTradeItem(onComplete);
					}
					else
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				return;
			}
			// The server's item list replaces the player's stock as a whole.
			Singleton<GlobalDataManager>.I.m_Player.stockItems = ret.result.items;
			UI_AreaLocationShingeki shingekiLocation = this.targetLocationUI.gameObject.GetComponent<UI_AreaLocationShingeki>();
			// Only a target with the wall-and-cannon component gets its display refreshed; other
			// targets still complete.
			if (shingekiLocation != null)
			{
				int wallType = ret.result.locationDialogParam.baseInfo.GetInt("wall", -1);
				int cannonNum = ret.result.locationDialogParam.baseInfo.GetInt("cannon", -1);
				shingekiLocation.UpdateDisplay(wallType, cannonNum);
			}
			if (onComplete != null)
			{
				onComplete(this.targetLocationUI.LocationParam.locationId, ret.result.specialLocationActs);
			}
		}, string.Empty);
	}
}
