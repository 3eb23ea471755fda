/*
 * Runs the co-op deck editing screen, driven by a handshake with the controller. Show hides the
 * header and footer and sends RequestEditDeckViewEvent. The controller answers with a
 * ChangeDeckLock model event: when it is unlocked, a UI_UnitCoopList is built and opened, and when
 * it is locked, the modal is closed. Closing the list sends CompleteEditDeckViewEvent. If that
 * completion reports failure, the view asks every controller to leave the room.
 */
using UnityEngine;
using System.Collections;

namespace CoopPortal
{
	public class UnitEditorView : StackableViewBase
	{
		public const string AssetPath = @"UI/Prefabs/Coop/UnitEditorView";
		const string UnitCoopEditListAssetPath = @"UI/Prefabs/UI_UnitCoopList";
        /// <summary>
        /// Set only by Open; it stays null until an unlocked ChangeDeckLock event arrives, so
        /// DestroyUnitEditList checks it.
        /// </summary>
        UI_UnitCoopList		m_UnitEditList;

		public override void RecvModelEvent (ModelEventBase evBase)
		{
			var evId = evBase.GetEventId ();
			switch(evId)
			{
			// Unlock means the controller is ready for editing, so the list opens; lock ends the
			// screen by closing the modal, which leads to Hide.
			case ModelEventId.ChangeDeckLock:
			{
				var ev = (ChangeDeckLockEvent)evBase;
				if (!ev.IsLock)
				{
					this.Open(ev.RoomUnit);
				}
				else
				{
					m_UIStacker.CloseModal();
				}
			}
				break;
			}
		}

		public override IEnumerator Show(object param)
		{
			// The header and footer are hidden here and turned back on in Hide, so the two calls
			// must stay paired.
			m_UIStacker.CommonActivator.SetHeaderEnable(false);
			m_UIStacker.CommonActivator.SetFooterEnable(false);
			m_Manager.SendViewEvent (new RequestEditDeckViewEvent(), ControllerFilter.CoopType);
			yield break;
		}

		public override IEnumerator Hide()
		{
			DestroyUnitEditList();
			m_UIStacker.CommonActivator.SetHeaderEnable(true);
			m_UIStacker.CommonActivator.SetFooterEnable(true);
			yield break;
		}
		
		public override void Destroy()
		{
			// Releases CharacterManager's resources through ResourceManager, but only while both
			// singletons still exist, for example not during shutdown teardown.
			if (Singleton<CharacterManager>.IsValid () && Singleton<ResourceManager>.IsValid ()) {
				Singleton<ResourceManager>.I.Unload (Singleton<CharacterManager>.I);
			}
		}
		
		private void Awake ()
		{
			var cameraList = this.GetComponentInChildren<Camera>();
			// Scales the 3D camera's field of view to the active UI height ratio; for example, 60
			// with a ratio of 1.25 becomes 48.
			cameraList.fieldOfView /= Singleton<UIManager>.I.DefaultPerActiveHeightRatio;
		}

		private void Open(global::UnitModel.Param unit)
		{
			m_UnitEditList = CreateUnitEditList();
			m_UnitEditList.Open(unit, OnCloseUnitEditList);
		}
		
		private UI_UnitCoopList CreateUnitEditList()
		{
			var listObj = Instantiate(Resources.Load(UnitCoopEditListAssetPath)) as GameObject;
			// Assigning transform.parent keeps the world position, so the local scale and position
			// are reset afterwards to place the list at the UI camera's origin.
			listObj.transform.parent = Singleton<UIManager>.I.UICamera.transform;
			listObj.transform.localScale = Vector3.one;
			listObj.transform.localPosition = Vector3.zero;
			return listObj.GetComponent<UI_UnitCoopList>();
		}

		private void DestroyUnitEditList()
		{
			if (m_UnitEditList != null)
			{
				Destroy(m_UnitEditList.gameObject);
			}
		}

		private void OnCloseUnitEditList(global::UnitModel.Param unitPram)
		{
			// A null unit sends the completion without a unit id, using the overload that takes
			// only the callback.
			if(unitPram != null)
			{
				m_Manager.SendViewEvent(new CompleteEditDeckViewEvent(unitPram.UeId, OnCompleteDeckEdit), ControllerFilter.CoopType);
			}
			else
			{
				m_Manager.SendViewEvent(new CompleteEditDeckViewEvent(OnCompleteDeckEdit), ControllerFilter.CoopType);
			}
		}
		private void OnCompleteDeckEdit(bool isSuccess)
		{
			if (!isSuccess)
			{
				m_Manager.SendViewEvent (new RequestLeaveRoomEvent(), ControllerFilter.All);
			}
		}
    }
}
