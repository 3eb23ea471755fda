/*
 * Drives the weapon list screen across its modes (equipping, selling, trading, combining, storage
 * and others), with `mMode` switching behaviour throughout. `FilterWeapon` and
 * `FilterWeaponElement` decide which weapons the list keeps, using the exclusion set and flags
 * that the sort dialog writes back through the callback built in `SetupSortList`. The confirmation
 * steps take an `onComplete` continuation and call it either at once or only after the player
 * answers Yes, so a No stops the action. `ReadyToEaseInUI` must run before `EaseInUI`. `Close`
 * runs `CleanUp`, flushes pending favorite changes to the server, then plays the close animation,
 * whose list tween triggers `m_OnClose`.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using App.Network;

public partial class UI_WeaponEditList : MonoBehaviour
{
	protected bool FilterWeapon(WeaponModel.Param w)
	{
		// The trade-only and material-only flags are applied before the type list, so they still
		// hide weapons when `FilterTypes` is empty.
		if (ConfigShowTradeWeaponOnly == true) {
			if (!w.IsTradeOnlyWeapon()) {
				return false;
			}
		}
		
		if (ConfigShowMaterialWeaponOnly == true) {
			if (!w.IsMaterialOnlyWeapon()) {
				return false;
			}
		}
		
		// Every entry in `FilterTypes` excludes matching weapons, so an empty set keeps everything
		// that passed the flags above.
		if (FilterTypes.Count == 0) {
			return true;
		}
		
		// In EQUIPMENT mode the weapon-type entries are ignored; only the rarity, status and
		// element entries below apply.
		if(mMode != MODE.EQUIPMENT)
		{
			// Weapon types below RuneSaber map one to one onto the filter enum; types from
			// RuneSaber up are shifted to start at `FilterTypeWeapon.RuneSaber`. For example,
			// `RuneSaber + 2` maps to `FilterTypeWeapon.RuneSaber + 2`.
			if (FilterTypes.Contains ((ConfigModel.Param.FilterTypeWeapon)(w.WeaponType)) && w.WeaponType < Refer.WeaponType.RuneSaber ||
			    FilterTypes.Contains ((ConfigModel.Param.FilterTypeWeapon)((int)w.WeaponType - (int)Refer.WeaponType.RuneSaber + (int)ConfigModel.Param.FilterTypeWeapon.RuneSaber)) && w.WeaponType >= Refer.WeaponType.RuneSaber) {
				return false;
			}
		}
		
		// Rarity is one-based: rarity 1 maps to `Rarity1`, and rarity 3 maps to `Rarity1 + 2`. The
		// abnormal status is mapped through `ConvertAbnormalStateToFilterType`.
		if(FilterTypes.Contains((ConfigModel.Param.FilterTypeWeapon)(w.rarity + (int)ConfigModel.Param.FilterTypeWeapon.Rarity1 - 1)) ||
		   FilterTypes.Contains((ConfigModel.Param.FilterTypeWeapon)ConfigModel.Param.ConvertAbnormalStateToFilterType(w.stat))) {
			return false;
		}
		if(FilterWeaponElement(w) == false) 
		{
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Returns false when the weapon should be hidden because of its element.
	/// </summary>
	protected bool FilterWeaponElement(WeaponModel.Param w)
	{
		// A weapon without a change list is judged by its single element, offset from `ElemNone`,
		// so elem 0 maps to `ElemNone`.
		if(Util.Empty(w.changeList))
		{
			if(FilterTypes.Contains((ConfigModel.Param.FilterTypeWeapon)(w.elem + (int)ConfigModel.Param.FilterTypeWeapon.ElemNone)))
			{
				return false;
			}
		}
		else
		{
			// A weapon with a change list is kept if any one of its listed elements is not
			// excluded. It is hidden only when all of them are excluded, including when the list
			// yields no entries.
			for(int i = 0; i < w.changeList.Count(); i++)
			{
				if(!FilterTypes.Contains((ConfigModel.Param.FilterTypeWeapon)(w.changeList[i].elem + (int)ConfigModel.Param.FilterTypeWeapon.ElemNone)))
				{
					return true;
				}
			}
			return false;
		}
		return true;
	}

	/// <summary>
	/// The sort list prefab is created once and reused. Each call replaces `m_OnSortListClose`,
	/// whose closure captures this call's weapons, equipped weapon, equipments and unit, so later
	/// re-sorts rebuild from those same lists.
	/// </summary>
	protected void SetupSortList(List<WeaponModel.Param> weapons, WeaponModel.Param equipedWeapon, List<UnitModel.Param> equipments = null, UnitModel.Param unit = null)
	{
		if (m_SortList == null) {
			var go = UnityEngine.Object.Instantiate(Resources.Load ("UI/Prefabs/UI_WeaponSortList")) as GameObject;
			go.transform.parent = this.transform;
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = Vector3.zero;
			m_SortList = go.GetComponent<UI_WeaponSortList> ();
			m_SortList.gameObject.SetActive (false);
		}
		SetupSortButton ();
		
		m_OnSortListClose = (UI_WeaponSortList.Param ret) => {
			// When the dialog closes, it is hidden and the weapon object parent is shown again. A
			// null result means the dialog was closed without applying anything.
			if (m_SortList == null) {
				return;
			}
			m_SortList.gameObject.SetActive (false);
			if (m_WeaponObjectParent != null) {
				m_WeaponObjectParent.gameObject.SetActive (true);
			}
			if (ret == null) {
				return;
			}

			// `SequenceEqual` is order-sensitive, so the same filter entries in a different order
			// count as a change and trigger a rebuild.
			if (SortType != ret.SortType || SortOrder != ret.SortOrder || !FilterTypes.SequenceEqual(ret.FilterType) || ConfigShowTradeWeaponOnly != ret.ShowTradeWeaponOnly || ConfigShowMaterialWeaponOnly != ret.ShowMaterialWeaponOnly)
			{
				// Any change resets the list to the first page before it is rebuilt.
				m_CurrentListPageNum = 0;
				
				SortType = ret.SortType;
				SortOrder = ret.SortOrder;
				FilterTypes = ret.FilterType;
				ConfigShowTradeWeaponOnly = ret.ShowTradeWeaponOnly;
				ConfigShowMaterialWeaponOnly = ret.ShowMaterialWeaponOnly;
				// In these selection modes the temporary weapon is cleared before the rebuild, so
				// `OnAttachWeapon` below receives null with true.
				if (mMode == MODE.SELL || mMode == MODE.TRADE_PRIZE ||  mMode == MODE.TRADE_MATERIAL ||
				    mMode == MODE.CUSTOM_MATERIAL || mMode == MODE.STORAGE ||
				    mMode == MODE.TRADE_TICKET) {
					m_TempWeapon = null;
				}
				SetupWeapoList (weapons, equipedWeapon, equipments, unit, false);
				OnUpdateWeaponList (equipedWeapon);
				if (mMode == MODE.SELL ||  mMode == MODE.TRADE_PRIZE ||  mMode == MODE.TRADE_MATERIAL ||
				    mMode == MODE.CUSTOM_MATERIAL || mMode == MODE.STORAGE ||
				    mMode == MODE.TRADE_TICKET) {
					OnAttachWeapon (m_TempWeapon, true);
				}
				else {
					OnAttachWeapon (m_TempWeapon, false);
				}
				// Called again so the button label and highlight match the settings just applied.
				SetupSortButton ();
			}
		};
	}

	private void SetupSortButton()
	{
		// ソートボタンのラベル
		m_LabelSort.text = SortTypeToMessage (SortType);
		
		// ソートボタンの背景
		UISprite spr = m_LabelSort.transform.parent.GetComponent<UISprite> ();
		if (spr != null) {
			bool isFilter = false;
			// The button turns highlighted while any exclusion entry or either only-flag is
			// active.
			if (FilterTypes.Count > 0 || ConfigShowTradeWeaponOnly || ConfigShowMaterialWeaponOnly) {
				isFilter = true;
			}
			
			var sprite_name = (isFilter == false ? "btn_normal" : "btn_normal3");
			spr.SetSprite (sprite_name, false);
		}
	}

	/// <summary>
	/// Creates the page jump dialog once, hidden, under this object; later calls reuse it.
	/// </summary>
	protected void SetupPageJumpDialog()
	{
		if (m_PageJumpDialog == null) {
			var go = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_PageJumpDialog")) as GameObject;
			go.transform.parent = this.transform;
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = Vector3.zero;
			m_PageJumpDialog = go.GetComponent<UI_PresentPageJump>();
			m_PageJumpDialog.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Puts every panel in its pre-animation state; `EaseInUI` expects this to have run first.
	/// </summary>
	public void ReadyToEaseInUI()
	{
		if(mMode == MODE.EQUIPMENT) {
			m_EaseUnitName.ReadyToEaseIn();
			m_EaseModel.ReadyToEaseIn();
		} else {
			m_EaseGold.ReadyToEaseIn();
		}

		if (m_EaseCustom.target != null) {
			// The custom panel and the param panel are shown exclusively. In the custom,
			// combine-base and combine-detail modes the custom panel is shown and the param panel
			// hidden; otherwise the reverse.
			bool isFlag = (mMode == MODE.CUSTOM_SELECT || mMode == MODE.COMBINE_BASE || mMode == MODE.COMBINE_DETAIL);
			m_EaseCustom.target.gameObject.SetActive (isFlag);
			m_EaseCustom.ReadyToEaseIn ();
			if (m_EaseParam.target != null) {
				m_EaseParam.target.gameObject.SetActive (!isFlag);
			}
		}
		m_EaseParam.ReadyToEaseIn();
		m_EaseList.ReadyToEaseIn();
		m_EaseWeaponName.ReadyToEaseIn();
		m_EaseWeaponObject.ReadyToEaseIn();
		m_EaseBottom.ReadyToEaseIn();
		// デフォルトの非表示
		m_SpriteCursor.gameObject.SetActive(false);
	}

	/// <summary>
	/// Only panels that `ReadyToEaseInUI` enabled for the current mode are eased in.
	/// </summary>
	public void EaseInUI()
	{
		if(mMode == MODE.EQUIPMENT) {
			m_EaseUnitName.EaseIn(()=>{});
			m_EaseModel.EaseIn(()=>{});
		}
		
		if(mMode != MODE.EQUIPMENT) {
			m_EaseGold.EaseIn(()=>{});
		}
		if (m_EaseCustom.target != null) {
			bool isFlag = (mMode == MODE.CUSTOM_SELECT || mMode == MODE.COMBINE_BASE || mMode == MODE.COMBINE_DETAIL);
			if (isFlag) {
				m_EaseCustom.EaseIn(()=>{});
			}
		}
		m_EaseParam.EaseIn(()=>{});
		m_EaseList.EaseIn(()=>{});
		
		m_EaseWeaponName.EaseIn(()=>{});
		m_EaseWeaponObject.EaseIn(()=>{});
		
		m_EaseBottom.EaseIn(()=>{});
		
		// Clearing `m_IsClose` lets `Close` run again after the screen reopens.
		m_IsClose = false;
	}
	
	/// <summary>
	/// Shows the unit's character stats. In EQUIPMENT mode with a weapon that has a dedicated part,
	/// the expected atk, def and hit are shown and highlighted where they rise; otherwise the
	/// card's own dedicated values are shown unhighlighted.
	/// </summary>
	private void PutPlayerInfo(WeaponModel.Param weapon)
	{
		// unitCharacter
		if(m_Unit != null)
		{
			CardModel.Param cardParam = m_Unit.Card;
			if(mMode == MODE.EQUIPMENT && weapon != null && weapon.dedicatedWeapon != null)
			{
				WeaponModel.DedicatedWeapon dWeapon = weapon.dedicatedWeapon;
				SetCharaValue(m_LabelAtkChara
				              , m_AtkPowerUpIcon
				              , dWeapon.ExpectedAtk(cardParam)
				              , dWeapon.IsAtkUp(cardParam));
				SetCharaValue(m_LabelDefChara
				              , m_DefPowerUpIcon
				              , dWeapon.ExpectedDef(cardParam)
				              , dWeapon.IsDefUp(cardParam));
				SetCharaValue(m_LabelHitChara
				              , m_HitPowerUpIcon
				              , dWeapon.ExpectedHit(cardParam)
				              , dWeapon.IsHitUp(cardParam));
			}
			else
			{
				SetCharaValue(m_LabelAtkChara
				              , m_AtkPowerUpIcon
				              , (int)cardParam.dedicatedWeapon.atk, false);
				SetCharaValue(m_LabelDefChara
				              , m_DefPowerUpIcon
				              , (int)cardParam.dedicatedWeapon.def, false);
				SetCharaValue(m_LabelHitChara
				              , m_HitPowerUpIcon
				              , (int)cardParam.dedicatedWeapon.hit, false);
				
				
			}
			SetUnitParam (m_Unit);
		}
	}
	
	/// <summary>
	/// A null label or icon is skipped. The highlight colour and the power-up icon follow the same
	/// flag.
	/// </summary>
	private void SetCharaValue(UILabel label, GameObject icon, int val, bool isDedicatedUp)
	{
		if(label != null)
		{
			label.text = val.ToString();
			label.color = isDedicatedUp ? dedicatedColor : defaultColor;
		}
		
		if(icon != null)
		{
			icon.SetActive(isDedicatedUp);
		}
	}

	public void SetUnitParam(UnitModel.Param unitParam)
	{
		// キャラクター項目
		for(int i = 0; i < m_InnWeaponSpritePlayerRarities.Count(); i++)
		{
			if(i < unitParam.Card.rarity)
			{
				m_InnWeaponSpritePlayerRarities[i].gameObject.SetActive(true);
				m_InnWeaponSpritePlayerRarities[i].spriteName = unitParam.Card.GetRaritySpriteName();
			}
			else
			{
				m_InnWeaponSpritePlayerRarities[i].gameObject.SetActive(false);
			}
		}
		
		m_InnWeaponLabelName.text = unitParam.Card.name;
		m_InnWeaponLabelPlayerLV.text = unitParam.Level.ToString();
		m_InnWeaponSpritePlayerElm.spriteName = unitParam.Card.GetWeaponIconSpriteName();
		m_WeaponIconAdjuster.Apply(unitParam.Card, m_InnWeaponSpritePlayerElm);
		m_InnWeaponSpritePlayerElmFoot.spriteName = WeaponModel.Param.GetSpriteElmName(unitParam.Weapon.WeaponType);
	}

	/// <summary>
	/// Returns the unit that currently equips the last chosen list item, or null when no item was
	/// chosen.
	/// </summary>
	public UnitModel.Param GetSnatchedUnit()
	{
		if (m_WeaponListItemLast == null) {
			return null;
		}
		return m_WeaponListItemLast.m_EquipedUnit;
	}

	/// <summary>
	/// In EQUIPMENT mode, asks before taking a weapon that another unit equips. It continues
	/// silently when the weapon is unequipped, already on `m_Unit`, or when the screen is in any
	/// other mode.
	/// </summary>
	private void ProcessEquipedWeapon(Action onComplete)
	{
		if (m_WeaponListItemLast == null) {
			onComplete ();
			return;
		}
		
		UnitModel.Param snatchedUnit = m_WeaponListItemLast.m_EquipedUnit;
		
		if(snatchedUnit == null)
		{
			onComplete();
			return;
		}
		
		if(mMode == MODE.EQUIPMENT)
		{
			if(m_Unit != null && m_Unit.ucId == snatchedUnit.ucId) {
				onComplete();
				return;
			}

			string message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_EQUIP_CONFIRM_SWAP), snatchedUnit.Name);
			// Answering No returns without calling `onComplete`, which cancels the action.
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message, (sel) => {
				if (sel == Dialog.Result.No) {
					return;
				}
				onComplete();
			}, false);
		} else {
			onComplete();
		}
	}

	/// <summary>
	/// Asks for confirmation only in EQUIPMENT mode, when both the unit's card and the chosen
	/// weapon carry an element and those elements differ.
	/// </summary>
	private void CheckWeaponElement(Action onComplete)
	{
		if(mMode != MODE.EQUIPMENT)
		{
			onComplete();
			return;
		}
		
		if(m_Unit == null || m_Unit.Card.HasElement == false)
		{
			onComplete ();
			return;
		}
		
		if(m_TempWeapon == null || m_TempWeapon.HasElementDamage() == false)
		{
			onComplete();
			return;
		}
		
		if(m_TempWeapon.elem == m_Unit.Card.elementType)
		{
			onComplete();
			return;
		}
		
		// `elementList` is indexed by element type to find the message id for the element name.
		// Each side shows that name followed by its element attack value.
		string currentElm = string.Format ("{0} {1}", Singleton<MessageManager>.I.GetMessage ((Message.Common_msg)elementList[m_Unit.Card.elementType]), m_Unit.Card.elementAtk);
		string weaponElm = string.Format ("{0} {1}", Singleton<MessageManager>.I.GetMessage ((Message.Common_msg)elementList[m_TempWeapon.elem]), m_TempWeapon.elemAtk);
		string message = string.Format (Singleton<MessageManager>.I.GetMessage (Message.Common_msg.WEAPON_EQUIP_DIFF_ELEM), currentElm, weaponElm);
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message, (sel) => {
			if (sel == Dialog.Result.No) {
				return;
			}
			onComplete();
		}, false);
	}

	/// <summary>
	/// In SELL mode, asks before selling when any selected weapon has a `rar` at or above
	/// `RARITY_SELL_WARN`.
	/// </summary>
	private void ProcessCheckRare(Action onComplete)
	{
		if(mMode != MODE.SELL) {
			onComplete();
			return;
		}
		
		if(m_SelectWeapons == null) {
			onComplete();
			return;
		}
		
		//レア度の高い武器が選択されていたら確認
		List<WeaponModel.Param> warnWeapons = m_SelectWeapons.Where(x => x.rar >= RARITY_SELL_WARN).ToList();
		if(warnWeapons.Count == 0) {
			onComplete();
			return;
		}
		
		string message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_WARN_SELL_RARE);
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message, (sel) =>
		                                           {
			if (sel == Dialog.Result.No) {
				// On No the OK button is enabled again so the player can change the selection.
				SetButtonOKEnable (true);
			} else {
				onComplete();
			}
		}, false);
	}

	private void ProcessCheckTradeMaterial(Action onComplete)
	{
		if(mMode != MODE.TRADE_MATERIAL) {
			onComplete();
			return;
		}
		
		if(m_SelectWeapons == null) {
			onComplete();
			return;
		}
	}

	/// <summary>
	/// In COMBINE_DETAIL mode, asks before combining when a selected weapon or accessory reaches
	/// its warning rarity.
	/// </summary>
	private void ProcessCheckCombineMaterial(Action onComplete)
	{
		if(mMode != MODE.COMBINE_DETAIL) {
			onComplete();
			return;
		}
		
		// `&&` binds tighter than `||`, so this skips the check when both selection lists are
		// null, or when no custom weapon is set.
		if(m_SelectWeapons == null && m_SelectAccessoriesList == null || m_TempCustomWeapon == null) {
			onComplete();
			return;
		}
		
		//レア度の高い武器が選択されていたら確認
		bool isFlag = false;
		// Weapons are checked first; accessories are checked only if no weapon triggered the
		// warning, each against its own threshold.
		if (m_SelectWeapons != null && m_SelectWeapons.Count > 0) {
			var warnWeapons = m_SelectWeapons.Where (x => x.rar >= RARITY_COMBINE_WARN).ToList();
			isFlag = (warnWeapons.Count > 0);
		}
		if (isFlag == false && m_SelectAccessoriesList != null && m_SelectAccessoriesList.Count > 0) {
			var warnAccessories = m_SelectAccessoriesList.Where (x => x.rar >= RARITY_COMBINE_ACCESSORY_WARN).ToList ();
			isFlag = (warnAccessories.Count > 0);
		}
		
		if (isFlag == false) {
			onComplete();
			return;
		}
		
		string message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_WARN_CUSTOM_RARE);
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message, (sel) =>
		                                           {
			if (sel == Dialog.Result.No) {
				// On No the custom button is enabled again rather than continuing.
				SetButtonCustomEnable(true);
			} else {
				onComplete();
			}
		}, false);
	}

	public void ShowGoldWindow(bool isShow)
	{
		m_EaseGold.target.SetActive(isShow);
	}



	/// <summary>
	/// Resets the player camera's projection and sets its obliqueness to zero, destroys the player
	/// model, then clears the list items.
	/// </summary>
	public void CleanUp()
	{
		if(cameraPlayer != null)
		{
			cameraPlayer.ResetProjectionMatrix();
			FieldCamera.SetObliqueness(cameraPlayer, 0.0f, 0.0f);
		}
		
		if(m_Player != null) {
			UnityEngine.Object.Destroy(m_Player.gameObject);
		}
		ClearList ();
	}


	public void Close(bool isDecide)
	{
		// Ignores repeated calls and calls made while the screen is still opening. `m_IsClose`
		// stays set until `EaseInUI` clears it.
		if (m_IsClose || m_isInOpenProcessing) {
			return;
		}
		
		m_IsClose = true;
		CleanUp ();
		
		Action onComplete = () =>
		{
			// A cancelled close reports the originally equipped weapon; a decided close reports
			// the temporary choice.
			Util.SafeInvoke(m_OnClose, isDecide == false ? m_EquipedWeapon : m_TempWeapon);
		};
		
		// Unsaved favorite changes are sent first, and the close animation starts only after the
		// server accepts them.
		if (m_HasUpdateFavorite == true) {
			RequestWeaponUpdateFavorite (() =>
			{
				m_HasUpdateFavorite = false;
				PlayCloseAnimation (onComplete);
			});
		}
		else {
			PlayCloseAnimation (onComplete);
		}
	}
	
	/// <summary>
	/// Force-closes the sort list and page jump dialog and hides the cursor so nothing stays on
	/// screen during the ease out.
	/// </summary>
	private void PrePlayCloseAnimation()
	{
		CloseSortListForce ();
		ClosePageJumpDialogForce ();
		m_SpriteCursor.gameObject.SetActive (false);
	}
	
	private void PlayCloseAnimation(Action onComplete)
	{
		PrePlayCloseAnimation ();

		if(mMode == MODE.EQUIPMENT) {
			m_EaseUnitName.EaseOut(()=>{});
		}
		
		if(mMode != MODE.EQUIPMENT) {
			m_EaseGold.EaseOut(()=>{});
		}
		if (m_EaseCustom.target != null && m_EaseCustom.target.activeSelf) {
			m_EaseCustom.EaseOut(()=>{});
		}
		m_EaseParam.EaseOut(()=>{});
		// Only the list tween's completion calls `onComplete`; the other tweens run without a
		// callback.
		m_EaseList.EaseOut(()=>{
			onComplete();
		});
		
		m_EaseWeaponName.EaseOut(()=>{});
		m_EaseWeaponObject.EaseOut(()=>{});
		
		m_EaseBottom.EaseOut(()=>{});
	}
	
	/// <summary>
	/// Sends the storage number and the current stock weapons, blocking input with the frontal
	/// collider while the request is pending.
	/// </summary>
	public void RequestWeaponUpdateFavorite(Action onComplete = null)
	{
		WeaponUpdateFavoriteSendParam sendParam = new WeaponUpdateFavoriteSendParam();
		sendParam.SetupParam (StorageNo, StockWeapons);

		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<WeaponUpdateFavoriteSendParam, WeaponUpdateFavoriteModel>(
			WeaponUpdateFavoriteModel.URL, sendParam, 
			(resModel) => {
				Error error = resModel.Error;
				if (error != Error.None) {
					// Yes retries with the same `onComplete`, and the collider stays on across the
					// retry. No clears the collider and switches to the fatal scene.
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, resModel.Error, (s) => {
						if(s == Dialog.Result.Yes) {
							RequestWeaponUpdateFavorite(onComplete);
						} else {
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
				} else {
					// The server's weapon list replaces the local stock, and decks are refreshed
					// to match before the continuation runs.
					StockWeapons = resModel.result.weapons;
					Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

					if (onComplete != null) {
						onComplete ();
					}
				}
			}, string.Empty);
	}

	/// <summary>
	/// Sends only when favorites have changed; otherwise it calls `onComplete` at once, which may
	/// be null.
	/// </summary>
	public void menuButtonWeaponUpdate(Action onComplete = null)
	{
		if (m_HasUpdateFavorite == true) {
			RequestWeaponUpdateFavorite (onComplete);
		}
		else if (onComplete != null) {
			onComplete ();
		}
	}

	/// <summary>
	/// Each item unloads its object before it is destroyed. The scroll panel is then reset to the
	/// origin, and resources held for this screen are released.
	/// </summary>
	public void ClearList()
	{
		foreach (var item in m_WeaponCombineItems)
		{
			item.UnloadObject();
			Destroy(item.gameObject);
		}
		m_WeaponCombineItems.Clear();
		foreach (var item in m_WeaponListItems)
		{
			item.UnloadWeaponObject();
			Destroy(item.gameObject);
		}
		m_WeaponListItems.Clear();
		
		Util.ClearPanelScroll(m_WeaponList, Vector3.zero);
		
		Singleton<ResourceManager>.I.Unload (this);
	}

	public void OnUpdatePageInfo()
	{
		// Skipped while a page move is running.
		if (isMovingPage == true) {
			return;
		}

		if(m_WeaponListItems != null)
		{
			// Page numbers are stored zero-based and shown one-based. With a current page of 0 and
			// a max of 2, the label reads "1/3", the right arrow shows and the left arrow hides.
			int curPage = m_CurrentListPageNum + 1;
			int lastPage = m_MaxListPageNum + 1;
			

			// 武器カウンタ
			m_LabelWeaponCount.text = m_TotalWeaponCount.ToString("#,0");
			m_LabelWeaponMax.text = MaxWeapon.ToString ("#,0");
			
			// ページカウンタ
			m_LabelPageCount.text = string.Format("{0}/{1}", curPage, lastPage);
			
			// ページ送りアイコン
			if(curPage < lastPage)
			{
				// `activeSelf` is checked first so `SetActive` runs only when the arrow's state
				// actually changes.
				if (m_SpriteCursorRight.gameObject.activeSelf == false) {
					m_SpriteCursorRight.gameObject.SetActive (true);
				}
			}
			else {
				if (m_SpriteCursorRight.gameObject.activeSelf == true) {
					m_SpriteCursorRight.gameObject.SetActive (false);
				}
			}
			
			// ページ戻りアイコン
			if (curPage > 1) {
				if (m_SpriteCursorLeft.gameObject.activeSelf == false) {
					m_SpriteCursorLeft.gameObject.SetActive (true);
				}
			}
			else {
				if (m_SpriteCursorLeft.gameObject.activeSelf == true) {
					m_SpriteCursorLeft.gameObject.SetActive (false);
				}
			}
		}
		else
		{
			m_SpriteCursorLeft.gameObject.SetActive(false);
			m_SpriteCursorRight.gameObject.SetActive(false);
			m_LabelWeaponCount.text = "-";
			m_LabelPageCount.text = "-/-";
		}
	}
	
	private void OnUpdateWeaponList(WeaponModel.Param equipedWeapon)
	{
		// 武器リスト系アップが字をまとめて変更する
		
		OnUpdatePageInfo();
		
		// 武器の属性アイコン
		if(equipedWeapon == null || mMode == MODE.QUEST_ENHANCE)
		{
			m_SpriteWeaponElm.gameObject.SetActive(false);
		}
		else
		{
			m_SpriteWeaponElm.gameObject.SetActive(true);
			m_SpriteWeaponElm.spriteName = WeaponModel.Param.GetSpriteElmName(equipedWeapon.WeaponType);
		}
	}

	/// <summary>
	/// A null weapon leaves the previous status display unchanged.
	/// </summary>
	public void SetWeaponStatus(WeaponModel.Param weapon)
	{
		if (weapon == null) {
			return;
		}
		
		// LVテキスト
		m_LabelLevel.gameObject.SetActive (true);
		m_LabelLevel.text = string.Format ("{0}/{1}", weapon.level, weapon.levelMax);
		
		// レアリティの星
		foreach (var data in m_SpriteRare.Select((v, i) => new { v, i })) {
			data.v.spriteName = weapon.GetRarityStarSpriteName(false);
			data.v.gameObject.SetActive(data.i < weapon.rarity);
		}
		foreach (var v in m_SpriteEvolFrame.Select((v, i) => new { v, i }))
		{
			v.v.gameObject.SetActive (v.i < weapon.evolMax);
		}
		foreach (var v in m_SpriteEvolIcon.Select((v, i) => new { v, i }))
		{
			v.v.spriteName = weapon.GetSpriteElmName();
			v.v.gameObject.SetActive (v.i <= weapon.evolStep);
		}
	}
	
	
	/// <summary>
	/// The enhancement labels and sprites are toggled only when `_existEnhanceLabel` is true. The
	/// status labels' local x is set to the enhanced or plain offset.
	/// </summary>
	private void InitWeaponStatusLabelPos(bool _existEnhanceLabel, bool isEnhanced)
	{
		Vector3 atkLabelPos = m_LabelAtk.transform.position;
		Vector3 defLabelPos = m_LabelDef.transform.position;
		Vector3 hitLabelPos = m_LabelHit.transform.position;
		Vector3 elmLabelPos = m_LabelElm.transform.position;
		
		atkLabelPos.x = defLabelPos.x = hitLabelPos.x = elmLabelPos.x = 0f;
		
		m_LabelAtk.transform.position = atkLabelPos;
		m_LabelDef.transform.position = defLabelPos;
		m_LabelHit.transform.position = hitLabelPos;
		m_LabelElm.transform.position = elmLabelPos;
		
		if(_existEnhanceLabel == true){
			m_labelEnhanceAtk.gameObject.SetActive (isEnhanced);
			m_labelEnhanceDef.gameObject.SetActive (isEnhanced);
			m_labelEnhanceHit.gameObject.SetActive (isEnhanced);
			m_labelEnhanceElem.gameObject.SetActive(isEnhanced);
			
			m_SpriteEnhanceAtk.gameObject.SetActive (isEnhanced);
			m_SpriteEnhanceDef.gameObject.SetActive (isEnhanced);
			m_SpriteEnhanceHit.gameObject.SetActive (isEnhanced);
			m_SpriteEnhanceElem.gameObject.SetActive(isEnhanced);
		}
		
		if (isEnhanced) {
			m_LabelAtk.transform.SetLocalPositionX(ENHANCED_STATUS_LABEL_MOVE_VOL);
			m_LabelDef.transform.SetLocalPositionX(ENHANCED_STATUS_LABEL_MOVE_VOL);
			m_LabelHit.transform.SetLocalPositionX(ENHANCED_STATUS_LABEL_MOVE_VOL);
			m_LabelElm.transform.SetLocalPositionX(ENHANCED_STATUS_LABEL_MOVE_VOL);
		} else {
			m_LabelAtk.transform.SetLocalPositionX(STATUS_LABEL_MOVE_VOL);
			m_LabelDef.transform.SetLocalPositionX(STATUS_LABEL_MOVE_VOL);
			m_LabelHit.transform.SetLocalPositionX(STATUS_LABEL_MOVE_VOL);
			m_LabelElm.transform.SetLocalPositionX(STATUS_LABEL_MOVE_VOL);
		}
	}
}
