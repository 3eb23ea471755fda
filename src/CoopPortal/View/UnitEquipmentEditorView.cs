/*
 * Runs the co-op equipment editor for one unit, switching between a weapon editor and an accessory
 * editor. Show stores the requested start tab and close callback, then asks the controller to
 * begin editing the unit id. When an unlocked ChangeUnitEquipLock event arrives, Open does the
 * rest in order. It swaps the shared root 3D camera to this view's camera, creates both editor
 * sub-views, and wires their callbacks. Then it opens the weapon editor with the data that came
 * with the event. The two editors call back here to swap with each other or to close. Hide
 * restores the camera and destroys both editors.
 */
using UnityEngine;
using System.Collections;
using System;

namespace CoopPortal
{
	public class UnitEquipmentEditorView : StackableViewBase
	{
		public const string AssetPath = @"UI/Prefabs/Coop/UnitEquipmentEditorView";
		/// <summary>
		/// Declared here but not read anywhere in this class.
		/// </summary>
		public static Vector3 ModelPosition = new Vector3 (-0.1f, 0f, 9f);

		public class Argument
		{
			public ulong ucid;
			public EditType editType;
			public Action<bool> onClose;
		}

		public enum EditType
		{
			WEAPON = 0,
			ACCESSORY1 = 1,
			ACCESSORY2 = 2,
		}

		[SerializeField]
		private Camera		m_EditPlayerCamera;
		WeaponEditorView m_WeaponEditor;
		AccessoryEditorView m_AccessoryEditor;
		Camera m_PrevRoot3DCamera;
		/// <summary>
		/// Kept from Show until the lock event arrives, because the event itself does not carry the
		/// requested tab.
		/// </summary>
		EditType m_StartEditType;
		/// <summary>
		/// The caller's close callback; it is invoked with the success flag on every close, whether
		/// or not it succeeded.
		/// </summary>
		Action<bool> m_requestedOnCloseAction;

		public override void RecvModelEvent (ModelEventBase evBase)
		{
			var evId = evBase.GetEventId ();
			switch (evId) 
			{
			case ModelEventId.ChangeUnitEquipLock:
			{
				var ev = (ChangeUnitEquipLockEvent)evBase;
				if (!ev.IsLock)
				{
					this.Open(ev.UnitPram, ev.WeaponList, ev.UnitList, ev.DeckList, m_StartEditType);
				}
				else
				{
					m_UIStacker.CloseModal();
				}
			}
				break;
			}
		}

		public override IEnumerator Show (object param)
		{
			var arg = param as Argument;
			// Without a valid Argument, nothing is requested and no lock event will follow.
			if (arg == null) yield break;
			m_StartEditType = arg.editType;
			m_requestedOnCloseAction = arg.onClose;
			m_UIStacker.CommonActivator.Reset();
			m_UIStacker.CommonActivator.SetHeaderEnable(false);
			this.RequestEquipStart (arg.ucid);
		}

		public override IEnumerator Hide ()
		{
			m_UIStacker.CommonActivator.Reset();
			m_UIStacker.CommonActivator.SetHeaderEnable(true);
			// The editors exist only after Open has run, so the camera and editors are only
			// restored or destroyed if the screen actually opened.
			if (m_WeaponEditor != null)
			{
				ResetCamera();
				DestroyEditor();
			}
			yield break;
		}

		private void RequestEquipStart(ulong ucid)
		{
			m_Manager.SendViewEvent (new RequestEditUnitEquipViewEvent(ucid), ControllerFilter.All);
		}

		private void CompleteEquip(ulong ucid)
		{
			m_Manager.SendViewEvent (new CompleteEditUnitEquipViewEvent(ucid), ControllerFilter.All);
		}

		private void Open(global::UnitModel.Param unit, WeaponModelList weaponList, UnitModelList unitList, DeckModelList deckList, EditType editType)
		{
			SetCamera();
			// Only ACCESSORY2 selects the second accessory slot (index 1); WEAPON and ACCESSORY1
			// both use index 0.
			var accessoryIndex = editType == EditType.ACCESSORY2 ? 1 : 0; 
			CreateEditorView(unit, accessoryIndex);
			// Callbacks are wired before InitializeOpen so that any close or swap raised while
			// opening reaches this view.
			SetCallback();
			m_WeaponEditor.InitializeOpen(unit, weaponList, unitList, deckList, editType != EditType.WEAPON);
		}
		private void SetCamera()
		{
			// Saves the current root camera so ResetCamera can put it back.
			m_PrevRoot3DCamera = Singleton<CameraManager>.I.root3D;
			var editPlayerCamera3D = m_EditPlayerCamera;
			Singleton<CameraManager>.I.root3D = editPlayerCamera3D;
			m_EditPlayerCamera.enabled = true;
		}
		private void ResetCamera()
		{
			Singleton<CameraManager>.I.root3D = m_PrevRoot3DCamera;
			m_EditPlayerCamera.enabled = false;
		}

		private void CreateEditorView(global::UnitModel.Param unit, int accessoryIndex)
		{
			var weaponPrefab = Resources.Load (WeaponEditorView.AssetPath);
			m_WeaponEditor = m_Manager.CreateView<WeaponEditorView> (weaponPrefab, this.transform);
			m_WeaponEditor.Setup (m_EditPlayerCamera);
			
			var accessoryPrefab = Resources.Load (AccessoryEditorView.AssetPath);
			m_AccessoryEditor = m_Manager.CreateView<AccessoryEditorView> (accessoryPrefab, this.transform);
			m_AccessoryEditor.Setup (unit, m_EditPlayerCamera, accessoryIndex);
		}
		private void DestroyEditor()
		{
			m_Manager.Unregister (m_WeaponEditor);
			MonoBehaviour.Destroy (m_WeaponEditor.gameObject);
			m_Manager.Unregister (m_AccessoryEditor);
			MonoBehaviour.Destroy (m_AccessoryEditor.gameObject);
		}

		private void SetCallback()
		{
			m_WeaponEditor.AddListener (OnClose, OnChangeToAccessory);
			m_AccessoryEditor.AddListener (OnClose, OnChangeToWeapon);
		}

		private void OnClose(bool isSuccess, ulong ucid)
		{
			// On failure the view leaves the room and closes itself, but the caller's callback and
			// the completion event are still sent after that.
			if (!isSuccess)
			{
				m_Manager.SendViewEvent (new RequestLeaveRoomEvent(), ControllerFilter.All);
				m_UIStacker.CloseModal ();
			}
			Util.SafeInvoke(m_requestedOnCloseAction, isSuccess);
			CompleteEquip (ucid);
		}
		private void OnChangeToAccessory()
		{
			m_WeaponEditor.PreHide ();
			// The weapon editor is only deactivated afterwards, so its Player is still valid when
			// it is handed to the accessory editor.
			m_AccessoryEditor.Show (m_WeaponEditor.Player);
			m_WeaponEditor.Hide ();
		}
		private void OnChangeToWeapon()
		{
			m_AccessoryEditor.PreHide ();
			m_WeaponEditor.Show ();
			m_AccessoryEditor.Hide ();
		}
	}
}
