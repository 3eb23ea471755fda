/*
 * Runs the weapon part of the equipment editor as a sub-view. It owns a UI_WeaponEditList and
 * relays its results to the owner through the close and suspend callbacks given to AddListener.
 * Weapon choices are saved by sending UpdateUnitWeaponViewEvent before the owner is told. While
 * the editor is showing, it hooks scene changes. A pending scene change is made to wait until the
 * weapon save completes, or until this object is destroyed.
 */
using UnityEngine;
using System;

namespace CoopPortal
{
	public class WeaponEditorView : MonoBehaviour, IView
	{
		public const string AssetPath = @"UI/Prefabs/Coop/WeaponEditorView";
		public static Vector3 ModelPosition = new Vector3 (-0.1f, 0f, 9f);
		ViewManager					m_Manager;
		UI_WeaponEditList			m_WeaponEditList;
		Camera						m_PrevRoot3DCamera;
		/// <summary>
		/// Holds the scene-change completion callback while a cancel triggered by a scene change is
		/// saving; it is run and cleared exactly once, by OnCompleteUpdateModel or OnDestroy.
		/// </summary>
		SceneChangeListener.OnComplete m_OnChangeSceneHookAction;
		Action<bool, ulong>			m_OnClose;
		Action						m_OnSuspend;
		
		public Player Player
		{
			// Null before Setup; after Hide it still returns the model, because the list is only
			// deactivated.
			get{ return m_WeaponEditList == null ? null : m_WeaponEditList.Player; }
		}
		
		public void SetViewManager(ViewManager viewManager)
		{
			m_Manager = viewManager;
		}
		
		public void RecvModelEvent (ModelEventBase evBase)
		{
		}

		public void AddListener(Action<bool, ulong> onClose, Action onSuspend)
		{
			m_OnClose = onClose;
			m_OnSuspend = onSuspend;
		}
		
		public void Setup(Camera playrCamera)
		{
			m_WeaponEditList = UI_WeaponEditList.Create(Singleton<UIManager>.I.UICamera.transform, playrCamera);
			SetCallback ();
		}

		public void InitializeOpen(global::UnitModel.Param unit, WeaponModelList weaponList, UnitModelList unitList, DeckModelList deckList, bool isDirectAccessory)
		{
			m_WeaponEditList.gameObject.SetActive (true);
			var weaponListByType = weaponList.GetParamListFromType (unit.Weapon.WeaponType, true);
			m_WeaponEditList.Open (weaponListByType, ModelPosition, deckList.GetEquipUnitParamList(), unit, isDirectAccessory);
			// Added in InitializeOpen and Show, and removed in PreHide and OnDestroy, so only the
			// visible editor answers scene changes.
			m_Manager.SceneChangeListener.Add(OnOutGameChangeScene);
		}

		public void Show()
		{
			m_WeaponEditList.gameObject.SetActive (true);
			// Reattaches the model, which may have been used by the accessory editor, at this
			// editor's position before resuming.
			m_WeaponEditList.SetModelParent (this.Player, ModelPosition);
			m_WeaponEditList.Resume();
			m_Manager.SceneChangeListener.Add(OnOutGameChangeScene);
		}

		public void PreHide()
		{
			m_Manager.SceneChangeListener.Remove(OnOutGameChangeScene);
		}

		public void Hide()
		{
			m_WeaponEditList.gameObject.SetActive (false);
		}

		private void SetCallback()
		{
			m_WeaponEditList.m_OnClose = this.OnCloseWeaponEdit;
			m_WeaponEditList.m_OnUpdateWeapon = this.OnUpdateWeaponForSwitchAccessory;
			m_WeaponEditList.m_OnSwitchAccessory = this.OnSwitchAccessory;
		}
		
		private void OnDestroy()
		{
			if(m_WeaponEditList != null)
			{
				Destroy(m_WeaponEditList.gameObject);
			}
			if (m_OnChangeSceneHookAction != null)
			{
				// Releases a pending scene change so it does not wait on an editor that no longer
				// exists.
				m_OnChangeSceneHookAction();
				m_OnChangeSceneHookAction = null;
			}
			m_Manager.SceneChangeListener.Remove(OnOutGameChangeScene);
		}

		private void OnCloseWeaponEdit(global::WeaponModel.Param weapon)
		{
			UpdateModel (weapon, OnCompleteUpdateModel);
		}
		private void OnCompleteUpdateModel(bool isSuccess, ulong ucid)
		{
			if (m_OnChangeSceneHookAction != null) 
			{
				m_OnChangeSceneHookAction();
				m_OnChangeSceneHookAction = null;
			}
			Util.SafeInvoke (m_OnClose, isSuccess, ucid);
		}
		private void UpdateModel(global::WeaponModel.Param weaponParam, Action<bool, ulong> onComplete)
		{
			var isWeaponAppearanceChanged = m_WeaponEditList.m_IsWeaponAppearanceChanged;
			// The appearance flag is read and cleared, so one change is sent with exactly one
			// save.
			m_WeaponEditList.m_IsWeaponAppearanceChanged = false;
			m_Manager.SendViewEvent (new UpdateUnitWeaponViewEvent(m_WeaponEditList.UcId, weaponParam.UwId, isWeaponAppearanceChanged, onComplete), ControllerFilter.CoopType);
		}

		private void OnSwitchAccessory()
		{
			Util.SafeInvoke (m_OnSuspend);
		}

		private void OnUpdateWeaponForSwitchAccessory (global::WeaponModel.Param weapon)
		{
			// Saves the weapon before switching tabs; on failure it closes with the failure result
			// instead of switching.
			UpdateModel (weapon, (success, ucid)=> {
				if (!success) {
					Util.SafeInvoke (m_OnClose, success, ucid);
					return;
				}
				this.OnSwitchAccessory();
			});
		}

		private void OnOutGameChangeScene(SceneChangeListener.OnComplete onComplete)
		{
			if(m_WeaponEditList == null)
			{
				// With no list there is nothing to save, so the scene change continues at once.
				if(onComplete != null)
					onComplete();
				return;
			}
			m_OnChangeSceneHookAction = onComplete;
			// The completion callback is stored first, because cancelling leads to a save whose
			// completion runs it.
			m_WeaponEditList.OnCancelEvent (true);
		}
	}
}
