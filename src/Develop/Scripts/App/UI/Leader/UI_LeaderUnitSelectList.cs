/*
 * Runs a leader-picking screen on top of UI_UnitSelectList, with one chosen unit in slot 0, rental
 * cards left out, and sort and filter choices read from and written to common save data. Clicking
 * a listed unit opens one shared UI_UnitMenu. Its callbacks hide this list, pass control to
 * editors or to the owner's handlers, and come back through Resume. Closing with a decision first
 * runs RequestCardUpdateFavorite, then sends the leader through DungeonUpdateTradingDeck and
 * stores the returned decks and cards. SetCurrentDungeonData must run before any of this, because
 * the deck checks, the server request and the menu callbacks all read m_CurrentData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UI_LeaderUnitSelectList : UI_UnitSelectList
{
	[SerializeField]
	protected Camera m_CharacterCamera;

	[SerializeField]
	private GameObject m_ButtonCancel;

	private UI_UnitMenu m_UnitMenu;

	/// <summary>
	/// Dungeon data whose decks[0] supplies the current leader and units. RequestDeckUpdate
	/// replaces its decks and cards with the server's copies.
	/// </summary>
	protected InfiniteTopModel.Param m_CurrentData;

	/// <summary>
	/// The owner's handler gets a completion callback. RequestDeckUpdate passes its own completion,
	/// so after a successful save the close goes ahead only if this handler invokes it.
	/// </summary>
	public Action<Action<bool>> OnUpdateUpdateUnitStatus;

	public Action<Action<bool>> OnLoadEquipmentSet;

	/// <summary>
	/// Sort and filter settings use the unitEdit fields of common save data, so any code reading
	/// those fields sees the same choices.
	/// </summary>
	protected override ConfigModel.Param.SortTypeCharacter SortType
	{
		get
		{
			return Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.unitEditType;
		}
		set
		{
			Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.unitEditType = value;
		}
	}

	protected override ConfigModel.Param.SortOrder SortOrder
	{
		get
		{
			return Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.unitEditOrder;
		}
		set
		{
			Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.unitEditOrder = value;
		}
	}

	protected override List<ConfigModel.Param.FilterTypeCharacter> FilterTypes
	{
		get
		{
			return Singleton<GlobalDataManager>.I.m_CommonSaveData.filter.unitEditFilterTypes;
		}
		set
		{
			Singleton<GlobalDataManager>.I.m_CommonSaveData.filter.unitEditFilterTypes = value;
		}
	}

	protected override UI_UnitListItem.ParamShowType SelectItemShowType
	{
		get
		{
			return UI_UnitListItem.ParamShowType.ALL;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		// The slot-0 item is built from a prefab and parented under the first slot. Vector3.back
		// sets it at z = -1, just in front of the slot.
		GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/SummonBattle/UI_UnitListItemMM")) as GameObject;
		gameObject.transform.parent = this.m_SlotUnits[0].transform;
		gameObject.transform.localScale = Vector3.one;
		gameObject.transform.localPosition = Vector3.back;
		UI_UnitListItem component = gameObject.GetComponent<UI_UnitListItem>();
		this.m_SelectUnitListItems[0] = component;
		// One menu is created per list and reused for every click. It starts hidden and sits at z
		// = -5 along with the sort list.
		GameObject menuObject = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_UnitMenu")) as GameObject;
		menuObject.transform.parent = base.transform;
		menuObject.transform.localScale = Vector3.one;
		menuObject.transform.localPosition = Vector3.zero;
		this.m_UnitMenu = menuObject.GetComponent<UI_UnitMenu>();
		this.m_UnitMenu.transform.localPosition = new Vector3(0f, 0f, -5f);
		this.m_UnitMenu.gameObject.SetActive(false);
		this.m_UnitSortList.transform.localPosition = new Vector3(0f, 0f, -5f);
		// The camera size is divided by the UI height ratio. For example, a size of 5 with a ratio
		// of 1.25 becomes 4.
		this.m_CharacterCamera.orthographicSize /= Singleton<UIManager>.I.DefaultPerActiveHeightRatio;
	}

	/// <summary>
	/// The already-selected check comes first, so a selected unit reports AlreadySelected even if
	/// RestrictFilterUnit would also flag it.
	/// </summary>
	protected override UI_UnitSelectList.Error IsSelectableItem(UI_UnitListItem item)
	{
		if (this.IsSelectedUnitItem(item))
		{
			return UI_UnitSelectList.Error.AlreadySelected;
		}
		if (this.RestrictFilterUnit(item.m_Unit, null))
		{
			return UI_UnitSelectList.Error.IsImmportant;
		}
		return UI_UnitSelectList.Error.None;
	}

	/// <summary>
	/// Compares the server's leader with slot 0 by ucId. OnCancelEvent calls this only after
	/// IsDeckValid has confirmed that slot 0 is set.
	/// </summary>
	protected bool IsDeckChanged()
	{
		bool result = false;
		if (this.m_SelectUnits.Length > 0)
		{
			UnitModel.Param handLeaderUnit = this.m_CurrentData.decks[0].HandLeaderUnit;
			result = (handLeaderUnit.ucId != this.m_SelectUnits[0].ucId);
		}
		return result;
	}

	/// <summary>
	/// Returns true at once when a leader is chosen. Otherwise it opens a Yes/No dialog and returns
	/// false right away. Input stays blocked until the dialog is answered, and onDiscard runs only
	/// on Yes.
	/// </summary>
	private bool IsDeckValid(Action onDiscard)
	{
		if (!this.IsEmptySelectUnits())
		{
			return true;
		}
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		base.EnableOverAll(true);
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.INN_DECK_EMPTY_BACK), delegate(Dialog.Result sel)
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			base.EnableOverAll(false);
			if (sel == Dialog.Result.Yes)
			{
				onDiscard.Invoke();
			}
		}, false);
		return false;
	}

	public override void OnCancelEvent(bool forceClose = false)
	{
		if (!this.IsDeckValid(delegate
		{
			this.Close(false);
		}))
		{
			return;
		}
		bool flag = this.IsDeckChanged();
		// forceClose skips the confirmation. A Yes in the confirmation closes with isDecide true,
		// which saves the change, and a No closes without saving.
		if (flag && !forceClose)
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.INN_DECK_CHANGE_CONFIRM), delegate(Dialog.Result sel)
			{
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				this.Close(sel == Dialog.Result.Yes);
			}, false);
		}
		else
		{
			this.Close(false);
		}
	}

	/// <summary>
	/// The menu is hidden first. When deciding, base.Close waits until UpdateDeck reports success.
	/// A refused retry in RequestDeckUpdate switches to the Fatal scene instead.
	/// </summary>
	public override void Close(bool isDecide)
	{
		if (this.m_UnitMenu != null)
		{
			this.m_UnitMenu.gameObject.SetActive(false);
		}
		if (isDecide)
		{
			this.UpdateDeck(this.m_SelectUnits, delegate
			{
				base.Close(isDecide);
			});
		}
		else
		{
			base.Close(isDecide);
		}
	}

	public override void OnButtonEvent(string message)
	{
		switch (message)
		{
		case "Button Decide":
			// Decide does nothing while slot 0 is empty.
			if (!this.IsEmptySelectUnits())
			{
				this.Close(true);
			}
			return;
		case "Button Cancel":
			this.OnCancelEvent(false);
			return;
		}
		base.OnButtonEvent(message);
	}

	protected override void OnClickItem(UI_UnitListItem item)
	{
		// These closures are rebuilt on every click and replace the menu's previous handlers, so
		// each click sets up the menu afresh.
		Action<UI_UnitMenu> onClose = delegate(UI_UnitMenu menu)
		{
			this.UpdateStockItems(false, 0f, false);
			menu.gameObject.SetActive(false);
		};
		Action<UI_UnitMenu> onClickWeaponChange = delegate(UI_UnitMenu menu)
		{
			if (this.m_OpenWeaponEdit != null)
			{
				menu.gameObject.SetActive(false);
				base.HideObjects();
				this.m_OpenWeaponEdit(menu.m_Unit, new Action(this.Resume));
			}
		};
		Action<UI_UnitMenu> onClickShowEnhanceTree = delegate(UI_UnitMenu menu)
		{
			if (this.m_OpenSoulTree != null)
			{
				menu.gameObject.SetActive(false);
				base.HideObjects();
				this.m_OpenSoulTree(menu.m_Unit, new Action(this.Resume));
			}
		};
		// After the owner refreshes unit status, the menu's unit is swapped for the matching fresh
		// object from decks[0].units by ucId. If no unit matches, the menu keeps its old object.
		// The costume and equipment-set callbacks below follow the same steps.
		Action onClickExBoardChange = delegate
		{
			this.OnUpdateUpdateUnitStatus(delegate(bool ret)
			{
				foreach (UnitModel.Param current in this.m_CurrentData.decks[0].units)
				{
					if (this.m_UnitMenu.m_Unit.ucId == current.ucId)
					{
						this.m_UnitMenu.m_Unit = current;
						break;
					}
				}
				this.Resume();
			});
		};
		Action onClickCostumeChange = delegate
		{
			this.OnUpdateUpdateUnitStatus(delegate(bool ret)
			{
				foreach (UnitModel.Param current in this.m_CurrentData.decks[0].units)
				{
					if (this.m_UnitMenu.m_Unit.ucId == current.ucId)
					{
						this.m_UnitMenu.m_Unit = current;
						break;
					}
				}
				this.Resume();
			});
		};
		Action<UnitModel.Param> onLoadEquipmentSet = delegate (UnitModel.Param u)
		{
			Action<bool> onComplete = delegate (bool ret)
			{
				foreach (UnitModel.Param current in this.m_CurrentData.decks[0].units)
				{
					if (this.m_UnitMenu.m_Unit.ucId == current.ucId)
					{
						this.m_UnitMenu.m_Unit = current;
						break;
					}
				}
				this.Resume();
			};
			this.OnLoadEquipmentSet(onComplete);
		};
		this.m_UnitMenu.m_OnClickWeaponChange = onClickWeaponChange;
		this.m_UnitMenu.m_OnClickAccessoryChange = new Action<UI_UnitMenu, int>(this.OnClickAccessoryChange);
		this.m_UnitMenu.m_OnClickShowEnhanceTree = onClickShowEnhanceTree;
		this.m_UnitMenu.m_OnClickExBoardChange = onClickExBoardChange;
		this.m_UnitMenu.m_OnClickCostumeChange = onClickCostumeChange;
		this.m_UnitMenu.m_OnClose = onClose;
		this.m_UnitMenu.Open(item.m_Unit, this.m_DisableSoulAndWeapon, true, false, false);
		this.m_UnitMenu.m_OnCompleteAdvanceJob = new Action(this.RefreshView);
		this.m_UnitMenu.m_OnLoadEquipmentSet = onLoadEquipmentSet;
		// The menu is switched on at the end of the frame rather than at once.
		base.StartCoroutine(this.ActivateUnitMane());
	}

	private void OnClickAccessoryChange(UI_UnitMenu unitMenu, int index)
	{
		unitMenu.gameObject.SetActive(false);
		base.HideObjects();
		// The accessory slot index is passed through to the editor together with Resume as the
		// return callback.
		Util.SafeInvoke<UnitModel.Param, Action, int>(this.m_OpenAccessoryEdit, unitMenu.m_Unit, new Action(this.Resume), index);
	}

	/// <summary>
	/// Does nothing while a scene change is under way, so an editor returning at that moment does
	/// not show this list again.
	/// </summary>
	private void Resume()
	{
		if (Singleton<OutGameManager>.I.IsChangingScene())
		{
			return;
		}
		base.ShowObjects();
		this.RefreshItems();
	}

	/// <summary>
	/// The favorite update always finishes before the deck request starts. A false result from the
	/// deck request ends in the Fatal scene.
	/// </summary>
	private void UpdateDeck(UnitModel.Param[] units, Action onComplete)
	{
		Action deckUpdate = delegate
		{
			this.RequestDeckUpdate(units, delegate(bool ret)
			{
				if (ret)
				{
					onComplete.Invoke();
				}
				else
				{
					SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
				}
			});
		};
		Singleton<OutGameManager>.I.RequestCardUpdateFavorite(delegate
		{
			deckUpdate.Invoke();
		});
	}

	private void RequestDeckUpdate(UnitModel.Param[] units, Action<bool> onComplete)
	{
		// Input stays blocked until the server responds. Every branch of the response clears the
		// block first.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		DungeonUpdateTradingDeckSendParam dungeonUpdateTradingDeckSendParam = new DungeonUpdateTradingDeckSendParam();
		dungeonUpdateTradingDeckSendParam.qid = this.m_CurrentData.qid;
		dungeonUpdateTradingDeckSendParam.hard = this.m_CurrentData.mode;
		dungeonUpdateTradingDeckSendParam.SetLeaderUeid(units[0]);
		Singleton<NetworkManager>.I.Request<DungeonUpdateTradingDeckSendParam, DungeonUpdateTradingDeck>(DungeonUpdateTradingDeck.URL, dungeonUpdateTradingDeckSendParam, delegate (DungeonUpdateTradingDeck ret)
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			switch (ret.Error)
			{
			case App.Network.Error.None:
				this.m_CurrentData.decks = ret.result.decks;
				this.m_CurrentData.cards = ret.result.cards;
				Singleton<GlobalDataManager>.I.m_Player.SetStockCards(ret.result.cards);
				Util.SafeInvoke<Action<bool>>(OnUpdateUpdateUnitStatus, onComplete);
				break;
			// A missing-equipment error shows the error text and then reports false.
			case App.Network.Error.ERR_DECK_NO_SET_EQUIPMENT:
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, delegate(Dialog.Result s)
				{
					Util.SafeInvoke<bool>(onComplete, false);
				});
				break;
			// The host-playing error still reports true, so a pending close goes ahead without the
			// leader being saved.
			case App.Network.Error.ERR_DECK_NOT_UPDATE_BY_HOST_PLAYING:
				Singleton<UIManager>.I.CommonUI.OpenLineDialog(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COOP_DECK_NOT_UPDATE_BY_HOST_PLAYING), (Action)null);
				Util.SafeInvoke<bool>(onComplete, true);
				break;
			// Other errors offer a retry. Yes sends the same units and completion again, with no
			// retry limit, and No switches to the Fatal scene.
			default:
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate(Dialog.Result s)
				{
					if (s == Dialog.Result.Yes)
					{
						this.RequestDeckUpdate(units, onComplete);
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

	/// <summary>
	/// Waits one end of frame before showing the menu that OnClickItem has just opened.
	/// </summary>
	private IEnumerator ActivateUnitMane()
	{
		yield return new WaitForEndOfFrame();
		this.m_UnitMenu.gameObject.SetActive(true);
		yield break;
	}

	/// <summary>
	/// Only deck 0 is used here, so switching decks is refused.
	/// </summary>
	protected override bool CanChangeDeck(int deckNo)
	{
		return false;
	}

	public void SetCurrentDungeonData(InfiniteTopModel.Param currentData)
	{
		this.m_CurrentData = currentData;
		this.SetDeckNo(0);
	}

	protected override bool IsValidSelectUnits()
	{
		return !this.IsEmptySelectUnits();
	}

	protected override void SetDeckNo(int deckNo)
	{
		// Leaves slot 0 as it is when there is no data, no deck, or no selection array.
		if (this.m_CurrentData == null || this.m_CurrentData.decks.Count <= 0 || this.m_SelectUnits.Length <= 0)
		{
			return;
		}
		this.m_SelectUnits[0] = this.m_CurrentData.decks[0].HandLeaderUnit;
	}

	public override void Setup(List<UnitModel.Param> units, bool disableSoulAndWeapon, Action<UnitModel.Param, UnitModel.Param[]> onClose)
	{
		base.Setup(this.GetValidateUnits(units), disableSoulAndWeapon, onClose);
	}

	/// <summary>
	/// Only slot 0 counts, so the selection is empty exactly when no leader is set.
	/// </summary>
	protected override bool IsEmptySelectUnits()
	{
		return this.m_SelectUnits[0] == null;
	}

	/// <summary>
	/// Copies the units in their given order, leaving out rental cards. An empty input gives an
	/// empty list.
	/// </summary>
	protected List<UnitModel.Param> GetValidateUnits(List<UnitModel.Param> units)
	{
		List<UnitModel.Param> list = new List<UnitModel.Param>();
		for (int i = 0; i < units.Count; i++)
		{
			UnitModel.Param param = units[i];
			if (!param.IsRentalCard)
			{
				list.Add(param);
			}
		}
		return list;
	}

	protected override bool IsInExploreUnit(UI_UnitListItem src, UI_UnitListItem dst)
	{
		return false;
	}
}
