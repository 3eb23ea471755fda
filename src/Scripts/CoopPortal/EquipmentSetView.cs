/*
 * Hosts the unit menu used to edit an equipment set. Show only converts its param to a unit id,
 * sends RequestEquipmentSetEditEvent and hides the header; the menu appears later, when a
 * ChangeUnitEquipmentSetLock model event with IsLock false arrives and Open builds it. From the
 * menu, weapon and accessory changes open UnitEquipmentEditorView as a modal, while closing or
 * loading a set sends a completion event carrying the unit's id. Hide destroys the menu and
 * restores the header, and Resume hides the header again.
 */
using System.Collections;
using System;
using UnityEngine;

namespace CoopPortal
{
	/// <summary>
	/// 編成セット所有者表示画面
	/// </summary>
	public class EquipmentSetView : StackableViewBase
	{
		public const string AssetPath = "UI/Prefabs/Coop/EquipmentSetView";

		/// <summary>
		/// Created by Open and destroyed by Hide; the ChangeUnitEquipLock handler and the editor
		/// callbacks assume it already exists.
		/// </summary>
		private UI_UnitMenu m_unitMenu;

		/// <summary>
		/// モデルイベントの受信
		/// </summary>
		/// <param name="evBase"></param>
		public override void RecvModelEvent(ModelEventBase evBase)
		{
			// An unlocked set opens the menu for the given unit and a locked one closes the top
			// modal. ChangeUnitEquipLock with IsLock true reopens the existing menu for its unit
			// and makes it visible; an unlock of that kind and any other id are ignored.
			switch (evBase.GetEventId())
			{
				case ModelEventId.ChangeUnitEquipmentSetLock:
					var lockState = (ChangeUnitEquipmentSetLockEvent) evBase;
					if (lockState.IsLock == false)
					{
						Open(lockState.UnitPram);
					}
					else
					{
						m_UIStacker.CloseModal();
					}
					break;

				case ModelEventId.ChangeUnitEquipLock:
					var lockEquip = (ChangeUnitEquipLockEvent) evBase;
					if (lockEquip.IsLock == true)
					{
						m_unitMenu.Open(lockEquip.UnitPram, true, true, false);
						m_unitMenu.gameObject.SetActive(true);
					}
					break;
			}
		}

		/// <summary>
		/// 武器欄にユニット編集一覧を表示する
		/// </summary>
		/// <param name="unitMenu"></param>
		private void OnOpenWeaponEditList(UI_UnitMenu unitMenu)
		{
			// The editor modal gets the unit's UcId; if it closes with isSuccess false, the modal
			// is closed from here. The final callback passed to OpenModal hides the unit menu.
			m_UIStacker.OpenModal<UnitEquipmentEditorView>("UI/Prefabs/Coop/UnitEquipmentEditorView", new UnitEquipmentEditorView.Argument
			                                               {
				ucid = unitMenu.m_Unit.UcId,
				onClose = (bool isSuccess) => 
				{
					if (!isSuccess)
					{
						m_UIStacker.CloseModal();
					}
				}
			}, () =>
			{
				m_unitMenu.gameObject.SetActive(false);
			});
		}

		/// <summary>
		/// indexで指定されるアクセサリー欄にユニット編集一覧を表示する
		/// </summary>
		/// <param name="unitMenu"></param>
		/// <param name="index"></param>
		private void OnOpenAccessoryEditList(UI_UnitMenu unitMenu, int index)
		{
			// Index 0 edits ACCESSORY1; any other index, not just 1, edits ACCESSORY2.
			m_UIStacker.OpenModal<UnitEquipmentEditorView>("UI/Prefabs/Coop/UnitEquipmentEditorView", new UnitEquipmentEditorView.Argument
			                                               {
				ucid = unitMenu.m_Unit.UcId,
				editType = index == 0 ? UnitEquipmentEditorView.EditType.ACCESSORY1 : UnitEquipmentEditorView.EditType.ACCESSORY2,
				onClose = (bool isSuccess) => 
				{

					if (!isSuccess)
					{
						m_UIStacker.CloseModal();
					}
				}
			}, () =>
			{
				m_unitMenu.gameObject.SetActive(false);
			});
		}

		/// <summary>
		/// 編成セットを読み込む
		/// </summary>
		/// <param name="unit"></param>
		private void LoadEquipmentSet(global::UnitModel.Param unit)
		{
			// Sends CompleteEquipmentSetLoadEvent with the unit's UcId to all controllers; nothing
			// is loaded inside this view.
			m_Manager.SendViewEvent(new CompleteEquipmentSetLoadEvent(unit.UcId), ControllerFilter.All);
		}

		/// <summary>
		/// 閉じる
		/// </summary>
		/// <param name="unitMenu"></param>
		private void OnClose(UI_UnitMenu unitMenu)
		{
			// The menu is only hidden here; a later ChangeUnitEquipLock event can show it again,
			// and Hide destroys it.
			m_unitMenu.gameObject.SetActive(false);
			m_Manager.SendViewEvent(new CompleteEquipmentSetEditEvent(unitMenu.m_Unit.UcId), ControllerFilter.All);
		}

		/// <summary>
		/// 開く
		/// </summary>
		/// <param name="unit"></param>
		private void Open(global::UnitModel.Param unit)
		{
			// The menu is created under the UI camera, not under this view, which is why Hide
			// destroys it explicitly; its four callbacks are wired before Open.
			m_unitMenu = UI_Util.CreateUI<UI_UnitMenu>(Singleton<UIManager>.I.UICamera.transform);
			m_unitMenu.m_OnClickWeaponChange    = OnOpenWeaponEditList;
			m_unitMenu.m_OnClickAccessoryChange = OnOpenAccessoryEditList;
			m_unitMenu.m_OnClose                = OnClose;
			m_unitMenu.m_OnLoadEquipmentSet     = LoadEquipmentSet;
			m_unitMenu.Open(unit, true, true, false);
		}

		/// <summary>
		/// 表示処理
		/// </summary>
		/// <param name="param"></param>
		/// <returns></returns>
		public override IEnumerator Show(object param)
		{
			// Convert.ToUInt64 accepts numeric or numeric-string params and throws for values it
			// cannot convert, so the caller must pass the unit id.
			ulong ucId = Convert.ToUInt64(param);

			m_Manager.SendViewEvent(new RequestEquipmentSetEditEvent(ucId), ControllerFilter.All);

			// The header stays off for this screen; Hide turns it back on and Resume turns it off
			// again.
			m_UIStacker.CommonActivator.SetHeaderEnable(false);

			yield break;
		}

		/// <summary>
		/// 非表示処理
		/// </summary>
		/// <returns></returns>
		public override IEnumerator Hide()
		{
			if (m_unitMenu != null)
			{
				GameObject.Destroy(m_unitMenu.gameObject);
			}
			m_UIStacker.CommonActivator.SetHeaderEnable(true);
			yield break;
		}

		/// <summary>
		/// 再開処理
		/// </summary>
		/// <returns></returns>
		public override IEnumerator Resume()
		{
			m_UIStacker.CommonActivator.SetHeaderEnable(false);

			yield break;
		}
	}

}
