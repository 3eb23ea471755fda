/*
 * Runs a two-step level-up menu: a category chooser, then a list of built buildings in that
 * category, followed by a confirmation flow. Open gathers master params for the player's
 * buildings, skipping status 2 and ids absent from buildingMaster, and opens the category menu.
 * Choosing a category replaces that menu with a ShopTownBuildingList in LevelUp mode. The step
 * field records which view is shown, and UpdateDisplay and OnShopListClose read it to rebuild the
 * view or go back. Clicking a building hides the list and the frame, then opens the confirm
 * dialog, and most exits from that dialog restore the frame and rebuild the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShopMenuLevelUp : MonoBehaviour, ShopMenuInterface
{
	private enum Step
	{
		None = 0,
		Category = 1,
		Item = 2,
		Construct = 3,
		Cancel = 4,
		Max = 5
	}

	/// <summary>
	/// None after Destroy, Category while the chooser is shown, and Item while the building list is
	/// shown. It is set to Cancel just before closing from the chooser.
	/// </summary>
	private ShopMenuLevelUp.Step step;

	[SerializeField]
	private GameObject m_CategoryMenuPrefab;

	[SerializeField]
	private GameObject m_CategoryRoot;

	/// <summary>
	/// Created once in Initialize and reused across opens; Destroy only closes it.
	/// </summary>
	private UI_ShopCategory caetgoryMenu;

	private ShopTownBuildingList shopBuildingList;

	private Action<bool> callbackComplete;

	/// <summary>
	/// Remembered so that UpdateDisplay can rebuild the list for the same category.
	/// </summary>
	private ShopMenu.Category buildingCategory;

	/// <summary>
	/// Rebuilt by each Open and nulled by Destroy; it is handed to the category menu.
	/// </summary>
	private List<BuildingModel.Param> shopBuildingParamList;

	private Action<bool> m_RequestFrameActiveChange;

	/// <summary>
	/// True while the building confirm menu is open, so that UpdateDisplay closes that menu before
	/// rebuilding.
	/// </summary>
	private bool m_IsOpenConfirmDialog;

	private bool IsTutorialEnable
	{
		get;
		set;
	}

	private void RequestFrameActiveChange(bool isActive)
	{
		if (this.m_RequestFrameActiveChange != null)
		{
			this.m_RequestFrameActiveChange.Invoke(isActive);
		}
	}

	/// <summary>
	/// Must run before Open, because SetupCategoryMenu uses caetgoryMenu directly. The null check
	/// keeps repeated calls to a single instance.
	/// </summary>
	public void Initialize(Action<bool> requestFrameActiveChange)
	{
		this.m_RequestFrameActiveChange = requestFrameActiveChange;
		if (this.caetgoryMenu == null)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate(this.m_CategoryMenuPrefab) as GameObject;
			this.caetgoryMenu = gameObject.GetComponent<UI_ShopCategory>();
			this.caetgoryMenu.transform.SetParent(this.m_CategoryRoot.transform, false);
		}
	}

	public void Open(Action<bool> onComplete)
	{
		this.Destroy();
		this.callbackComplete = onComplete;
		base.gameObject.SetActive(true);
		this.shopBuildingParamList = new List<BuildingModel.Param>();
		foreach (TownModel.BuiltBuildingInfo builtBuilding in Singleton<TownManager>.I.Data.userCityBuildingArr)
		{
			if (builtBuilding.status != 2)
			{
				if (Singleton<GlobalDataManager>.I.buildingMaster.ContainsKey(builtBuilding.bId))
				{
					BuildingModel.Param param = Singleton<GlobalDataManager>.I.buildingMaster[builtBuilding.bId];
					this.shopBuildingParamList.Add(param);
				}
			}
		}
		this.SetupCategoryMenu();
	}

	public void Close(bool decision = false)
	{
		this.Destroy();
		if (this.callbackComplete != null)
		{
			this.callbackComplete(decision);
		}
		this.callbackComplete = null;
	}

	/// <summary>
	/// Rebuilds whichever view is current. For None, Cancel or any other step, it does nothing.
	/// </summary>
	public void UpdateDisplay()
	{
		ShopMenuLevelUp.Step step = this.step;
		if (step != ShopMenuLevelUp.Step.Category)
		{
			if (step == ShopMenuLevelUp.Step.Item)
			{
				if (this.m_IsOpenConfirmDialog)
				{
					Singleton<TownManager>.I.BuildingConfirmMenu.Close(false, false);
				}
				this.CleanupBuildingMenu();
				this.SetupBuildingMenu(this.buildingCategory);
			}
		}
		else
		{
			this.CleanupCategoryMenu();
			this.SetupCategoryMenu();
		}
	}

	/// <summary>
	/// Cleans up both menus and resets step to None, so a late UpdateDisplay or OnShopListClose
	/// call does nothing.
	/// </summary>
	public void Destroy()
	{
		this.CleanupBuildingMenu();
		this.CleanupCategoryMenu();
		base.gameObject.SetActive(false);
		this.step = ShopMenuLevelUp.Step.None;
		this.shopBuildingParamList = null;
	}

	private void SetupCategoryMenu()
	{
		this.RequestFrameActiveChange(true);
		// Only these four categories are offered; picking one calls SetupBuildingMenu.
		ShopMenu.Category[] category_list = new ShopMenu.Category[]
		{
			ShopMenu.Category.House,
			ShopMenu.Category.Training,
			ShopMenu.Category.Decoration,
			ShopMenu.Category.Character
		};
		this.caetgoryMenu.Open(this.shopBuildingParamList, new Action<ShopMenu.Category>(this.SetupBuildingMenu), category_list, false);
		this.step = ShopMenuLevelUp.Step.Category;
	}

	private void CleanupCategoryMenu()
	{
		if (this.caetgoryMenu != null)
		{
			this.caetgoryMenu.Close();
		}
	}

	private void SetupBuildingMenu(ShopMenu.Category category)
	{
		this.CleanupCategoryMenu();
		this.buildingCategory = category;
		this.RequestFrameActiveChange(true);
		this.SetupShopBuildingList(category);
		// Step is set after the list exists, so that UpdateDisplay and back navigation treat the
		// list as the current view.
		this.step = ShopMenuLevelUp.Step.Item;
	}

	private void SetupShopBuildingList(ShopMenu.Category category)
	{
		// Loads the prefab by Resources path on each call and routes item clicks to
		// OnClickBuildingItem.
		this.shopBuildingList = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/Town/UI_ShopTownBuildingList"))).GetComponent<ShopTownBuildingList>();
		this.shopBuildingList.transform.SetParent(this.m_CategoryRoot.transform, false);
		this.shopBuildingList.transform.localPosition = Vector3.zero;
		this.shopBuildingList.transform.localRotation = Quaternion.identity;
		this.shopBuildingList.transform.localScale = Vector3.one;
		string message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_NO_LEVELUP_BUILDING);
		this.shopBuildingList.CreateShopBuildingList(base.gameObject, category, Singleton<TownManager>.I.Data.GetAllBuiltBuilding(), ShopTownBuildingList.Mode.LevelUp, new Action<GameObject>(this.OnClickBuildingItem), message);
		this.shopBuildingList.Open();
		this.shopBuildingList.SetTutorial(this.IsTutorialEnable);
	}

	/// <summary>
	/// Does nothing when no list exists, so both Destroy and back navigation can call it freely.
	/// </summary>
	private void CleanupBuildingMenu()
	{
		if (null == this.shopBuildingList)
		{
			return;
		}
		this.shopBuildingList.Close();
		this.shopBuildingList.DestroyShopBuildingList();
		UnityEngine.Object.Destroy(this.shopBuildingList.gameObject);
		this.shopBuildingList = null;
	}

	/// <summary>
	/// Back navigation: from the chooser it closes the menu with decision false, and from the list
	/// it returns to the chooser. Other steps are ignored.
	/// </summary>
	public void OnShopListClose()
	{
		switch (this.step)
		{
		case ShopMenuLevelUp.Step.Category:
			this.step = ShopMenuLevelUp.Step.Cancel;
			this.Close(false);
			break;
		case ShopMenuLevelUp.Step.Item:
			this.CleanupBuildingMenu();
			this.SetupCategoryMenu();
			break;
		}
	}

	private void OnClickCategoryItem(ShopMenu.Category category)
	{
		this.CleanupCategoryMenu();
		this.SetupBuildingMenu(category);
	}

	private void OnClickBuildingItem(GameObject obj)
	{
		this.shopBuildingList.Close();
		this.RequestFrameActiveChange(false);
		// Expects the clicked object to carry a ShopLevelUpListItem.
		ShopLevelUpListItem item = obj.transform.GetComponent<ShopLevelUpListItem>();
		this.Confirm(item);
	}

	private void Confirm(ShopLevelUpListItem item)
	{
		ShopTownBuildingList.BuildingData targetData = item.BuildingData;
		this.m_IsOpenConfirmDialog = true;
		// Every check uses the next level, bLevel + 1. For example, a level 3 building is compared
		// against the level 4 cost and materials.
		Singleton<TownManager>.I.BuildingConfirmMenu.Open(targetData.param.bId, targetData.info.bLevel + 1, true, delegate(bool result)
		{
			this.m_IsOpenConfirmDialog = false;
			if (result)
			{
				BuildingModel.BuildingInfo buildingInfoByLevel = targetData.param.GetBuildingInfoByLevel(targetData.info.bLevel + 1);
				if (buildingInfoByLevel == null)
				{
					this.RequestFrameActiveChange(true);
					this.UpdateDisplay();
				}
				else if (Singleton<GlobalDataManager>.I.m_Player.status.crystal < buildingInfoByLevel.crystal)
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_CRYSTAL_SHORTAGE_AND_BUY), delegate(Dialog.Result ret)
					{
						if (ret == Dialog.Result.Yes)
						{
							// The purchase UI is parented to the system GUI camera. When it
							// closes, it destroys itself and the list is rebuilt whatever
							// bPurchased is, so the player picks the building again.
							GameObject obj2 = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_Purchase")) as GameObject;
							obj2.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
							obj2.transform.localScale = Vector3.one;
							obj2.transform.localPosition = Vector3.zero;
							UI_Purchase purchase = obj2.GetComponent<UI_Purchase>();
							purchase.m_OnClose = delegate(bool bPurchased)
							{
								UnityEngine.Object.Destroy(purchase.gameObject);
								this.RequestFrameActiveChange(true);
								this.UpdateDisplay();
							};
						}
						else
						{
							Singleton<TownManager>.I.CancelSelectBuilding(null, true);
							this.RequestFrameActiveChange(true);
							this.UpdateDisplay();
						}
					}, false);
				}
				else if (!Singleton<TownManager>.I.CheckBuildingMaterial(targetData.param, targetData.info.bLevel + 1))
				{
					this.RequestFrameActiveChange(true);
					this.UpdateDisplay();
				}
				else
				{
					// Copies the carpenter count chosen in the confirm menu onto the live Building
					// and the list's info. Nothing is copied when no building matches the ubId.
					Building building = Singleton<TownManager>.I.Buildings.Find((Building b) => b.Info.ubId == targetData.info.ubId);
					if (building != null)
					{
						building.useCarpenterNum = Singleton<TownManager>.I.BuildingConfirmMenu.GetUseCarpenterNum();
						targetData.info.useCarpenterNum = building.useCarpenterNum;
					}
					// action sends the level-up request to the server, whereas action2 only plays
					// the sound and updates local state. Both mark the status as Construct and
					// keep the basement and room number decoded from the old status.
					Action<TownModel.BuiltBuildingInfo> action = delegate(TownModel.BuiltBuildingInfo builtBuildingInfo)
					{
						Singleton<TownManager>.I.RequestServerLevelupBuilding(builtBuildingInfo, null);
						Singleton<SoundManager>.I.Play(SoundManager.SE.build, false, 0f);
						builtBuildingInfo.status = BuiltBuildingModel.GetStatusInteger(BuiltBuildingModel.Status.Construct, Singleton<TownManager>.I.Data.GetBasement(builtBuildingInfo.status), Singleton<TownManager>.I.Data.GetRoomNo(builtBuildingInfo.status));
						this.RequestFrameActiveChange(true);
						this.UpdateDisplay();
					};
					Action<TownModel.BuiltBuildingInfo> action2 = delegate(TownModel.BuiltBuildingInfo builtBuildingInfo)
					{
						Singleton<SoundManager>.I.Play(SoundManager.SE.build, false, 0f);
						builtBuildingInfo.status = BuiltBuildingModel.GetStatusInteger(BuiltBuildingModel.Status.Construct, Singleton<TownManager>.I.Data.GetBasement(builtBuildingInfo.status), Singleton<TownManager>.I.Data.GetRoomNo(builtBuildingInfo.status));
						this.RequestFrameActiveChange(true);
						this.UpdateDisplay();
					};
					// The shorten-ticket dialog is offered only when the player holds a ticket and
					// the building allows one. The dialog receives action2 and action; if it is
					// unavailable, action runs directly.
					if (Singleton<GlobalDataManager>.I.m_Player.HasBuildTimeShortenTicket() && targetData.param.IsEnableUseBuildTimeShortenTicket(targetData.info))
					{
						UI_BuildTimeShortenTicketDialog shortenTicketDialog = Singleton<TownManager>.I.GetShortenTicketDialog();
						if (shortenTicketDialog != null)
						{
							shortenTicketDialog.Open(targetData, Singleton<GlobalDataManager>.I.m_Player.stockItems, action2, action, buildingInfoByLevel);
						}
						else
						{
							action(targetData.info);
						}
					}
					else
					{
						action(targetData.info);
					}
				}
			}
			else
			{
				this.RequestFrameActiveChange(true);
				this.UpdateDisplay();
			}
		});
	}

	public void SetTutorial(bool isTutorialEnable)
	{
		this.IsTutorialEnable = isTutorialEnable;
	}

	private void OnDestroy()
	{
		this.m_RequestFrameActiveChange = null;
	}
}
