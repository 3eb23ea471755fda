/*
 * Handles taps on weapon entries in the trade, enhancement-material and storage lists, shows a
 * spinning 3D preview of the current weapon, and runs list paging, the sort list, the page-jump
 * dialog, cancelling and the confirm-button states. The three OnAttach handlers share
 * m_SelectWeapons and follow one pattern. Each refreshes the message and button, then finds the
 * list items with the tapped weapon's uwId. It then either blocks with a dialog, offers to
 * unequip, or toggles the weapon in or out of the selection and marks the items through OnSelect.
 * LoadWeaponObject swaps the preview models after an asynchronous load, and Update rotates them
 * each frame and turns horizontal drags on scroll colliders into page changes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using static DataTableList;

public partial class UI_WeaponEditList : MonoBehaviour 
{
	#region 売却リストステータス
	/// <summary>
	/// Toggles a weapon in the trade selection. A null weapon only refreshes the message and the OK
	/// button, which is enabled only when exactly TRADE_SELECT_MAX weapons are chosen. The trade
	/// type, present flag and equipped checks run for both adding and removing. The time limit,
	/// favorite and count checks run only when adding.
	/// </summary>
	private void OnAttachWeaponTradeList(WeaponModel.Param weapon) 
	{
		if(m_SelectWeapons == null) return;
		
		PutDefaultMessage();
		SetButtonOKEnable(m_SelectWeapons.Count == TRADE_SELECT_MAX);
		if(weapon == null) return;

		// Collects every list item showing this uwId, so all entries for one weapon are marked
		// together; only items[0] is used for the checks below.
		var items = m_WeaponListItems.Where(x => x.m_Weapon.uwId == weapon.uwId).ToList();
		if(items != null && items.Count > 0) {
			var item = items[0];
			if( item.m_Weapon.mTradeType == WeaponModel.Param.TradeType.NotCovered ) {
				var message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_TRADE_WARN_COMMON));
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message);
				return;
			}
			if( item.m_Weapon.mTradeType == WeaponModel.Param.TradeType.IsExchanged ) {
				var message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_TRADE_WARN_TRADED));
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message);
				return;
			}
			if( item.m_Weapon.IsPresent ) {
				var message6 = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_PRESENT_WARN_TRADED));
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message6);
				return;
			}
			// An equipped weapon is never toggled here. Answering Yes only calls UnEquipWeapon,
			// and the selection stays as it was until the weapon is tapped again.
			var user = item.m_EquipedUnit;
			if(user != null) {
				string message2 = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_TRADE_WARN_EQUIPED), user.Name);
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message2, delegate(Dialog.Result ans) 
				{
					if (ans == Dialog.Result.Yes) 
					{ 
						UnEquipWeapon(user, weapon, item);
					}
				});
				return;
			}
		}
		
		// Deselecting skips the time limit, favorite and count checks, so a weapon already chosen
		// can always be removed.
		if(m_SelectWeapons.Contains(weapon)) 
		{
			if(items != null && items.Count > 0) items.ForEach(x => x.OnSelect(false));
			m_SelectWeapons.Remove(weapon);

		}
		else 
		{
			//期間を過ぎた場合売却できない
			if(!string.IsNullOrEmpty(weapon.tradeLimitDate) && System.DateTime.Now >= System.DateTime.Parse(weapon.tradeLimitDate)) 
			{
				
				// Reached when tradeLimitDate is set and the local time is at or after the parsed
				// date.
				var message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_TRADE_WARN_TRADELIMIT));
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message);
				return;
			}

			if( weapon.favorite ) {
				var message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_TRADE_WARN_FAVARITE));
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message);
				return;
			}

			// If the limit were 10 and 10 weapons were chosen, the eleventh tap opens this dialog,
			// with the limit filled into the message.
			if( m_SelectWeapons.Count >= TRADE_SELECT_MAX ) {
				var message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_TRADE_WARN_LIMIT), TRADE_SELECT_MAX);
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message);
				return;
			}

			if(DoesAcceptWeaponToTrade(weapon)) 
			{
				if(items != null && items.Count > 0) items.ForEach(x => x.OnSelect(true));
				m_SelectWeapons.Add(weapon);
			}

		}

		// Refreshed again because the calls at the top ran with the count from before the toggle.
		SetButtonOKEnable(m_SelectWeapons.Count == TRADE_SELECT_MAX);
		PutDefaultMessage();
	}
	#endregion

	/// <summary>
	/// Toggles a material for enhancing m_TempCustomWeapon, which cannot pick itself as material.
	/// The OK button is enabled while GetCombinePoint() is above zero, and UpdateCustomPoint(false)
	/// is rerun before and after the change.
	/// </summary>
	private void OnAttachWeaponCustomList(WeaponModel.Param weapon) 
	{
		if(m_SelectWeapons == null) return;
		if(m_TempCustomWeapon == null) return;

		PutDefaultMessage();
		SetButtonOKEnable(GetCombinePoint() > 0);
		UpdateCustomPoint(false);
		if(weapon == null) return;

		if(m_TempCustomWeapon != null && m_TempCustomWeapon.UwId == weapon.UwId) {
			var message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_CUSTOM_WARN_SELECT_WEAPON);
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message);
			return;
		}

		var items = m_WeaponListItems.Where(x => x.m_Weapon.uwId == weapon.uwId).ToList();
		if(items != null && items.Count > 0) {
			// Only the equipped check applies here; there are no trade-type or present checks as
			// in the trade list.
			var user = items[0].m_EquipedUnit;
			if(user != null) {
				string message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_COMBINE_WARN_EQUIP), user.Name);
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message, delegate(Dialog.Result ans) 
				{
					if (ans == Dialog.Result.Yes) 
					{ 
						UnEquipWeapon(user, weapon, items[0]);
					}
				});
				return;
			}
		}

		if(m_SelectWeapons.Contains(weapon)) 
		{
			if(items != null && items.Count > 0) items.ForEach(x => x.OnSelect(false));
			m_SelectWeapons.Remove(weapon);
		}
		else 
		{
			if( weapon.favorite ) {
				var message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_CUSTOM_WARN_FAVARITE));
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message);
				return;
			}

			// The cap counts weapons and selected accessories together. With 3 weapons and 2
			// accessories chosen and a cap of 5, no further weapon can be added.
			int selectCount = m_SelectWeapons.Count;
			if(m_SelectAccessoriesList != null && m_SelectAccessoriesList.Count > 0) {
				selectCount += m_SelectAccessoriesList.Count;
			}
			if( selectCount >= SEQ_CUSTOM_MATERIAL_MAX ) {
				var message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_CUSTOM_WARN_MULTI_LIMIT), SEQ_CUSTOM_MATERIAL_MAX);
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message);
				return;
			}

			// Runs before the Add below, so any points GetCombinePoint derives from the selection
			// do not yet include the tapped weapon.
			if( m_TempCustomWeapon.WillBeMaxCombineLv(GetCombinePoint()) ) {
				var message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_CUSTOM_WARN_EXP_LIMIT2);
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message);
				return;
			}

			if(items != null && items.Count > 0) items.ForEach(x => x.OnSelect(true));
			m_SelectWeapons.Add(weapon);
		}

		SetButtonOKEnable(GetCombinePoint() > 0);
		UpdateCustomPoint(false);
		PutDefaultMessage();
	}

	/// <summary>
	/// Toggles weapons to move between stock and warehouse. When IsStorage() is true the list is
	/// the warehouse and the selection is withdrawn; otherwise stock weapons are deposited. The
	/// equip check applies only to deposits. The button is enabled by any non-empty selection.
	/// </summary>
	private void OnAttachWeaponStorageList(WeaponModel.Param weapon) 
	{
		if(m_SelectWeapons == null) return;

		PutDefaultMessage();
		SetButtonOKEnable(m_SelectWeapons.Count > 0);
		if(weapon == null) return;

		var items = m_WeaponListItems.Where(x => x.m_Weapon.uwId == weapon.uwId).ToList();
		if(!IsStorage() && items != null && items.Count > 0) {
			var user = items[0].m_EquipedUnit;
			if(user != null) {
				// The "<BR>" markers in the message text are turned into the platform's line break
				// before display.
				string message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WAREHOUSE_WEAPON_TO_STORAGE_WARN_EQUIP), user.Name).Replace("<BR>", System.Environment.NewLine);
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message, delegate(Dialog.Result ans) 
				{
					if (ans == Dialog.Result.Yes) 
					{ 
						UnEquipWeapon(user, weapon, items[0]);
					}
				});
				return;
			}
		}

		if(m_SelectWeapons.Contains(weapon)) 
		{
			if(items != null && items.Count > 0) items.ForEach(x => x.OnSelect(false));
			m_SelectWeapons.Remove(weapon);
		}
		else 
		{
			// SEQ_STORAGE_MAX caps one move in either direction; only the message differs by
			// direction.
			if( m_SelectWeapons.Count >= SEQ_STORAGE_MAX ) {
				var msgId = !IsStorage() ? Message.Common_msg.WAREHOUSE_WEAPON_TO_STORAGE_WARN_LIMIT : Message.Common_msg.WAREHOUSE_WEAPON_FROM_STORAGE_WARN_LIMIT;
				var message = string.Format(Singleton<MessageManager>.I.GetMessage(msgId), SEQ_STORAGE_MAX).Replace("<BR>", System.Environment.NewLine);
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message);
				return;
			}

			var player = Singleton<GlobalDataManager>.I.m_Player;
			// The room checks add the pending count to the destination's count. For withdrawing,
			// with maxWeapon 100 and 98 in stock, the first pick passes (0+98 < 100). The second
			// also passes (1+98), which leaves 2 pending and fills the stock to 100. A third is
			// refused (2+98 >= 100). Deposits use the same rule against GetMaxWeaponWarehouse().
			if(IsStorage()) {
				//引出先の空きがない
				if(m_SelectWeapons.Count + player.stockWeapons.Count >= player.status.maxWeapon) {
					var message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WAREHOUSE_WEAPON_FROM_STORAGE_WARN_NOT_EMPTY).Replace("<BR>", System.Environment.NewLine);
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message);
					return;
				}
			}
			else if(m_SelectWeapons.Count + player.storageWeapons.Count >= player.status.GetMaxWeaponWarehouse()) {
				//倉庫の空きがない
				var message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WAREHOUSE_WEAPON_TO_STORAGE_WARN_NOT_EMPTY).Replace("<BR>", System.Environment.NewLine);
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message);
				return;
			}

			if(items != null && items.Count > 0) items.ForEach(x => x.OnSelect(true));
			m_SelectWeapons.Add(weapon);
		}

		SetButtonOKEnable(m_SelectWeapons.Count > 0);
		PutDefaultMessage();
	}

	private bool DoesAcceptWeaponToTrade(WeaponModel.Param weapon)
	{

		return true;
	}

	private void LoadWeaponObject(WeaponModel.Param weapon) 
	{
		// A null main path leaves the current preview untouched.
		string pathMain = WeaponModel.GetModelPath(weapon.appearanceId, false);
		if(pathMain == null) return;

		// The same main model as last time is reused: the preview is only shown again with its
		// spin reset, and nothing is loaded or destroyed.
		if (null != m_LastPathMain && m_LastPathMain == pathMain)
		{
			m_WeaponObjectParent.gameObject.SetActive(true);
			m_WeaponObjectParent.transform.localRotation = Quaternion.identity;
			return;
		}

		var paths = new List<string>();
		paths.Add(pathMain);
		string pathSub = null;
		switch(weapon.WeaponType) 
		{
		// A DoubleSword needs a second model. If its path is missing, nothing is loaded and the
		// old preview stays.
		case Refer.WeaponType.DoubleSword:
			pathSub = WeaponModel.GetModelPath(weapon.appearanceId, true);
			if(pathSub == null) return;
			paths.Add(pathSub);
			break;
		}

		// The old preview is destroyed before the request, so the view is empty while loading.
		if(null != m_WeaponObject)
		{
			GameObject.Destroy(m_WeaponObject);
			m_WeaponObject = null;
		}
		if(null != m_WeaponObjectSub)
		{
			GameObject.Destroy(m_WeaponObjectSub);
			m_WeaponObjectSub = null;
		}

		Singleton<ResourceManager>.I.LoadAsyncRequest(paths, this, delegate(AssetsModel assets) 
		{
			// A destroyed component compares equal to null under Unity's rules, so the callback
			// stops if the list was torn down while loading. On a load error the preview stays
			// empty.
			if(!this) return; // ローディング中に呼ばれた場合はアウト.
			if(assets.Error != App.Network.Error.None) 
			{
				return;
			}

			// Cleared again so that a preview built by the callback of an earlier request does not
			// stay beside the new one.
			if(null != m_WeaponObject)
			{
				GameObject.Destroy(m_WeaponObject);
				m_WeaponObject = null;
			}
			if(null != m_WeaponObjectSub)
			{
				GameObject.Destroy(m_WeaponObjectSub);
				m_WeaponObjectSub = null;
			}

			if(null == m_WeaponObjectParent) return;

			UnityEngine.Object weaponObject = assets.results[pathMain].asset;
			if(weaponObject == null) return;

			m_WeaponObject = GameObject.Instantiate(weaponObject) as GameObject;
			m_WeaponObject.AddComponent<MaterialDisposer>();
			m_WeaponObject.transform.parent = m_WeaponObjectParent.transform;
			m_WeaponObject.transform.SetLayerInChildren("SystemGUI");
			// The layout tables are indexed by WeaponType minus one: a WeaponType value of 1 reads
			// entry 0.
			m_WeaponObject.transform.localPosition = WeaponEditTables.WeaponPositionTable[(int)weapon.WeaponType - 1];
			m_WeaponObject.transform.localScale = WeaponEditTables.WeaponScaleTable[(int)weapon.WeaponType - 1];
			m_WeaponObject.transform.localRotation = WeaponEditTables.WeaponRotationTable[(int)weapon.WeaponType - 1];

			// The previous main asset is released only after the new one is instantiated, and only
			// when its path differs.
			if(!string.IsNullOrEmpty(m_LastPathMain) && pathMain != m_LastPathMain) {
				Singleton<ResourceManager>.I.Unload(m_LastPathMain, this);
			}
			m_LastPathMain = pathMain;

			switch(weapon.WeaponType) 
			{
			case Refer.WeaponType.DoubleSword:
				// The second blade uses the Sub tables. If its asset is null, the return skips the
				// sub-path bookkeeping and the parent activation below.
				UnityEngine.Object weaponObject2 = assets.results[pathSub].asset;
				if(weaponObject2 == null) return;

				m_WeaponObjectSub = GameObject.Instantiate(weaponObject2) as GameObject;
				m_WeaponObjectSub.transform.parent = m_WeaponObjectParent.transform;
				m_WeaponObjectSub.transform.SetLayerInChildren("SystemGUI");
				m_WeaponObjectSub.transform.localPosition = WeaponEditTables.SubWeaponPositionTable[(int)weapon.WeaponType - 1];
				m_WeaponObjectSub.transform.localScale = WeaponEditTables.SubWeaponScaleTable[(int)weapon.WeaponType - 1];
				m_WeaponObjectSub.transform.localRotation = WeaponEditTables.SubWeaponRotationTable[(int)weapon.WeaponType - 1];
				break;
			}

			// For single-model weapons pathSub is null, so any previous sub asset is released and
			// m_LastPathSub becomes null.
			if(!string.IsNullOrEmpty(m_LastPathSub) && pathSub != m_LastPathSub) {
				Singleton<ResourceManager>.I.Unload(m_LastPathSub, this);
			}
			m_LastPathSub = pathSub;

			// ソートリストが開いてるときは非表示のままにしておく
			if (null == m_SortList || !m_SortList.gameObject.activeInHierarchy)
			{
				m_WeaponObjectParent.gameObject.SetActive(true);
			}

			m_WeaponObjectParent.transform.localRotation = Quaternion.identity;
		}, true, false, true);
	}

	/// <summary>
	/// On press, records the pointer and raycasts from the UI camera. The ray uses only layers in
	/// both the culling mask and the event receiver mask, and its length is rangeDistance or, when
	/// that is not positive, the camera's clip range. On release, the guards below drop the gesture
	/// while dialogs, the combine result, the page-jump dialog or weapon detail are open, or while
	/// closing.
	/// </summary>
	void Update() 
	{
		if(Input.GetMouseButtonDown(0)) {
			m_InputDownPos = Input.mousePosition;

			Ray ray = UIManager.I.UICamera.camera.ScreenPointToRay(m_InputDownPos);
			int mask = UIManager.I.UICamera.camera.cullingMask & (int)UIManager.I.UICamera.eventReceiverMask;
			float dist = UIManager.I.UICamera.rangeDistance > 0f ? UIManager.I.UICamera.rangeDistance :
				(UIManager.I.UICamera.camera.farClipPlane - UIManager.I.UICamera.camera.nearClipPlane);

			RaycastHit hit;
			if(Physics.Raycast(ray, out hit, dist, mask)) {
				m_StartDraggingObject = hit.collider.gameObject;
			}
			else {
				m_StartDraggingObject = null;
			}
		}
		else if(Input.GetMouseButtonUp(0)) {
			if(Singleton<UIManager>.I.CommonUI.IsOpenDialog()) return;

			//合成の成功ダイアログを開いてる時は無視する
			if(mMode == MODE.COMBINE_DETAIL) return;
			
			//ページジャンプダイアログを開いている時は無視する
			if (null != m_PageJumpDialog && m_PageJumpDialog.gameObject.activeSelf) return;

			//武器のキット振り実行時はリストスワイプ無効
			if (Singleton<OutGameManager>.I.Menu.IsWeaponDetailOpen) return;

			if(m_IsClose) return;

			if(m_StartDraggingObject != null) {
				// Only drags that began on a scroll collider page the list. The delta is press x
				// minus release x: dragging 120 pixels left passes +120.
				if(m_StartDraggingObject.name.Contains("Collider Cull") ||
				   m_StartDraggingObject.name.Contains("Collider Scroll")) {
					StartCoroutine(UpdateListPageRoutine(m_InputDownPos.x - Input.mousePosition.x));
					m_InputDownPos = Vector3.zero;
				}
			}
		}

		if(null == m_WeaponObject || null == m_WeaponObjectParent) return;
		// The preview turns about its Y axis at 20 degrees per unit of DeltaTime3D; a delta of 0.5
		// turns it 10 degrees.
		m_WeaponObjectParent.transform.Rotate(0f, 20f * Singleton<TimeManager>.I.DeltaTime3D, 0f);
	}

	/// <summary>
	/// True only in EQUIPMENT mode when both the chosen and the equipped weapons exist and their
	/// uwIds differ.
	/// </summary>
	bool IsModifyWeapon()
	{
		if( mMode != MODE.EQUIPMENT ) return false;
		if( m_TempWeapon != null && m_EquipedWeapon != null ) {
			if( m_TempWeapon.uwId != m_EquipedWeapon.uwId ) {
				return true;
			}
		}
		return false;
	}
	
	//ソートリスト開く
	public void OnOpenSortListEvent()
	{
		// The preview is hidden while the sort list is open, and the load callback does not reshow
		// it while the sort list is active. The last argument to Open is false only in EQUIPMENT
		// mode.
		var param = new UI_WeaponSortList.Param(SortType, SortOrder, FilterTypes, ConfigShowTradeWeaponOnly, ConfigShowMaterialWeaponOnly);
		m_SortList.gameObject.SetActive(true);
		m_SortList.Open(param, m_OnSortListClose, mMode != MODE.EQUIPMENT );

		if( m_WeaponObjectParent != null ) {
			m_WeaponObjectParent.gameObject.SetActive(false);
		}
	}

	//ソートリスト閉じる（モード変更時など
	public void CloseSortListForce()
	{
		if( m_SortList != null ) {
			m_SortList.Close();
		}
	}

	//ページジャンプダイアログ開く
	public void OnOpenPageJumpDialogEvent()
	{
		if(m_PageJumpDialog == null) return;
		// A value of -1 means paging is not set up. Pages are stored zero-based and shown
		// one-based: current 0 and max 4 open as page 1 of 5.
		if(m_CurrentListPageNum == -1 || m_MaxListPageNum == -1)return;

		var currentPage = Math.Max( 0, m_CurrentListPageNum ) + 1;
		var maxPage = Math.Max( 0, m_MaxListPageNum ) + 1;

		m_PageJumpDialog.gameObject.SetActive(true);
		m_PageJumpDialog.Open( currentPage, maxPage, (bool isOK, int selectPage) => {
			m_PageJumpDialog.gameObject.SetActive(false);

			// The chosen page is clamped to 1..maxPage and stored back zero-based before NextPage
			// or PrevPage runs. Cancelling, or picking the current page, only hides the dialog.
			selectPage = Mathf.Clamp( selectPage, 1, maxPage );
			if(currentPage != selectPage) {
				if(isOK) {
					m_CurrentListPageNum = selectPage - 1;
					if( selectPage > currentPage ) {
						StartCoroutine( NextPage() );
					}
					else {
						StartCoroutine( PrevPage() );
					}
				}
			}
		});
	}


	//ページジャンプダイアログが開いている時は閉じる
	public void ClosePageJumpDialogForce()
	{
		if(m_PageJumpDialog != null) {
			m_PageJumpDialog.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Selections are dropped before closing. If the equipped weapon was changed and the close is
	/// not forced, the player is asked: Yes calls Close(true) and No calls Close(false).
	/// </summary>
	public void OnCancelEvent(bool forceClose = false)
	{
		if( m_SelectWeapons != null ) m_SelectWeapons.Clear();
		if( m_SelectAccessoriesList != null ) m_SelectAccessoriesList = null;
		if( m_WeaponParamList != null ) m_WeaponParamList.Clear();

		//装備変更していないか確認
		if( IsModifyWeapon() && !forceClose ) {
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.INN_WEAPON_CHANGE_CONFIRM), delegate(Dialog.Result sel) {
				if( sel == Dialog.Result.Yes ) {
					Close(true);
				}
				else {
					Close(false);
				}
			});
		}
		else {
			Close(false);
		}
	}
	
	/// <summary>
	/// STORAGE mode uses the storage button instead. A missing reference stops the method early,
	/// which leaves the later sprites and button states untouched.
	/// </summary>
	private void SetButtonOKEnable(bool bEnable)
	{
		//預け、引出用
		if(mMode == MODE.STORAGE) {
			SetButtonStorageEnable(bEnable);
			return;
		}

		if(m_SpriteOK == null) return;
		m_SpriteOK.spriteName = bEnable == false ? "btn_common2_disable" : "btn_common_yes";
		if(m_SpriteOKText == null) return;
		m_SpriteOKText.gameObject.SetActive(true);
		m_SpriteOKText.spriteName = bEnable == false ? "txt_ok_disable" : "txt_ok";
		if(m_ButtonOK == null) return;
		m_ButtonOK.enabled = bEnable;
		m_ButtonOK.collider.enabled = bEnable;

		//武器合成画面用に装備ボタンにテキスト追加
		if(m_SpriteBaseText != null) {
			// In COMBINE_BASE and CUSTOM_MATERIAL modes the generic OK label is hidden and
			// replaced by a mode-specific label.
			if(mMode == MODE.COMBINE_BASE) {
				m_SpriteBaseText.gameObject.SetActive(true);
				m_SpriteOKText.gameObject.SetActive(false);
				m_SpriteBaseText.spriteName = bEnable == false ? "Text_DecideBase2" : "Text_DecideBase";
			}
			else {
				m_SpriteBaseText.gameObject.SetActive(false);
			}
		}

		if(m_SpriteMaterialText != null) {
			if(mMode == MODE.CUSTOM_MATERIAL) {
				m_SpriteMaterialText.gameObject.SetActive(true);
				m_SpriteOKText.gameObject.SetActive(false);
				m_SpriteMaterialText.spriteName = bEnable == false ? "Text_DecideMaterial2" : "Text_DecideMaterial";
			}
			else {
				m_SpriteMaterialText.gameObject.SetActive(false);
			}
		}
	}


	//強化をするかのボタンのイネーブル
	private void SetButtonCustomEnable(bool bEnable)
	{
		if(m_SpriteCustom == null) return;
		m_SpriteCustom.spriteName = bEnable == false ? "btn_common2_disable" : "btn_common_yes";
		if(m_SpriteCustomText == null) return;
		m_SpriteCustomText.spriteName = bEnable == false ? "Text_Synthesize2" : "btntxt_Synthesize";
		if(m_ButtonCustom == null) return;
		m_ButtonCustom.enabled = bEnable;
		m_ButtonCustom.collider.enabled = bEnable;
	}
	
	//預け、引出ボタンのイネーブル
	private void SetButtonStorageEnable(bool bEnable)
	{
		//預けリスト
		if(m_SpriteStorageOK == null) return;
		// Both direction labels get their sprite, but only the one for the current direction is
		// shown.
		m_SpriteStorageOK.spriteName = bEnable == false ? "btn_common2_disable" : "btn_common_yes";
		if(m_SpriteToStorage == null) return;
		m_SpriteToStorage.spriteName = bEnable == false ? "txt_vault_01_2" : "txt_vault_01";
		m_SpriteToStorage.gameObject.SetActive(!IsStorage());
		//引出リスト
		if(m_SpriteFromStorage == null) return;
		m_SpriteFromStorage.spriteName = bEnable == false ? "txt_vault_02_2" : "txt_vault_02";
		m_SpriteFromStorage.gameObject.SetActive(IsStorage());
		if(m_ButtonStorageOK == null) return;
		m_ButtonStorageOK.enabled = bEnable;
		m_ButtonStorageOK.collider.enabled = bEnable;
	}

	private void OpenWeaponSkillDetail()
	{
		// FrontalCollider is set before the skill request is sent. The callback rechecks
		// m_TempWeapon before opening the detail, because it may have been cleared during the
		// request.
		if( m_TempWeapon != null ) {
			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
			SendRequestWeaponSkill( m_TempWeapon.wId, () =>
			{
				if(m_TempWeapon != null)
				{
					// The flag after null is true only in EQUIPMENT mode, and the last flag is
					// false in the TRADE_PRIZE and TRADE_TICKET modes.
					Singleton<OutGameManager>.I.Menu.OpenWeaponSkillDetail(m_TempWeapon,
						m_Unit, false, null, ( mMode == MODE.EQUIPMENT ), !EnumExtension.In(mMode, MODE.TRADE_PRIZE, MODE.TRADE_TICKET));
				}
			});
		}
	}

	private void OpenWeaponCustomSkillDetail()
	{
		if( m_TempWeapon != null ) {
			Singleton<OutGameManager>.I.Menu.OpenWeaponCustomSkillDetail(m_TempWeapon, m_Unit, false, null);
		}
	}

	//外観変更
	private void OpenWeaponAppearanceChangeMenu()
	{
		if( m_TempWeapon != null ) {
			// After a change, the external callback is told, the matching list item reloads its
			// model, the weapon is attached again, and m_IsWeaponAppearanceChanged is set.
			Singleton<OutGameManager>.I.Menu.OpenWeaponAppearanceChangeMenu(m_TempWeapon, (WeaponModel.Param w) => {
				//武器表示更新
				if(m_OnWeaponAppearanceChange != null) m_OnWeaponAppearanceChange(w);
				//武器表示更新
				UI_WeaponEditListItem item = m_WeaponListItems.Find(i => i.m_Weapon.uwId == w.uwId);
				if(item != null) {
					item.LoadWeaponObject(null);
				}
				OnAttachWeapon(w, true);

				m_IsWeaponAppearanceChanged = true;
			});
		}
	}

	//属性変更
	private void OpenWeaponElementChangeMenu()
	{
		if( m_TempWeapon != null ) {
			Singleton<OutGameManager>.I.Menu.OpenWeaponElementChangeMenu(m_TempWeapon, (WeaponModel.Param w) => {
				if(m_OnWeaponAppearanceChange != null) m_OnWeaponAppearanceChange(w);	// 武器アイコンが外部ウィンドウに存在する場合があるのでそっちも更新
				
				m_IsWeaponAppearanceChanged = true;

				UI_WeaponEditListItem item = m_WeaponListItems.Find(i => i.m_Weapon.uwId == w.uwId);
				if(item != null) {
					// The returned weapon object replaces the old one in the list item, m_Weapons,
					// m_TempWeapon and, when it is the equipped weapon, in m_EquipedWeapon, so
					// every reference holds the updated element.
					item.m_Weapon = w;
					item.LoadWeaponObject(null);
					item.RefreshElemIcon();
				}
				
				OnAttachWeapon(w, false);

				var index = m_Weapons.FindIndex(oldWeapon => oldWeapon.uwId == w.uwId);
				m_Weapons[index] = w;
				m_TempWeapon = w;

				if(m_EquipedWeapon != null && m_EquipedWeapon.uwId == w.uwId)
				{
					m_EquipedWeapon = w;
				}
			});
		}
	}
}
