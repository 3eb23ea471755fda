/*
 * Creates and removes the character shown in one room slot, with hooks around each step. Create
 * stops any running create or destroy; its coroutine then destroys the current character and waits
 * for pre-create listeners. It loads and pops the new unit, places it at the last remembered pose
 * and registers it in the coop slot, and as the local character when isMe is set, then waits for
 * post-create listeners. Destroy runs pre-destroy listeners, remembers the pose, depops and
 * unregisters the character, unloads this owner's resources and waits for post-destroy listeners.
 * Setup must run first, because both sequences read the slot index and isMe.
 */
using UnityEngine;
using System.Collections;

namespace CoopPortal {

	public class RoomCharacterCreater : MonoBehaviour {
		/// <summary>
		/// Each hook receives a callback that it must call for the sequence to go on; a hook that
		/// never calls it stalls the coroutine.
		/// </summary>
		public delegate void OnPreCreate          (System.Action onComplete);
		public delegate void OnPostCreate         (Player player, System.Action onComplete);
		public delegate void OnPreDestroy         (Player player, System.Action onComplete);
		public delegate void OnPostDestroy        (System.Action onComplete);

		private Coroutine m_CreateCoroutine;
		private Coroutine m_DestroyCoroutine;
		private Vector3 m_LastPosition;
		private Quaternion m_LastRotation;
		private Player m_Player;
		private bool m_IsMe;
		private int m_SlotIndex;

		private OnPreCreate m_PreCreate;
		private OnPostCreate m_PostCreate;
		private OnPreDestroy m_PreDestroy;
		private OnPostDestroy m_PostDestroy;

		public Player Player { get { return m_Player; } }
		public bool HasPlayer { get { return m_Player != null; } }
		public bool IsCreating { get { return m_CreateCoroutine != null; } }

		public void Setup(int slotIndex, bool isMe) {
			m_SlotIndex = slotIndex;
			m_IsMe = isMe;
		}

		public void AddLisener(
			OnPreCreate preCreate = null,
			OnPostCreate postCreate = null,
			OnPreDestroy preDestroy = null,
			OnPostDestroy postDestroy = null
			) {
			// Null arguments leave a delegate unchanged. With several listeners on one delegate,
			// the first one to call back ends the wait.
			m_PreCreate     += preCreate;
			m_PostCreate    += postCreate;
			m_PreDestroy    += preDestroy;
			m_PostDestroy   += postDestroy;
		}

		public void ResetLastTransform(Transform initialTransform) {
			m_LastPosition = initialTransform.position;
			m_LastRotation = initialTransform.rotation;
		}

		/// <summary>
		/// The pose is stored even when there is no character, so the next Create uses it.
		/// </summary>
		public void SetCharacterPosition(Vector3 position, Vector3 direction) {
			m_LastPosition = position;
			m_LastRotation = Quaternion.LookRotation(direction);
			if (m_Player != null) {
				m_Player.transform.position = m_LastPosition;
				m_Player.transform.rotation = m_LastRotation;
			}
		}

		private void CacheLastTransform() {
			if (m_Player == null) return;
			m_LastPosition = m_Player.transform.position;
			m_LastRotation = m_Player.transform.rotation;
		}

		public void Create(global::UnitModel.Param unitParam, System.Action onCompleteCreation = null) {
			if (unitParam == null) return;

			StopDestroy();
			StopCreate();
			// Stopping a running create or destroy drops its onComplete, which is then never
			// called.
			m_CreateCoroutine = StartCoroutine(_Create(unitParam, onCompleteCreation));
		}

		private void StopCreate() {
			if (m_CreateCoroutine != null) {
				StopCoroutine(m_CreateCoroutine);
				m_CreateCoroutine = null;
			}
		}

		private IEnumerator _Create(global::UnitModel.Param unitParam, System.Action onComplete = null) {
			{
				bool isFinished = false;
				// Removing any current character first also caches its pose, so the replacement
				// appears where the old one stood.
				Destroy(() => isFinished = true);
				while (!isFinished) { yield return null; }
			}

			if (m_PreCreate != null) {
				bool isFinished = false;
				m_PreCreate(() => isFinished = true);
				while (!isFinished) { yield return null; }
			}

			yield return StartCoroutine(Singleton<CharacterManager>.I.LoadUnitForPortalRoom(unitParam, this));

			// The character is popped at the origin and placed from the cached pose only after it
			// is parented to this object.
			m_Player = Singleton<CharacterManager>.I.PopPotalPortalRoomCharacter(unitParam, Vector3.zero, Quaternion.identity, LayerMask.NameToLayer("WCAT_UI"));
			m_Player.transform.SetParent(transform, false);
			m_Player.transform.position = m_LastPosition;
			m_Player.transform.rotation = m_LastRotation;
			m_Player.characterController.enabled = true;
			m_Player.MoveSpeedCoefficient = 0.5f;
			// This applies the Player layer to every child, replacing the layer given at pop time.
			Util.SetLayerInChildren(m_Player.transform, LayerMask.NameToLayer("Player"));

			Singleton<CoopManager>.I.SlotList[m_SlotIndex].lobbyPlayer = m_Player;
			if (m_IsMe) {
				Singleton<CharacterManager>.I.myChara = m_Player;
			}

			if (m_PostCreate != null) {
				bool isFinished = false;
				m_PostCreate(m_Player, () => isFinished = true);
				while (!isFinished) { yield return null; }
			}

			Util.SafeInvoke(onComplete);
			// This is cleared last, so IsCreating stays true until every hook and onComplete has
			// run.
			m_CreateCoroutine = null;
		}

		public void Destroy(System.Action onComplete) {
			StopDestroy();

			if (m_Player == null) {
				// With no character, onComplete runs at once and no coroutine starts.
				Util.SafeInvoke(onComplete);
				return;
			}
			m_DestroyCoroutine = StartCoroutine(_Destroy(onComplete));
		}

		private void StopDestroy() {
			if (m_DestroyCoroutine != null) {
				StopCoroutine(m_DestroyCoroutine);
				m_DestroyCoroutine = null;
			}
		}

		private IEnumerator _Destroy(System.Action onComplete) {
			if (m_PreDestroy != null) {
				bool isFinished = false;
				m_PreDestroy(m_Player, () => isFinished = true);
				while (!isFinished) { yield return null; }
			}

			// The pose is cached before the depop, while the character still exists.
			CacheLastTransform();

			Singleton<CharacterManager>.I.DePopCharacter(m_Player, true);
			m_Player = null;

			Singleton<CoopManager>.I.SlotList[m_SlotIndex].lobbyPlayer = null;
			if (m_IsMe) {
				Singleton<CharacterManager>.I.myChara = null;
			}
			if (Singleton<ResourceManager>.IsValid()) {
				// Releases resources held with this object as owner.
				Singleton<ResourceManager>.I.Unload(this);
			}

			if (m_PostDestroy != null) {
				bool isFinished = false;
				m_PostDestroy(() => isFinished = true);
				while (!isFinished) { yield return null; }
			}

			Util.SafeInvoke(onComplete);
			m_DestroyCoroutine = null;
		}

		private void OnDestroy() {
			// This handles removal of this object when Destroy has not run; no hooks are called
			// here.
			if (m_Player != null && Singleton<CharacterManager>.IsValid()) {
				Singleton<CharacterManager>.I.DePopCharacter(m_Player, true);
			}

			if (Singleton<ResourceManager>.IsValid()) {
				Singleton<ResourceManager>.I.Unload(this);
			}
		}
	}
}
