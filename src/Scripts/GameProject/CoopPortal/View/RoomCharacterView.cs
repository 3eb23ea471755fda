/*
 * Runs one room slot. Setup adds a creator and an effecter component to this object. The view then
 * handles model events only for its own slot index and rebuilds the character and its floating
 * info badge whenever the occupant or unit changes. Setup has to run before any event arrives,
 * because every handler uses the creator and the effecter. The creator's pre- and post-create and
 * destroy callbacks attach the badge to the new player, tell the single listener about player
 * changes, and notify the view manager. For the local player they also add a walk controller and a
 * virtual stick.
 */
using System;
using UnityEngine;

namespace CoopPortal
{
	public class RoomCharacterView : MonoBehaviour, IView
	{
		public const string AssetPath = "UI/Prefabs/Coop/RoomCharacterView";
		const string PuniconAssetPath = "Common/Prefabs/VirtualJoyStick";
		//----------------------------------------------------------------
		ViewManager m_Manager = null;
		/// <summary>
		/// Every event handler compares the event's slot against this value and ignores all other
		/// slots.
		/// </summary>
		int m_SlotIndex = 0;
		Transform m_RoomUI = null;
		Transform m_InitialTransform = null;
		GameObject m_Punicon = null;
		Action<Player> m_OnChangePlayer = null;
		RoomCharacterInfo m_CharacterInfo = null;
		RoomCharacterCreater m_Creater;
		RoomCharacterEffecter m_Effecter;
		/// <summary>
		/// Remembered visibility that is applied to the badge whenever it is shown or a character
		/// finishes creating.
		/// </summary>
		bool m_CharaInfoActive = true;
		RoomCamera m_RoomCamera = null;

		//----------------------------------------------------------------
		public bool IsMe { get; private set; }

		//----------------------------------------------------------------
		// IView
		//----------------------------------------------------------------
		public void SetViewManager(ViewManager viewManager)
		{
			m_Manager = viewManager;
		}

		public void RecvModelEvent(ModelEventBase evBase)
		{
			// Character changes and weapon changes take the same rebuild path. Resonance events
			// only forward their effect data with the current player.
			switch (evBase.GetEventId())
			{
				case ModelEventId.ChangeRoomSlotClient:
					ChangeRoomSlotClient ev = (ChangeRoomSlotClient)evBase;
					OnChangeRoomClient(ev.Slot);
					break;
				case ModelEventId.ChangeRoomCharacter:
					ChangeRoomCharacterEvent ev2 = (ChangeRoomCharacterEvent)evBase;
					OnChangeRoomCharacter(ev2.Slot);
					break;
				case ModelEventId.ChangeRoomCharacterWeapon:
					ChangeRoomCharacterWeaponEvent ev3 = (ChangeRoomCharacterWeaponEvent)evBase;
					OnChangeRoomCharacter(ev3.Slot);
					break;
				case ModelEventId.SyncCompleteInitialCharaPosition:
					SyncCompleteInitialCharaPosition ev4 = (SyncCompleteInitialCharaPosition)evBase;
					OnSyncCompleteInitialCharaPosition(ev4);
					break;
				case ModelEventId.ChangeSlotResonanceSkill:
					ChangeSlotResonanceSkillEvent ev5 = (ChangeSlotResonanceSkillEvent)evBase;
					if (ev5.Slot.SlotIndex == m_SlotIndex)
					{
						m_Effecter.SetResonanceEffect(ev5.EffectData, m_Creater.Player);
					}
					break;
			}
		}

		void OnChangeRoomClient(RoomSlotModel slot)
		{
			if (slot.SlotIndex != m_SlotIndex)
			{
				return;
			}

			// A new occupant: IsMe and the class effect are refreshed, then the character is
			// rebuilt and the next spawn goes back to the initial transform.
			IsMe = slot.IsMe;

			m_Effecter.InitializeClassEffect(slot);
			RefreshCharacter(slot);
			m_Creater.ResetLastTransform(m_InitialTransform);
		}

		void OnChangeRoomCharacter(RoomSlotModel slot)
		{
			if (slot.SlotIndex != m_SlotIndex)
			{
				return;
			}

			RefreshCharacter(slot);
		}

		void OnSyncCompleteInitialCharaPosition(SyncCompleteInitialCharaPosition ev)
		{
			if (ev.Slot.SlotIndex != m_SlotIndex)
			{
				return;
			}

			// After a failed sync the character stays where it was created.
			if (!ev.IsSuccess)
			{
				return;
			}

			// 開始時のキャラを指定した位置に移動させる
			m_Creater.SetCharacterPosition(ev.Position, ev.Direction);
		}

		//----------------------------------------------------------------
		// 機能
		//----------------------------------------------------------------
		public void AddListener(Action<Player> onChangePlayer)
		{
			// Only one listener is kept, so each call replaces the previous one.
			m_OnChangePlayer = onChangePlayer;
		}

		public void Setup(int slotIndex, RoomSlotModel slot, Transform roomUI, Transform initTransform, RoomCamera roomCamera)
		{
			m_SlotIndex = slotIndex;
			IsMe = slot.IsMe;
			m_RoomUI = roomUI;
			m_InitialTransform = initTransform;
			m_RoomCamera = roomCamera;

			// Creater
			m_Creater = gameObject.AddComponent<RoomCharacterCreater>();
			m_Creater.Setup(slotIndex, IsMe);
			m_Creater.AddLisener(OnPreCreateCharacter, OnPostCreateCharacter, OnPreDestroyCharacter, OnPostDestroyCharacter);
			m_Creater.ResetLastTransform(initTransform);

			// Effect
			m_Effecter = gameObject.AddComponent<RoomCharacterEffecter>();
			m_Effecter.Setup(m_Creater);
			m_Effecter.SetResonanceEffect(slot.ResonanceEffect, null); // 生成タイミングのディレイが存在するのでRoomCharacterEffecterに持たせない
			m_Effecter.InitializeClassEffect(slot);

			// Target
			if (slot.Client != null)
			{
				RefreshCharacter(slot);
			}
		}

		void RefreshCharacter(RoomSlotModel slot)
		{
			// An empty slot is torn down and stops here. Otherwise the badge and character are
			// rebuilt, and the slot is checked again after creation, so a slot that emptied while
			// the character was loading is torn down then.
			if (TryDestroyCharacter(slot))
			{
				return;
			}

			CreateCharacterInfo(slot);
			CreateCharacter(slot.Client.UnitParam,
				onCompleteCreation: () =>
				{
					TryDestroyCharacter(slot);
				}
			);
		}

		bool TryDestroyCharacter(RoomSlotModel slot)
		{
			if (slot.IsEmpty)
			{
				m_Creater.Destroy(null);
				DestroyCharacterInfo();
				return true;
			}
			return false;
		}

		void CreateCharacter(global::UnitModel.Param unit, Action onCompleteCreation = null)
		{
			// A null unit creates nothing, and onCompleteCreation is not invoked.
			if (unit == null)
			{
				return;
			}
			m_Creater.Create(unit, onCompleteCreation);
		}

		//----------------------------------------------------------------
		// イベント
		//----------------------------------------------------------------
		void OnPreCreateCharacter(Action onComplete)
		{
			// There is no pre-create work, so the creator continues immediately.
			Util.SafeInvoke(onComplete);
		}

		void OnPostCreateCharacter(Player player, Action onComplete)
		{
			m_Effecter.AttachResonanceEffect(player);
			// SetTarget turns the badge on, and the next line then applies m_CharaInfoActive, so a
			// HideUI call made earlier still wins.
			SetCharacterInfoTarget(player);

			SetCharacterInfoActive();

			// Only the local player's character gets walk controls.
			if (IsMe)
			{
				SetupWalkCharacter(player);
			}

			Util.SafeInvoke(m_OnChangePlayer, player);
			Util.SafeInvoke(onComplete);

			m_Manager.SendViewEvent(new CreateCharacterModelViewEvent());
		}

		void OnPreDestroyCharacter(Player player, Action onComplete)
		{
			// The joystick goes before the player so that it never outlives the character.
			DestroyPunicon();
			Util.SafeInvoke(onComplete);
		}

		void OnPostDestroyCharacter(Action onComplete)
		{
			// Clearing the target also hides the badge.
			SetCharacterInfoTarget(null);

			Util.SafeInvoke(m_OnChangePlayer, null);
			Util.SafeInvoke(onComplete);
		}

		//----------------------------------------------------------------
		// 機能
		//----------------------------------------------------------------
		public bool TryGetCurrentUcid(out ulong ucid)
		{
			// ucid stays 0 whenever this returns false.
			ucid = 0;

			if (!m_Creater.HasPlayer)
			{
				return false;
			}

			if (m_Creater.Player.unit == null)
			{
				return false;
			}

			ucid = m_Creater.Player.unit.UcId;
			return true;
		}

		void SetupWalkCharacter(Player player)
		{
			DestroyPunicon();

			// キャラに付ける
			player.gameObject.AddComponent<PortalUserController>();
			// Reads the controller back through player.controller after adding the component.
			PortalUserController controller = (PortalUserController)player.controller;

			// ModelView
			controller.SetViewManager(m_Manager);

			// ジョイパッド
			// ジョイパッドの位置は適当
			m_Punicon = (GameObject)Instantiate(Resources.Load(PuniconAssetPath));
			// The joystick is parented under the room UI at its origin, and SetWalkEnable shows or
			// hides it.
			m_Punicon.transform.parent = m_RoomUI;
			m_Punicon.transform.localScale = Vector3.one;
			m_Punicon.transform.localPosition = Vector3.zero;
			m_Punicon.transform.localRotation = Quaternion.identity;
			controller.virtualStick = m_Punicon.GetComponent<VirtualStick>();
			// Hidden at first, and SetWalkEnable(true) shows it.
			controller.virtualStick.SetVirtualStickDisp(false);

			// カメラ
			controller.mainCamera = m_RoomCamera.MainCamera;
		}

		void DestroyPunicon()
		{
			if (m_Punicon != null)
			{
				Destroy(m_Punicon);
			}
		}

		public void SetWalkEnable(bool isEnable)
		{
			if (!m_Creater.HasPlayer)
			{
				return;
			}

			// キャラクターの操作リクエスト用
			Player player = m_Creater.Player;
			if (player.controller == null)
			{
				return;
			}

			// The controller and the joystick are switched together, so input and the visible
			// stick stay in step.
			player.controller.enabled = isEnable;

			if (m_Punicon != null)
			{
				m_Punicon.gameObject.SetActive(isEnable);
			}
		}

		//----------------------------------------------------------------
		void CreateCharacterInfo(RoomSlotModel slot)
		{
			if (slot.SlotIndex != m_SlotIndex)
			{
				return;
			}

			// The old badge is removed immediately so that two badges never exist for one slot.
			DestroyCharacterInfo();

			if (slot.Client == null || slot.Client.UnitParam == null)
			{
				return;
			}

			// Create
			GameObject info = (GameObject)Instantiate(Resources.Load(RoomCharacterInfo.AssetPath));
			info.transform.SetParent(m_RoomUI, false);
			m_CharacterInfo = info.GetComponent<RoomCharacterInfo>();
			m_CharacterInfo.Setup(slot.Client.UnitParam, slot.Client.userName, slot.Client.bpLevel, slot.SlotIndex);
			// Stays hidden until OnPostCreateCharacter sets the target and applies
			// m_CharaInfoActive.
			m_CharacterInfo.gameObject.SetActive(false);
		}

		public void HideUI()
		{
			m_CharaInfoActive = false;
			SetCharacterInfoActive();
		}

		public void ShowUI()
		{
			m_CharaInfoActive = true;
			// During creation, OnPostCreateCharacter applies the flag instead.
			if (!m_Creater.IsCreating) // これが無いとたまに透けているまま表示するようになる
			{
				SetCharacterInfoActive();
			}
		}

		void DestroyCharacterInfo()
		{
			if (m_CharacterInfo != null)
			{
				DestroyImmediate(m_CharacterInfo.gameObject);
				m_CharacterInfo = null;
			}
		}

		void SetCharacterInfoTarget(Player player)
		{
			if (m_CharacterInfo != null)
			{
				m_CharacterInfo.SetTarget(player);
			}
		}

		void SetCharacterInfoActive()
		{
			if (m_CharacterInfo != null)
			{
				m_CharacterInfo.gameObject.SetActive(m_CharaInfoActive);
			}
		}

		public void UpdateClassEffect()
		{
			if (m_CharacterInfo != null)
			{
				// isInit: true lets the badge's LateUpdate keep re-applying the render queue from
				// now on.
				m_CharacterInfo.UpdateClassEffect(isInit: true);
			}
		}

		public int GetPanelDepth()
		{
			if (m_CharacterInfo != null)
			{
				return m_CharacterInfo.GetPanelDepth();
			}
			// Returns 0 when there is no badge.
			return 0;
		}

		//----------------------------------------------------------------
		void OnDestroy()
		{
			// The joystick lives under the room UI rather than under this object, so it is removed
			// here.
			DestroyPunicon();
		}
	}
}
