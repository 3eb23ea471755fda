/*
 * Drives part of the weapon edit list screen. Button presses are routed by GameObject name to
 * paging, the equip, custom and storage flows, favorite toggling and the detail menus. The same
 * code refreshes the money display, the equip icons, the tutorial finger and the combine gauges,
 * and sends the weapon skill detail and unequip requests, each of which offers retry or a fatal
 * exit when it fails. State shared across these paths includes mMode, m_TempWeapon (the weapon
 * being shown), the selected material lists and m_HasUpdateFavorite, which holds back the server
 * favorite sync until a screen transition. The nested GameObjectEase slides a target between a
 * hidden position and its local origin.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Message;
using App.Network;

public partial class UI_WeaponEditList : MonoBehaviour
{


#region WeaponSkillDetailSend

	/// <summary>
	/// Requests skill detail for wId, copies only wsDesc1 and wsSp1 into m_TempWeapon, then calls
	/// onComplete. On error a Yes/No dialog opens: Yes resends with the same arguments, with no
	/// limit on retries, and No clears the blocker and moves to the Fatal out-game scene without
	/// calling onComplete.
	/// </summary>
	private void SendRequestWeaponSkill( int wId , Action onComplete ) {
		var param = new WeaponSkillDetailSendParam();
		param.wId = wId;

		Singleton<NetworkManager>.I.Request<WeaponSkillDetailSendParam, WeaponSkillDetailModel>(WeaponSkillDetailModel.URL, param, ( result ) => {
			App.Network.Error error = result.Error;
			if (error != App.Network.Error.Success) {
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, result.Error, (s) => {
					if(s == Dialog.Result.Yes) {
						SendRequestWeaponSkill(wId, onComplete);
					}
					else {
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				return;
			}

			// The frontal collider is cleared here on success but is not set in this method.
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			// 詳細情報をサーバから取得して上書するだけとする。
			m_TempWeapon.wsDesc1 = result.result.weaponDetail.wsDesc1;
			m_TempWeapon.wsSp1 = result.result.weaponDetail.wsSp1;

			// 詳細リストを表示する。
			onComplete();

		});
	}
#endregion

	#region UI Events

	/// <summary>
	/// 汎用ボタンイベント.
	/// </summary>
	/// <param name="buttonObj">Button object.</param>
	public void OnButton(GameObject buttonObj)
	{
		// While any common dialog is open, every button is ignored, paging included. IsValid keeps
		// this check from running when no UIManager exists.
		if ( Singleton<UIManager>.IsValid() ) {
			if ( Singleton<UIManager>.I.CommonUI.IsOpenDialog() ) {
				return;
			}
		}

		// Buttons are told apart only by GameObject name, so renaming a cursor sprite object or a
		// button in the scene changes the routing.
		if (buttonObj.name == m_SpriteCursorRight.gameObject.name)
		{//右送り
			// The page index stays within 0..m_MaxListPageNum inclusive. For example, with max 3
			// and current 3, a right press returns at once. The index changes before the page
			// coroutine starts.
			if (isMovingPage || (m_CurrentListPageNum + 1 > m_MaxListPageNum))
				return;
			m_CurrentListPageNum++;
			StartCoroutine(NextPage());
			return;
		}
		else if(buttonObj.name == m_SpriteCursorLeft.gameObject.name)
		{//左送り
			if (isMovingPage || (m_CurrentListPageNum - 1 < 0))
				return;
			m_CurrentListPageNum--;
			StartCoroutine(PrevPage());
			return;
		}
		else
		if (isMovingPage) {
			return;
		}
		if (m_IsClose) {
			return;
		}
		switch (buttonObj.name)
		{
		case "Button Decide":
			// The three checks are chained through callbacks, so Close(true) runs only if each
			// step calls its continuation. The OK button is disabled as soon as the chain starts.
			ProcessEquipedWeapon(() => {
				CheckWeaponElement(() => {
					ProcessCheckRare(() => Close(true));
				});
			});
			this.SetButtonOKEnable(false);
			break;

		case "Button Custom":
			ProcessEquipedWeapon(() => {
				ProcessCheckCombineMaterial(() => Close(true));
			});
			this.SetButtonCustomEnable(false);
			break;
		// Storage decide closes at once, without the equipped-weapon checks.
		case "Button Storage Decide":
			SetButtonOKEnable(false);
			Close(true);
			break;
		case "Button Cancel":
			OnCancelEvent();
			break;

		case "Button WeaponSkillDetail":
			OpenWeaponSkillDetail();
			break;
		case "Button Slot Skill":
			OpenWeaponCustomSkillDetail();
			break;

		case "Button WeaponAppearanceChangeMenu":
			OpenWeaponAppearanceChangeMenu();
			break;
		case "Button WeaponElementChangeMenu":
			OpenWeaponElementChangeMenu();
			break;

		case "Button Favorite":
			SetFavorite(true);
			break;
		case "Button UnFavorite":
			SetFavorite(false);
			break;

		case "Button Rotation":
		// Both names open the same sort list.
		case "UI_WeaponEdit_FilterActiveButton":
			OnOpenSortListEvent();
			break;
		case "Button PageNum":
			OnOpenPageJumpDialogEvent();
			break;
		case "Button Description":
			// The three description buttons share one callback, and each press does nothing if
			// that callback is unset.
			if ( m_OnClickDescription != null ) {
				m_OnClickDescription();
			}
			break;
		case "Button Custom Description":
			if ( m_OnClickDescription != null ) {
				m_OnClickDescription();
			}
			break;
		case "Button Combine Description":
			if ( m_OnClickDescription != null ) {
				m_OnClickDescription();
			}
			break;

		case "Button Accessory":
			// The same button leads to the equipment path or the shop path, depending on mode.
			if(mMode == MODE.EQUIPMENT) TransAccessoryEquipment();
			else TransAccessoryShop();
			break;
		case "Button Storage":
			// Storage checks the inn storage unlock first, while Armory goes straight to
			// TransStorage.
			if( UI_Inn.IsEnableStorage() == false ) {
				UI_Inn.OpenLockStorageDialog();
			} else {
				TransStorage();
			}
			break;
		case "Button Armory":
			TransStorage();
			break;
		}
	}

	/// <summary>
	/// Any pending favorite change is sent before the transition. If the weapon was modified, the
	/// user is asked to confirm: Yes applies m_TempWeapon through the update callback and to the
	/// unit, and that branch does not itself call m_OnSwitchAccessory. No restores the equipped
	/// weapon and then switches.
	/// </summary>
	void TransAccessoryEquipment() {
		Action onTransition = () => {
			if( IsModifyWeapon() ) {
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Common_msg.INN_WEAPON_CHANGE_CONFIRM), (Dialog.Result sel)=>{
					if (sel == Dialog.Result.Yes) {
						m_OnUpdateWeapon(m_TempWeapon);
						m_Unit.Weapon = ( m_TempWeapon );
					} else {
						m_TempWeapon = m_EquipedWeapon;
						OnAttachWeapon( m_EquipedWeapon );

						m_OnSwitchAccessory();
					}
				},false);
			} else {
				m_OnSwitchAccessory();
			}
		};

		// The flag is cleared only inside the request callback, after the server answers.
		if(m_HasUpdateFavorite) {
			RequestWeaponUpdateFavorite(() => {
				m_HasUpdateFavorite = false;
				onTransition();
			});
		} else {
			onTransition();
		}
	}

	/// <summary>
	/// The shop path runs no modification check and only flushes a pending favorite change first.
	/// </summary>
	void TransAccessoryShop() {
		if(m_HasUpdateFavorite) {
			RequestWeaponUpdateFavorite(() => {
				m_HasUpdateFavorite = false;
				m_OnSwitchAccessory();
			});
		} else {
			m_OnSwitchAccessory();
		}
	}

	/// <summary>
	/// The pending favorite change is still sent when m_OnSwitchStorage is null. Only the switch
	/// itself is skipped.
	/// </summary>
	void TransStorage() {
		if(m_HasUpdateFavorite) {
			RequestWeaponUpdateFavorite(() => {
				m_HasUpdateFavorite = false;
				if (m_OnSwitchStorage != null) {
					m_OnSwitchStorage();
				}
			});
		} else if (m_OnSwitchStorage != null) {
			m_OnSwitchStorage();
		}
	}

	/// <summary>
	/// 武器状態変化メニューボタンを設定する.
	/// </summary>
	private void SetWeaponStatusChangeButton( ) {
		// Both menu buttons must exist. Otherwise visibility and layout are left unchanged.
		if( m_ButtonWeaponAppearanceChangeMenu == null || m_ButtonWeaponElementChangeMenu == null ) {
			return;
		}

		var pos = m_WeaponSkillButtonParent.localPosition;

		// The appearance flag takes priority over the element change list. The skill button parent
		// moves to x -72 when either menu button shows, and to 0 when neither does.
		if( m_TempWeapon != null && m_TempWeapon.appearanceFlag == 1 ) {
			m_ButtonWeaponAppearanceChangeMenu.gameObject.SetActive(true);
			m_ButtonWeaponElementChangeMenu.gameObject.SetActive(false);
			pos.x = -72;
		} else if( m_TempWeapon != null && Util.Empty( m_TempWeapon.changeList ) == false ) {
			m_ButtonWeaponAppearanceChangeMenu.gameObject.SetActive(false);
			m_ButtonWeaponElementChangeMenu.gameObject.SetActive(true);

			// The element button shows but is disabled when changeList has exactly one entry. For
			// example, 1 entry gives a disabled button and 3 entries give an enabled one.
			bool enable = m_TempWeapon.changeList.Count() != 1;
			m_ButtonWeaponElementChangeMenu.gameObject.GetComponent<UIButton>().isEnabled = enable;
			pos.x = -72;
		} else {
			m_ButtonWeaponAppearanceChangeMenu.gameObject.SetActive(false);
			m_ButtonWeaponElementChangeMenu.gameObject.SetActive(false);
			pos.x = 0;
		}

		m_WeaponSkillButtonParent.localPosition = pos;
	}

	/// <summary>
	/// Skill status 1 is always shown and status 2 is always hidden. Then either the detail button
	/// or the "none" sprite shows, and a null m_TempWeapon counts as having no skill.
	/// </summary>
	void SetWeaponSkillButton() {
		if(m_ObjStatusWeaponSkill2 != null) {
			m_ObjStatusWeaponSkill2.SetActive(false);
		}
		if(m_ObjStatusWeaponSkill1 != null) {
			m_ObjStatusWeaponSkill1.SetActive(true);
		}

		// 武器スキルがある場合
		if (m_TempWeapon != null && m_TempWeapon.HasWewponSkill == true) {
			if(m_buttonSkillDetail != null) {
				m_buttonSkillDetail.gameObject.SetActive(true);
			}
			if(m_spriteWeaponSkillNone != null) {
				m_spriteWeaponSkillNone.gameObject.SetActive(false);
			}
		}
		else {// なし
			if(m_buttonSkillDetail != null) {
				m_buttonSkillDetail.gameObject.SetActive(false);
			}
			if(m_spriteWeaponSkillNone != null) {
				m_spriteWeaponSkillNone.gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// お気に入り設定処理.
	/// </summary>
	/// <param name="isFavorite">If set to <c>true</c> is favorite.</param>
	void SetFavorite(bool isFavorite)
	{
		if (m_TempWeapon == null)
		{
			return;
		}
		// Weapons with UwId 0 or below cannot be marked.
		if(m_TempWeapon.UwId <= 0)
		{
			return;
		}
		// The change is local only. The server sync waits until a Trans method sees this flag and
		// calls RequestWeaponUpdateFavorite.
		m_HasUpdateFavorite = true;
		m_TempWeapon.favorite = isFavorite;
		// The new value is mirrored into every visible list item with the same UwId and into the
		// first matching stock entry. If the weapon is a selected material, it is passed to
		// OnAttachWeaponList again.
		m_WeaponListItems.ForEach(item => { if ( item.m_Weapon != null && item.m_Weapon.UwId == m_TempWeapon.UwId ) { item.SetFavorite( isFavorite ); } } );
		WeaponModel.Param listWeapon = StockWeapons.Find(item => item.UwId == m_TempWeapon.UwId);
		if(listWeapon != null)
		{
			listWeapon.favorite = isFavorite;
		}
		if(m_SelectWeapons.Contains(m_TempWeapon))
		{
			OnAttachWeaponList(m_TempWeapon);
		}

		UpdateButtonFavorite();

		string tutoStepId = "weapon_favorite_first";
		// The tutorial step is recorded in save data before the dialog opens, so the hint appears
		// only on the first favorite.
		if( Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial(tutoStepId) == false )
		{
			Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial( tutoStepId );
			string msg = string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.TUTO_WEAPON_FAV));
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg, null, false);
		}
	}

	/// <summary>
	/// Updates the state of the favorite.
	/// </summary>
	void UpdateButtonFavorite()
	{
		// 詳細表示と交換所で表示しない
		if ( m_TempWeapon == null || mMode == MODE.TRADE_PRIZE || mMode == MODE.COMBINE_DETAIL ) {
			if(m_ObjButtonFavorite != null) { m_ObjButtonFavorite.SetActive(false); }
			if(m_ObjButtonUnFavorite != null) { m_ObjButtonUnFavorite.SetActive(false); }
		} else if(m_TempWeapon.UwId <= 0) {
			if(m_ObjButtonFavorite != null) { m_ObjButtonFavorite.SetActive(false); }
			if(m_ObjButtonUnFavorite != null) { m_ObjButtonUnFavorite.SetActive(false); }
		} else {
			if(m_ObjButtonFavorite != null) { m_ObjButtonFavorite.SetActive(m_TempWeapon.favorite == false); }
			if(m_ObjButtonUnFavorite != null) { m_ObjButtonUnFavorite.SetActive(m_TempWeapon.favorite); }
		}
	}

	#endregion

	#region Common UI

	/// <summary>
	/// ステータスUIアップデート.
	/// </summary>
	/// <param name="addMoney">Add money.</param>
	public void UpdateMoney(int addMoney = 0)
	{
		// Shows the player's current gold using "#,0" grouping, for example 1234567 as "1,234,567"
		// in cultures that group by thousands.
		var beforeMoney = Singleton<GlobalDataManager>.I.m_Player.status.gold;
		m_LabelMoney.text = beforeMoney.ToString("#,0");
	}

	public void UpdateTicket(int ticket) {
		m_labelTickets.text = ticket.ToString("N0");
	}

	public void SwitchMoneyOrTickets( bool isMoney ) {
		// Both roots are required. After the call exactly one of money or tickets is visible.
		if( m_rootMoney == null || m_rootTicket == null ) {
			return;
		}

		m_rootMoney.SetActive( isMoney );
		m_rootTicket.SetActive( !isMoney );
	}

	#endregion

	#region Helper Methods

	/// <summary>
	/// Keeps at most one finger by destroying the old one first. The prefab is loaded from
	/// Resources on each call and placed under parent at local zero with unit scale.
	/// </summary>
	private UI_Finger CreateFinger( GameObject parent ) {
		DestroyFinger();

		var finger = Instantiate( Resources.Load("UI/Prefabs/UI_Finger") ) as GameObject;
		finger.transform.parent = parent.transform;
		finger.transform.localScale = Vector3.one;
		finger.transform.localPosition = Vector3.zero;
		m_Finger = finger.GetComponent<UI_Finger>();

		return m_Finger;
	}

	/// <summary>
	/// 誘導指を破棄.
	/// </summary>
	private void DestroyFinger()
	{
		if ( m_Finger != null ) {
			Destroy( m_Finger.gameObject );
			m_Finger = null;
		}
	}

	/// <summary>
	/// Updates the tutorial finger.
	/// </summary>
	public void UpdateTutorialFinger()
	{
		// In the equip tutorial with at least two items, the finger points at the item at index 1
		// until another weapon is chosen, then at OK. In the enhance tutorial it points at the
		// last item until a weapon is chosen. Outside both it is destroyed. When the list is too
		// short, an existing finger is left in place.
		if ( Singleton<GlobalDataManager>.I.m_Tutorial.IsWeaponEquipTutorial() == true && mMode == MODE.EQUIPMENT ) {
			if( m_WeaponListItems.Count > 1 ) {
				if(m_TempWeapon == null || m_TempWeapon == m_EquipedWeapon) {
					CreateFinger( m_WeaponListItems[1].gameObject );
				} else {
					CreateFinger( m_ButtonOK.gameObject );
				}
			}
		} else if ( Singleton<GlobalDataManager>.I.m_Tutorial.IsWeaponEnhanceTutorial() == true && mMode == MODE.ENHANCE ) {
			if( m_WeaponListItems.Count > 0 ) {
				if ( m_TempWeapon == null ) {
					UI_WeaponEditListItem item = null;
					if( m_WeaponListItems.Count > 0 ) {
						item = m_WeaponListItems[m_WeaponListItems.Count-1];
					}
					if ( item != null ) { CreateFinger( item.gameObject ); }
				} else {
					CreateFinger( m_ButtonOK.gameObject );
				}
			}
		} else {
			DestroyFinger();
		}
	}

	/// <summary>
	/// Sorts the type to message.
	/// </summary>
	/// <returns>The type to message.</returns>
	/// <param name="type">Type.</param>
	public static string SortTypeToMessage(ConfigModel.Param.SortTypeWeapon type)
	{
		// Sort types not listed here fall back to the BLANK message.
		Message.Common_msg msgID = Message.Common_msg.BLANK;
		switch (type) {
			case ConfigModel.Param.SortTypeWeapon.Date: msgID = Message.Common_msg.CMN_GET_DATE; break;
			case ConfigModel.Param.SortTypeWeapon.Level: msgID = Message.Common_msg.CMN_LEVEL; break;
			case ConfigModel.Param.SortTypeWeapon.Rare: msgID = Message.Common_msg.CMN_RARE; break;
			case ConfigModel.Param.SortTypeWeapon.ATK: msgID = Message.Common_msg.CMN_ATK; break;
			case ConfigModel.Param.SortTypeWeapon.DEF: msgID = Message.Common_msg.CMN_DEF; break;
			case ConfigModel.Param.SortTypeWeapon.HIT: msgID = Message.Common_msg.CMN_CRITICAL; break;
			case ConfigModel.Param.SortTypeWeapon.Total: msgID = Message.Common_msg.CMN_TOTAL; break;
			case ConfigModel.Param.SortTypeWeapon.Evol: msgID = Message.Common_msg.CMN_EVOL; break;
			case ConfigModel.Param.SortTypeWeapon.Sell: msgID = Message.Common_msg.CMN_SELL_GOLD; break;
			case ConfigModel.Param.SortTypeWeapon.Style: msgID = Message.Common_msg.CMN_STYLE; break;
			case ConfigModel.Param.SortTypeWeapon.Exp: msgID = Message.Common_msg.CMN_GET_EXP; break;
		}
		return Singleton<MessageManager>.I.GetMessage(msgID);
	}

	/// <summary>
	/// ユニットに対した玉ボタンアップデート.
	/// </summary>
	public void UpdateUnitEquipIcons()
	{
		// Nothing is updated without both the icon parent and a unit.
		if ( this.m_EquipIconParent == null || this.m_Unit == null) {
			return;
		}

		string strSpriteName = string.Empty;

		// 武器装備を更新
		UnityEngine.Transform trWeapon = m_EquipIconParent.FindChild("Sprite Equip Weapon");
		if ( trWeapon != null ) {
			// A missing weapon, or a UwId of 0 or below, uses the "pl_" sprite, and an equipped
			// weapon uses "icn_".
			if (m_Unit.Weapon == null || m_Unit.Weapon.UwId <= 0) {
				strSpriteName = "pl_equip_wep";
			} else {
				strSpriteName = "icn_equip_wep";
			}
			trWeapon.GetComponent<UISprite>().spriteName = strSpriteName;
		}

		UnityEngine.Transform trEquipIcon = m_EquipIconParent.FindChild("Sprite Equip Accessory");
		if ( trEquipIcon != null ) {
			// An accessory id of the string "0" means the slot is empty.
			UpdateEquipAccessorySprite( trEquipIcon, m_Unit.uaId != "0" );
		}

		trEquipIcon = m_EquipIconParent.FindChild("Sprite Equip Accessory2");
		if ( trEquipIcon != null ) {
			UpdateEquipAccessorySprite( trEquipIcon, m_Unit.uaId2 != "0" );
		}
	}

	/// <summary>
	/// アクセサリ装備状況を更新.
	/// </summary>
	void UpdateEquipAccessorySprite( UnityEngine.Transform tr, bool isEquipped ) {
		string strSpriteName = isEquipped ? "icn_equip_acs" : "pl_equip_acs";
		tr.GetComponent<UISprite>().spriteName = strSpriteName;
	}

	/// <summary>
	/// ゲージ表示制御を初期化
	/// </summary>
	void InitGaugeUI()
	{
		// Gauges are reset only in the two combine-related modes.
		if (mMode == MODE.CUSTOM_MATERIAL || this.mMode == MODE.COMBINE_DETAIL) {
			//ゲージ -- 初期化
			for (int i = 0, max = m_CombineGauges.Length; i < max; i++) {
				m_CombineGauges[i].Init();
			}
		}
	}

	/// <summary>
	/// カスタムメニューを使う場合のビュー更新.
	/// </summary>
	void UpdateCustomPoint(bool isImmediate = false)
	{
		string frameFadeName = "updatefade";

		// Without a custom weapon, or outside CUSTOM_MATERIAL and COMBINE_DETAIL, the gauge is
		// hidden and the pulse tween is stopped.
		if ( m_TempCustomWeapon == null || ( mMode != MODE.CUSTOM_MATERIAL && this.mMode != MODE.COMBINE_DETAIL ) ) {
			if (m_ObjGauge != null) {
				m_ObjGauge.gameObject.SetActive(false);
			}
			iTween.StopByName(gameObject, frameFadeName);
			return;
		}

		// The named pulse tween runs from 0.7 to 1.0 over 0.5 s in ping-pong and calls UpdateFade.
		// It starts only if not already running, so repeated refreshes don't stack tweens.
		if (!iTween.IsRunningByName(gameObject, frameFadeName)) {
			iTween.ValueTo(
				gameObject,
				iTween.Hash(
					"name", frameFadeName,
					"from", 0.7f,
					"to", 1.0f,
					"time", 0.5f,
					"looptype", iTween.LoopType.pingPong,
					"onupdate", "UpdateFade"
					));
		}

		int addPoint = GetCombinePoint();
		int combineCost = GetCombineCost();

		// With no points selected, the gauges return to their initial state and the gauge object
		// is hidden.
		if(addPoint == 0)
			InitGaugeUI();

		//ゲージ
		if (m_ObjGauge != null) {
			m_ObjGauge.gameObject.SetActive(addPoint > 0);
		}
		

		//ゲージ -- 現在レベル・追加分取得
		int nowExp = m_TempCustomWeapon.GetCurrentCombineExp() + addPoint;
		int nowCombineLv = m_TempCustomWeapon.GetCurrentCombineLv();
		int expectedCombinLv = m_TempCustomWeapon.GetExpectedCombineLv(nowExp);
		int maxCombineLv = m_TempCustomWeapon.GetMaxCombineLv();
		float beforeValue = 0f;

		//ゲージ -- ビュー更新
		for (int i = 0, max = this.m_CombineGauges.Length; i < max; i++) {
			CombineGauge combineGauge = this.m_CombineGauges[i];
			int cLv = i + 1;
			// Gauge i stands for combine level i+1 and shows only above the current level, up to
			// expected+1, capped at the maximum. For example, current 2, expected 4, max 5 and six
			// gauges show levels 3 to 5 and hide 1, 2 and 6.
			if (nowCombineLv >= cLv || cLv > expectedCombinLv + 1 || cLv > maxCombineLv) {
				combineGauge.SetActive(false);
				continue;
			}

			float gva0 = m_TempCustomWeapon.CalcCombineExpGaugeValue(cLv);
			float gva1 = m_TempCustomWeapon.CalcCombineExpGaugeValue(cLv, addPoint);
			combineGauge.SetActive( true );
			combineGauge.SetGaugeValueBefore( gva0 );
			// beforeValue is passed by ref through the loop, so each gauge receives what the
			// previous one left in it.
			combineGauge.SetGaugeValueAfter( gva1, isImmediate, ref beforeValue );
		}

		//ビュー更新 -- 累積値 - 次のレベルに可能
		if (this.m_LabelGauge != null) {
			// The exp still needed for the next level is clamped at zero once it is reached.
			int gap = Mathf.Max(m_TempCustomWeapon.GetNextCombineExp(nowExp) - nowExp, 0);
			this.m_LabelGauge.text = gap.ToString("#,0");
		}

		//ビュー更新 -- 合成支払 Gold
		if (this.m_LabelCombineCost != null) {
			this.m_LabelCombineCost.text = combineCost.ToString("#,0");
			// The cost turns red when it exceeds the player's status.money.
			this.m_LabelCombineCost.color = combineCost <= Singleton<GlobalDataManager>.I.m_Player.status.money ? defaultMoneyColor : Color.red;
		}

		// 所持武器数/武器合成可能最大数ビュー更新
		if ( this.m_LabelSelectNum != null ) {
			// Weapons and accessories count together. For example, 2 weapons and 1 accessory show
			// "3/" followed by SEQ_CUSTOM_MATERIAL_MAX.
			int selectNum = m_SelectWeapons.Count;
			if ( m_SelectAccessoriesList != null && m_SelectAccessoriesList.Count > 0 ) {
				selectNum += m_SelectAccessoriesList.Count;
			}

			this.m_LabelSelectNum.text = string.Format("{0}/{1}", selectNum, this.SEQ_CUSTOM_MATERIAL_MAX);
		}
	}

	/// <summary>
	/// フェードエフェクト
	/// </summary>
	void UpdateFade(float val)
	{
		// iTween's onupdate target passes the pulse value to every gauge.
		for (int i = 0, max = this.m_CombineGauges.Length; i < max; i++) {
			m_CombineGauges[i].UpdateFade(val);
		}
	}

	/// <summary>
	/// カスタムスキル更新
	/// </summary>
	void UpdateWeaponCustomSkill()
	{
		// 合成候補表示コントローラ
		if(
			this.mMode == MODE.COMBINE_BASE
		|| 	this.mMode == MODE.CUSTOM_SELECT
		||	this.mMode == MODE.COMBINE_DETAIL
		){
			// スキル
			if (m_TempWeapon != null) {
				// Skills are matched to detail items by index. Skills beyond the item count are
				// dropped, and items beyond the skill count keep their previous setup.
				List<UI_WeaponSkillDetail.Skill> skillDetails = new List<UI_WeaponSkillDetail.Skill>();
				skillDetails.AddRange(UI_WeaponSkillDetail.Skill.CreateCustomSkills(m_TempWeapon, null));

				for (int i = 0; i < skillDetails.Count; i++) {
					if (i < this.m_WeaponCustomDetails.Count && this.m_WeaponCustomDetails[i] != null) {
						UI_WeaponSkillDetail.Skill detail = skillDetails[i];

						this.m_WeaponCustomDetails[i].Setup(i, detail, UI_WeaponCustomDetailItem.DisplayType.WeaponParam);
					}
				}
			} else {
				// With no weapon, every non-null item is reset to DisplayType.None.
				for (int i = 0; i < m_WeaponCustomDetails.Count; i++) {
					if (this.m_WeaponCustomDetails[i] != null) {
						this.m_WeaponCustomDetails[i].Setup(i, null, UI_WeaponCustomDetailItem.DisplayType.None);
					}
				}
			}
		}
	}

	/// <summary>
	/// 合成ポイント取得
	/// </summary>
	int GetCombinePoint()
	{
		int addPoint = 0;

		// 武器合成ポイントは合成ポイントに保持されていない場合があるので、毎回取得する。
		if ( this.m_SelectWeapons != null && m_SelectWeapons.Count > 0 ) {
			// Recomputed from the selections on every call. For example, weapons giving 100 and
			// 250 plus an accessory giving 50 total 400.
			this.m_SelectWeapons.ForEach( w => addPoint += w.giveExp );
		}

		// アクセサリ合成ポイント
		if ( this.m_SelectAccessoriesList != null && m_SelectAccessoriesList.Count > 0 ) {
			this.m_SelectAccessoriesList.ForEach( a => addPoint += a.giveExp );
		}

		return addPoint;
	}

	/// <summary>
	/// 武器の合成に必要な合成費用を計算.
	/// </summary>
	int GetCombineCost( )
	{
		int cost = 0;
		if ( this.m_SelectWeapons != null && m_SelectWeapons.Count > 0 ) {
			// Summed the same way as the points, from combineCost on each selected weapon and
			// accessory.
			this.m_SelectWeapons.ForEach( w => cost += w.combineCost );
		}

		if ( this.m_SelectAccessoriesList != null && m_SelectAccessoriesList.Count > 0 ) {
			this.m_SelectAccessoriesList.ForEach( a => cost += a.combineCost );
		}

		return cost;
	}

	/// <summary>
	/// カスタムゲージビューアップデート.
	/// </summary>
	public void UpadateGaugeView( bool isImmediate = false )
	{
		// CUSTOM_MATERIAL enables OK, and COMBINE_DETAIL enables the Custom button, only when at
		// least one point is selected.
		if( this.mMode == MODE.CUSTOM_MATERIAL || this.mMode == MODE.COMBINE_DETAIL) {
			// ボタンの活性制御
			if( this.mMode == MODE.CUSTOM_MATERIAL ) {
				SetButtonOKEnable( GetCombinePoint() > 0 );
			} else {
				SetButtonCustomEnable( GetCombinePoint() > 0 );
			}

			PutDefaultMessage();

			// カスタム用ビュー
			UpdateCustomPoint( isImmediate );
		}
	}

	public void SetSelectMaterialWeapons( List<string> weaponIds ) {
		// Works only in CUSTOM_MATERIAL. The selection is cleared and rebuilt in list order, using
		// the first weapon whose uwId matches. Ids with no match are skipped.
		if( mMode != MODE.CUSTOM_MATERIAL ) {
			return;
		}

		if( m_SelectWeapons != null ) {
			m_SelectWeapons.Clear();
		}
		for( int i=0; i<weaponIds.Count; ++i ) {
			foreach( WeaponModel.Param weapon in m_Weapons ) {
				if( weapon.uwId == weaponIds[i] ) {
					OnAttachWeaponList( weapon );
					break;
				}
			}
		}
	}

	#region Helper Method

	private void SetupAttributeIcon( int attribute )
	{
		// An attribute of 0 or below hides the icon. Otherwise the sprite is "att_" plus two
		// digits, for example 3 becomes "att_03".
		if (attribute <= 0) {
			if (m_SpriteAttribute != null) {
				m_SpriteAttribute.gameObject.SetActive(false);
			}
		} else {
			if (m_SpriteAttribute != null) {
				m_SpriteAttribute.gameObject.SetActive(true);
				m_SpriteAttribute.spriteName = "att_" + attribute.ToString("D2");
			}
		}
	}
		
	/// <summary>
	/// Detaches the unit's weapon by sending uwid "0", with the blocker on while the request is
	/// open.
	/// </summary>
	private void UnEquipWeapon(UnitModel.Param equipUnit, WeaponModel.Param lastWeapon, UI_WeaponEditListItem listItem = null)
	{
		// 装備を外す
		var param = new DeckUpdateEquipmentSendParam();
		param.ueid = equipUnit.ueId;
		param.uwid = "0";

		//Blockerオン
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		Singleton<NetworkManager>.I.Request<DeckUpdateEquipmentSendParam, DeckUpdateEquipmentModel>(DeckUpdateEquipmentModel.URL, param, (result) =>
		{
			// This runs before the error check, so only the first battle cache entry holding
			// lastWeapon is zeroed even when the request fails. Convert.ToUInt64 throws if uwId is
			// not numeric.
			foreach (BattleUnitDataCache cache in Singleton<CacheManager>.I.currentBattle.unitCaches)
			{
				if (cache.uwId == System.Convert.ToUInt64(lastWeapon.uwId))
				{
					cache.uwId = 0;
					cache.weaponId = 0;
					cache.weaponAtk = 0;
					break;
				}
			}

			App.Network.Error error = result.Error;
			if (error != App.Network.Error.Success) {
				// Yes repeats the whole request with the same arguments, and the blocker stays on
				// during the dialog.
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, result.Error, (s) => {
					if(s == Dialog.Result.Yes) {
						UnEquipWeapon(equipUnit, lastWeapon, listItem);
					}
					else {
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				return;
			}

			//ユーザーロール系のデータ更新
			Singleton<GlobalDataManager>.I.m_Player.SetStockCards(result.result.cards);
			Singleton<GlobalDataManager>.I.m_Player.SetDecks(result.result.decks);
			Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();

			if(this.mMode == MODE.EQUIPMENT ) {
				// Equip icons refresh only in equipment mode and outside the tutorial.
				if ( !Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial() ) {
					UpdateUnitEquipIcons();
				}
			}

			if ( listItem != null ) {
				listItem.SetEquiped(false);
			}

			//Blocker解除
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
		});
	}

	#endregion

	#endregion

	#region Tween Setting

	[System.Serializable]
	public partial class GameObjectEase
	{
		/// <summary>
		/// Inspector settings for sliding target between hidePos (hidden) and its local origin
		/// (shown).
		/// </summary>
		public GameObject target;
		public Vector3 hidePos;

		public iTween.EaseType easeInType;
		public float easeInTime;
		public float easeInDelay;

		public iTween.EaseType easeOutType;
		public float easeOutTime;
		public float easeOutDelay;

		private string easeInName = "easein";
		private string easeOutName = "easeout";

		/// <summary>
		/// Starts true. Tweening reads true from the start of an EaseIn or EaseOut until its
		/// completion callback runs.
		/// </summary>
		private bool isFinishTween = true;

		public bool Tweening
		{
			get { return !isFinishTween; }
		}

		/// <summary>
		/// Stops all tweens on the target, snaps it to hidePos and moves it to the local origin. On
		/// completion it fixes the exact position and calls onComplete. A null target returns
		/// without calling onComplete. onComplete is invoked without a null check.
		/// </summary>
		public void EaseIn( System.Action onComplete )
		{
			if(target == null) { return; }
			iTween.Stop(target.gameObject);
			target.transform.localPosition = hidePos;

			isFinishTween = false;

			System.Action justOnComp = () => {
				isFinishTween = true;

				target.transform.localPosition = Vector3.zero;

				onComplete();
			};

			iTween.MoveTo( target.gameObject,
				iTween.Hash(
					"name", easeInName,
					"position", Vector3.zero,
					"islocal", true,
					"delay", easeInDelay,
					"time", easeInTime,
					"easetype", easeInType,
					"oncomplete", justOnComp
				)
			);
		}

		/// <summary>
		/// Like EaseIn, except the slide starts from spos instead of hidePos.
		/// </summary>
		public void EaseIn( System.Action onComplete, Vector3 spos )
		{
			if(target == null) { return; }
			iTween.Stop(target.gameObject);
			target.transform.localPosition = spos;

			isFinishTween = false;

			System.Action justOnComp = () => {
				isFinishTween = true;

				target.transform.localPosition = Vector3.zero;

				onComplete();
			};

			iTween.MoveTo( target.gameObject,
				iTween.Hash(
					"name", easeInName,
					"position", Vector3.zero,
					"islocal", true,
					"delay", easeInDelay,
					"time", easeInTime,
					"easetype", easeInType,
					"oncomplete", justOnComp
				)
			);
		}

		/// <summary>
		/// The reverse of EaseIn: it snaps to the origin, moves to hidePos and fixes that position
		/// on completion.
		/// </summary>
		public void EaseOut( System.Action onComplete )
		{
			if(target == null) { return; }
			iTween.Stop(target.gameObject);
			target.transform.localPosition = Vector3.zero;

			isFinishTween = false;

			System.Action justOnComp = () => {
				isFinishTween = true;

				target.transform.localPosition = hidePos;

				onComplete();
			};

			iTween.MoveTo( target.gameObject,
				iTween.Hash(
					"name", easeOutName,
					"position", hidePos,
					"islocal", true,
					"delay", easeOutDelay,
					"time", easeOutTime,
					"easetype", easeOutType,
					"oncomplete", justOnComp
				)
			);
		}
	}

	#endregion

}

#region Sort

#endregion
