/*
 * A list screen where the player picks accessories either to sell or to move between the warehouse
 * and stock, built on UI_AccessoryListBase. A tap goes through OnClickItem, which moves the
 * cursor, shows the item's icon and passive skills, and then hands the item to OnSelectItem.
 * OnSelectItem runs the checks for the current mode and adds the item to, or removes it from,
 * m_SelectAccessoriesList. Each accepted toggle refreshes the count label and the OK button. The
 * decide buttons go through ProcessCheckRare before closing. Closing and switching screens first
 * send any pending favorite changes when m_HasUpdateFavorite is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Message;

public class UI_AccessoryEditList : UI_AccessoryListBase
{
	public enum MODE
	{
		SELL,
		STORAGE,
	}

	/// <summary>
	/// Cap on how many accessories can be selected at once in sell mode; the count label shows it
	/// as the total.
	/// </summary>
	private const int MAX_BUY_NUM = 10;
	/// <summary>
	/// Per-operation cap in storage mode, checked before the separate capacity check against the
	/// destination.
	/// </summary>
	private const int MAX_STORAGE_NUM = 10;

	private UILabel m_DescLabel;
	private UILabel m_SelectCountLabel;
	private UILabel m_GoldLabel;

	private UITexture m_IconTexture;
	/// <summary>
	/// Path of the icon currently loaded into m_IconTexture; empty means there is nothing to
	/// unload.
	/// </summary>
	private string m_LastIconPath = string.Empty;

	/// <summary>
	/// Accessories picked so far, in tap order; emptied by ClearSelect and read by
	/// UpdateSelectIcons, the labels and the OK button.
	/// </summary>
	private List<AccessoryModel.Param> m_SelectAccessoriesList = new List<AccessoryModel.Param>();

	// 売却・しまう・取り出すのモード
	private MODE m_Mode;
	public MODE Mode
	{
		get { return m_Mode; }
		set { m_Mode = value; }
	}

	public bool isChangedAccessoryMode;

	public override void Awake()
	{
		base.Awake();

		var anchor = this.gameObject.transform;
		// These child paths must match the prefab hierarchy; if a child is missing, FindChild
		// returns null and the GetComponent call throws.
		m_DescLabel = anchor.FindChild("Anchor AccessoryName/Sprite Name BG/Label Desc").GetComponent<UILabel>();
		m_SelectCountLabel = anchor.FindChild("Anchor AccessoryName/Sprite Name BG/Label Count").GetComponent<UILabel>();
		m_IconTexture = anchor.FindChild("Anchor Sprite/Accessory Sprite").GetComponent<UITexture>();
		m_GoldLabel = anchor.FindChild("Anchor Gold/Sprite Money/Sprite (fl_money)/Label Money").GetComponent<UILabel>();
	}

	public override void OnDestroy()
	{
		base.OnDestroy();

		// Releases the icon held through ResourceManager when this list is destroyed.
		UnloadIconTexture();
	}

	/// <summary>
	/// After the base refresh, every item is first deselected and then reselected only if its
	/// accessory is one of the selected entries, so with A and C selected, only A and C light up.
	/// </summary>
	protected override void UpdateSelectIcons()
	{
		base.UpdateSelectIcons();

		if (m_AccessoryItemList != null) {
			foreach (var item in m_AccessoryItemList) {
				item.OnSelect(false);
				foreach (var target in m_SelectAccessoriesList) {
					// The object casts force a reference comparison, so another Param instance
					// holding the same data does not count as selected.
					if ((object)item.m_Accessory == (object)target) {
						item.OnSelect(true);
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Routes a tap to the checks for the current mode; any other MODE value does nothing.
	/// </summary>
	private void OnSelectItem(UI_AccessoryListItem item)
	{
		switch (m_Mode) {
		case MODE.SELL:
			OnSelectSellItem(item);
			break;
		case MODE.STORAGE:
			OnSelectStorageItem(item);
			break;
		}
	}

	/// <summary>
	/// Tapping a selected accessory deselects it with no checks. Otherwise the checks run in order:
	/// exploring card, equipped, limit reached, favorite. The first one that fails shows a dialog
	/// and returns before the labels are refreshed.
	/// </summary>
	private void OnSelectSellItem(UI_AccessoryListItem item)
	{
		if (m_SelectAccessoriesList.Contains(item.m_Accessory) == true) {
			m_SelectAccessoriesList.Remove(item.m_Accessory);
			item.OnSelect(false);
		} else {
			if (item.m_EquipedUnit != null && item.m_EquipedUnit.Card.IsInExplore) {
				var mes = Singleton<MessageManager>.I.GetMessage(Common_msg.EXPLORE_DISABLE_WEAPON_EXPLORE_CARD);
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, mes, null, false);
				return;
			}
			if (item.m_EquipedUnit != null) {
				// 装備中の味方は選択不可とする
				var mes = string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.ACCESSORY_SELL_WARN_EQUIP), item.m_EquipedUnit.Name);

				// Answering Yes only unequips the accessory; it is not selected, so the player
				// taps it again.
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, mes, (Dialog.Result ans) => {
					if (ans == Dialog.Result.Yes) {
						UnEquipAccessory(item.m_EquipedUnit, item);
					}
				}, false);
				return;
			}
			// With 10 already selected, the check uses >=, so the next tap is refused and the
			// count stays at 10.
			if (m_SelectAccessoriesList.Count >= MAX_BUY_NUM) {
				var mes = string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.ACCESSORY_SELL_WARN_MULTI_LIMIT), MAX_BUY_NUM);
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, mes, null, false);
				return;
			}

			// お気に入りになっている装備は選択不可とする
			if (item.m_Accessory.favorite) {
				var mes = string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.ACCESSORY_SELL_WARN_FAVARITE));
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, mes, null, false);
				return;
			}
			m_SelectAccessoriesList.Add(item.m_Accessory);
			item.OnSelect(true);
		}
		UpdateSelectCountLabel();
		UpdateOKButton();
	}

	/// <summary>
	/// Same toggle pattern as sell mode, but equipped accessories are only blocked when moving into
	/// storage, and the destination's capacity is also checked.
	/// </summary>
	private void OnSelectStorageItem(UI_AccessoryListItem item)
	{
		if (m_SelectAccessoriesList.Contains(item.m_Accessory) == true) {
			m_SelectAccessoriesList.Remove(item.m_Accessory);
			item.OnSelect(false);
		} else {
			if (item.m_EquipedUnit != null && item.m_EquipedUnit.Card.IsInExplore) {
				var mes = Singleton<MessageManager>.I.GetMessage(Common_msg.EXPLORE_DISABLE_WEAPON_EXPLORE_CARD);
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, mes, null, false);
				return;
			}
			if (!IsStorage() && item.m_EquipedUnit != null) {
				// 装備中の味方は選択不可とする
				var mes = string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.WAREHOUSE_ACCESSORY_TO_STORAGE_WARN_EQUIP), item.m_EquipedUnit.Name).Replace("<BR>", Environment.NewLine);

				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, mes, (Dialog.Result ans) => {
					if (ans == Dialog.Result.Yes) {
						UnEquipAccessory(item.m_EquipedUnit, item);
					}
				}, false);
				return;
			}
				// The message names the direction of the move: out of storage when IsStorage is
				// true, into storage otherwise.
				if (m_SelectAccessoriesList.Count >= MAX_STORAGE_NUM) {
					var mes = string.Format(Singleton<MessageManager>.I.GetMessage(IsStorage()
					                                                               ? Common_msg.WAREHOUSE_ACCESSORY_FROM_STORAGE_WARN_NOT_EMPTY
					                                                               : Common_msg.WAREHOUSE_ACCESSORY_TO_STORAGE_WARN_NOT_EMPTY), MAX_STORAGE_NUM)
						.Replace("<BR>", Environment.NewLine);
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, mes, null, false);
					return;
				}

			// Taking items out of storage must leave the selection plus stockAccessories below
			// status.maxWeapon. For example, with maxWeapon 100 and stock 97, a third pick is
			// accepted (2+97=99), and the next tap is refused (3+97=100).
			if (IsStorage()) {
				if (m_SelectAccessoriesList.Count + Singleton<GlobalDataManager>.I.m_Player.stockAccessories.Count >= Singleton<GlobalDataManager>.I.m_Player.status.maxWeapon) {
					var mes = Singleton<MessageManager>.I.GetMessage(Common_msg.WAREHOUSE_ACCESSORY_FROM_STORAGE_WARN_NOT_EMPTY).Replace("<BR>", Environment.NewLine);
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, mes, null, false);
					return;
				}
			}
			else {
				// Moving into storage applies the same rule, using storageAccessories against
				// GetMaxWeaponWarehouse.
				if (m_SelectAccessoriesList.Count + Singleton<GlobalDataManager>.I.m_Player.storageAccessories.Count >= Singleton<GlobalDataManager>.I.m_Player.status.GetMaxWeaponWarehouse()) {
					var mes = Singleton<MessageManager>.I.GetMessage(Common_msg.WAREHOUSE_ACCESSORY_TO_STORAGE_WARN_NOT_EMPTY).Replace("<BR>", Environment.NewLine);
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, mes, null, false);
					return;
				}
			}
			m_SelectAccessoriesList.Add(item.m_Accessory);
			item.OnSelect(true);
		}
		UpdateSelectCountLabel();
		UpdateOKButton();
	}

	/// <summary>
	/// Fills the list from StockAccessories, then resets the selection and refreshes the labels,
	/// gold and prices. These depend on m_Mode, so set Mode first.
	/// </summary>
	public void Setup()
	{
		var allList = StockAccessories;
		Setup(allList, null);
		ClearSelect();
		UpdateOKButton();
		UpdateSelectCountLabel();
		UpdateGoldLabel();
		UpdatePriceLabels();
	}

	/// <summary>
	/// Returns the live list rather than a copy; changing it skips the limit checks and the label
	/// updates.
	/// </summary>
	public List<AccessoryModel.Param> GetSelectedList()
	{
		return m_SelectAccessoriesList;
	}

	public void UpdateGoldLabel()
	{
		if (m_GoldLabel == null) {
			return;
		}
		
		// "#,0" groups thousands with no decimals, so 1234567 shows as 1,234,567 under a culture
		// that uses commas.
		m_GoldLabel.text = Singleton<GlobalDataManager>.I.m_Player.status.gold.ToString("#,0");
	}

	/// <summary>
	/// Sell mode falls back to m_AccessoryNameLabel when either label is missing; storage mode
	/// leaves the labels untouched in that case. The count text is filled with the selection count
	/// and the cap, such as 3 and 10.
	/// </summary>
	private void UpdateSelectCountLabel()
	{
		switch (m_Mode) {
		case MODE.SELL:
			if (null != m_SelectCountLabel && null != m_DescLabel) {
				m_DescLabel.text = Singleton<MessageManager>.I.GetMessage(Common_msg.ACCESSORY_DEFAULTMSG_SELL_SHORT_VER).Replace("<BR>", Environment.NewLine);
				m_SelectCountLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.WEAPON_COUNT_SELECT), m_SelectAccessoriesList.Count, MAX_BUY_NUM);
			} else {
				m_AccessoryNameLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.ACCESSORY_DEFAULTMSG_SELL), m_SelectAccessoriesList.Count, MAX_BUY_NUM);
			}
			break;
		case MODE.STORAGE:
			if (null != m_SelectCountLabel && null != m_DescLabel) {
				m_DescLabel.text = Singleton<MessageManager>.I.GetMessage(IsStorage()
				                                                          ? Common_msg.WAREHOUSE_ACCESSORY_FROM_STORAGE_SHORT_VER
				                                                          : Common_msg.WAREHOUSE_ACCESSORY_TO_STORAGE_SHORT_VER).Replace("<BR>", Environment.NewLine);
				m_SelectCountLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.WEAPON_COUNT_SELECT), m_SelectAccessoriesList.Count, MAX_STORAGE_NUM);
			} 
			break;
		}
	}

	/// <summary>
	/// Only sell mode shows prices; storage mode leaves them alone.
	/// </summary>
	private void UpdatePriceLabels()
	{
		switch (m_Mode) {
		case MODE.SELL:
			UpdateAccessoryPriceLabels();
			break;
		case MODE.STORAGE:
			break;
		}
	}

	/// <summary>
	/// Unloads the icon, empties the selection, clears every highlight, hides the cursor and clears
	/// the passive skill panel. It does not touch the OK button, so callers refresh it afterwards.
	/// </summary>
	public void ClearSelect()
	{
		UnloadIconTexture();
		
		m_SelectAccessoriesList.Clear();
		for (var index = 0; index < m_AccessoryItemList.Count; index++) {
			var item = m_AccessoryItemList[index];
			item.OnSelect(false);
		}
		
		m_SelectCursor.SetActive(false);
		
		UpdatePassiveSkillInfo(null, 0);
		UpdateSelectCountLabel();
	}

	private void UpdateAccessoryIconSprite(AccessoryModel.Param accessory)
	{
		if (m_IconTexture != null) {
			var path = accessory.GetImagePath();
			// A load starts only when the path changes. The new path is recorded right away, while
			// the texture is assigned later in the async callback.
			if (m_LastIconPath != path) {
				if (m_LastIconPath != string.Empty) {
					UnloadIconTexture();
				}
				Singleton<ResourceManager>.I.LoadAsyncRequest(path,
				                                              this,
				                                              (asset) => {
					m_IconTexture.mainTexture = asset.asset as Texture2D;
				},
				                                              true
				);
				m_LastIconPath = path;
			}
		}
	}

	/// <summary>
	/// The OK button is enabled only with at least one selection; the mode decides whether the sell
	/// button or the storage button is updated.
	/// </summary>
	public void UpdateOKButton()
	{
		switch (m_Mode) {
		case MODE.SELL:
			SetButtonOKEnable(m_SelectAccessoriesList.Count > 0);
			break;
		case MODE.STORAGE:
			SetStorageButtonOKEnable(m_SelectAccessoriesList.Count > 0);
			break;
		}
	}

	private void UnloadIconTexture()
	{
		// The texture and path are always reset. The Unload call is skipped when the
		// ResourceManager singleton is not valid.
		if (m_LastIconPath != string.Empty) {
			m_IconTexture.mainTexture = null;
			if (Singleton<ResourceManager>.IsValid()) {
				Singleton<ResourceManager>.I.Unload(m_LastIconPath, this);
			}
			m_LastIconPath = string.Empty;
		}
	}
	
	public override void Resume()
	{
		base.Resume();
		// Clearing m_TempAccessory means UpdateButtonFavorite below reflects that no item is
		// focused.
		m_TempAccessory = null;
		UnloadIconTexture();
		ClearSelect();
		UpdateOKButton();
		UpdateSelectCountLabel();
		UpdateGoldLabel();
		UpdatePriceLabels();
		UpdateButtonFavorite();		
	}

	public void ReOpen()
	{
		// Resetting m_IsClosing lets OnButton accept input again after the list reopens.
		m_IsClosing = false;
		StartCoroutine(OpenEaseInRoutine(() => {}));
	}
	
	public override void OnButton(GameObject buttonObj)
	{
		// Input is ignored while a dialog is open, a page is moving, or the list is closing.
		if (Singleton<UIManager>.IsValid() && Singleton<UIManager>.I.CommonUI.IsOpenDialog()) {
			// ダイアログが開いている場合は動作しない
			return;
		}
		if (m_IsMovingPage || m_IsClosing) {
			return;
		}

		base.OnButton(buttonObj);
		
		switch (buttonObj.name) {
		case "Button Cancel":
			ClearSelect();
			Close();
			break;
		case "Button Decide":
			ProcessCheckRare();
			break;
		case "Button Storage Decide":
			ProcessCheckRare();
			break;
		case "Button Favorite":
			// The accessory that SetFavorite returns is dropped from the selection by uaId and its
			// item unhighlighted, matching the rule that favorites cannot be selected for sale.
			var rv1 = SetFavorite(true);
			if (rv1 != null) {
				foreach (var v in m_SelectAccessoriesList) {
					if (v.uaId == rv1.uaId) {
						m_SelectAccessoriesList.Remove(v);
						break;
					}
				}
				foreach (var w in m_AccessoryItemList) {
					if (w.m_Accessory.uaId == rv1.uaId) {
						w.OnSelect(false);
						break;
					}
				}
				UpdateSelectCountLabel();
				UpdateOKButton();
			}
			break;
		case "Button UnFavorite":
			SetFavorite(false);
			break;
		case "Button Weapon":
			SwitchWeaponEvent();
			break;
		case "Button Storage":
			if (UI_Inn.IsEnableStorage() == false) {
				UI_Inn.OpenLockStorageDialog();
			} else {
				SwitchStorageEvent();
			}
			break;
		case "Button Armory":
			SwitchStorageEvent();
			break;
		}
	}
	
	/// <summary>
	/// base.Close always runs, but a second call returns before another close routine starts.
	/// </summary>
	public override void Close()
	{
		base.Close();
		
		if (m_IsClosing) {
			return;
		}
		m_IsClosing = true;
		
		var closeRoutine = (Action)(()=> {
			Action callback = delegate {
				if (m_OnClose != null) {
					m_OnClose(null);
				}
			};
			
			// Pending favorite changes are sent first, and m_OnClose fires from their completion
			// callback.
			if (m_HasUpdateFavorite) {
				RequestAccessoryUpdateFavorite(callback);
			} else {
				callback();
			}
		});

		StartCoroutine(CloseEaseOutRoutine(closeRoutine));
	}

	/// <summary>
	/// Picks one of four saved sort settings by mode and direction, and the common setting for any
	/// other mode.
	/// </summary>
	protected override GlobalDataManager.CommonSaveData.AccessorySort getSortInfo ()
	{
		switch (m_Mode) {
			case MODE.SELL:
				if (IsStorage ()) {
					return Singleton<GlobalDataManager>.I.m_CommonSaveData.accessorySorts.sellStorage;
				} else {
					return Singleton<GlobalDataManager>.I.m_CommonSaveData.accessorySorts.sell;
				}
			case MODE.STORAGE:
				if (IsStorage ()) {
					return Singleton<GlobalDataManager>.I.m_CommonSaveData.accessorySorts.storageOut;
				} else {
					return Singleton<GlobalDataManager>.I.m_CommonSaveData.accessorySorts.storageIn;
				}
			default:
				return Singleton<GlobalDataManager>.I.m_CommonSaveData.accessorySorts.common;
		}
	}

	private void SwitchWeaponEvent()
	{
		// Pending favorite changes are sent before the switch callback runs; otherwise the
		// callback runs at once.
		if (m_HasUpdateFavorite) {
			RequestAccessoryUpdateFavorite(m_OnSwitchWeapon);
		} else {
			m_OnSwitchWeapon();
		}
	}
	
	private void SwitchStorageEvent()
	{
		if (m_HasUpdateFavorite) {
			RequestAccessoryUpdateFavorite(m_OnSwitchStorage);
		} else {
			if (m_OnSwitchStorage != null) {
				m_OnSwitchStorage();
			}
		}
	}
	
	/// <summary>
	/// An empty selection, or storage mode, closes at once. In sell mode, if any selected item has
	/// rar 3 or more, for example a selection with rar 1 and 3, a Yes/No dialog appears first. No
	/// keeps the screen open with the selection intact.
	/// </summary>
	private void ProcessCheckRare()
	{
		Action exec =
			() => {
				
				Close();
			};
		if (m_SelectAccessoriesList == null || m_SelectAccessoriesList.Count <= 0) {
			exec();
			return;
		}
		switch(m_Mode)
		{
		case MODE.SELL:
			break;
		case MODE.STORAGE:
			exec();
			return;
		}
		
		var rareAccs = m_SelectAccessoriesList.Where(x => x.rar >= 3).ToList();
		if (rareAccs.Count <= 0) {
			exec();
			return;
		}
		var mes = Singleton<MessageManager>.I.GetMessage(Common_msg.ACCESSORY_WARN_SELL_RARE);
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, mes, (Dialog.Result sel) => {
			if (sel == Dialog.Result.No) {
				return;
			}	
			exec();
		}, false);
		
	}

	/// <summary>
	/// The selection toggle comes last, so the cursor, skill info, icon and favorite button update
	/// even when the checks refuse the selection. m_TempAccessory is set before
	/// UpdateButtonFavorite reads it.
	/// </summary>
	private void OnClickItem(UI_AccessoryListItem item)
	{
		if (!m_SelectCursor.activeSelf) {
			m_SelectCursor.SetActive(true);
		}
		m_SelectCursor.transform.localPosition = item.transform.localPosition;
		UpdatePassiveSkillInfo(item.m_Accessory, 0);
		UpdateAccessoryIconSprite(item.m_Accessory);
		m_TempAccessory = item.m_Accessory;
		UpdateButtonFavorite();
		OnSelectItem(item);
	}
}
