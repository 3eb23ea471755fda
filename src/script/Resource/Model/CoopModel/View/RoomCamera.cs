/*
 * Drives the room's 3D camera for one slot. Awake installs this camera as the camera manager's
 * root3D, and OnDestroy puts the previous one back if the manager still exists. Setup must run
 * before a player is set, because the camera's base pose comes from the slot's locator. After
 * SetPlayer, LateUpdate keeps turning the camera toward the player and slides it between the
 * locator point and a lower point depending on distance. BlurIn and BlurOut animate the blur
 * spread between 0 and 1.
 */
using UnityEngine;
using System.Collections;

namespace CoopPortal {

	public class RoomCamera : MonoBehaviour {
		public const string AssetPath = "UI/Prefabs/Coop/RoomCamera";

		[SerializeField] private Camera m_RoomCamera;
		[SerializeField] private BlurEffect m_Blur;
		[SerializeField] private int m_SlotIndex;

		private Transform[] m_LocatorList;
		private Camera m_PrevRoot3D;
		private Player m_TargetPlayer;

		/// <summary>
		/// This throws before Setup runs, because m_LocatorList is still null until then.
		/// </summary>
		private Transform InitialTransform { get { return m_LocatorList[m_SlotIndex]; } }
		public bool HasTarget { get { return m_TargetPlayer != null; } }
		public Camera MainCamera { get { return m_RoomCamera; } }

		private void Awake() {
			m_Blur.enabled = false;
			m_PrevRoot3D = Singleton<CameraManager>.I.root3D;
			Singleton<CameraManager>.I.root3D = m_RoomCamera;
		}

		public void Setup(int slotIndex, Transform[] locators) {
			m_SlotIndex = slotIndex;
			m_LocatorList = locators;

			SetCameraTransform(InitialTransform.localPosition, InitialTransform.localRotation);
		}

		private void SetCameraTransform(Vector3 position, Quaternion rotation) {
			m_RoomCamera.transform.localPosition = position;
			m_RoomCamera.transform.localRotation = rotation;
		}

		public void SetPlayer(Player player) {
			m_TargetPlayer = player;
			// The weapon check happens only here, so deck changes after this call are not seen
			// until SetPlayer runs again.
			HasPartyLargeWeapon = IsPartyLargeWeapon();
			LookAtPlayer(false);
		}

		public void BlurIn(float time = 0.15f) {
			StartCoroutine(_UpdateBlur(time, 1f, 0f, () => m_Blur.enabled = false));
		}

		public void BlurOut(float time = 0.3f) {
			m_Blur.enabled = true;
			m_Blur.blurSpread = 0f;
			StartCoroutine(_UpdateBlur(time, 0f, 1f, null));
		}

		public IEnumerator _UpdateBlur(float time, float start, float end, System.Action onComplete) {
			float timer = 0f;
			while (timer <= time) {
				// For example, with time 0.3 and 0.15 s elapsed, t is 0.5, so BlurOut's spread is
				// 0.5. The assignment after the loop pins the exact end value, since the last
				// frame can stop short of it.
				float t = (timer / time);
				m_Blur.blurSpread = Mathf.Lerp(start, end, t);
				timer += Time.deltaTime;
				yield return null;
			}
			m_Blur.blurSpread = end;
			Util.SafeInvoke(onComplete);
		}

		private void LateUpdate() {
			LookAtPlayer(true);
		}

		private const float offsetZoomIn = 1.3f;
		private const float maxDistance = 4f;

		private bool HasPartyLargeWeapon;

		private void LookAtPlayer(bool isLerp) {
			if (m_TargetPlayer == null) return;

			Vector3 pointInitial = InitialTransform.localPosition;
			if (HasPartyLargeWeapon) {
				// For example, a local position of (3, 4, 0) normalizes to (0.6, 0.8, 0); dropping
				// y adds (0.6, 0, 0), which pushes the base point outward horizontally.
				Vector3 direction = InitialTransform.localPosition.normalized;
				direction.y = 0f;

				pointInitial += direction;
			}

			Vector3 pointUp = pointInitial + Vector3.down * offsetZoomIn;
			Vector3 pointDown = pointInitial;

			Vector3 pointPlayer = m_TargetPlayer.transform.position + Vector3.up * 0.5f;

			Vector3 offset = pointPlayer - m_RoomCamera.transform.position;
			// At 2 units from the player the factor is 0.5, so the camera sits 0.65 below the base
			// point. At 4 or more it sits on the base point, and as the player gets closer it
			// drops toward 1.3 below.
			Vector3 position = Vector3.Lerp(pointUp, pointDown, Mathf.Clamp01(offset.magnitude / maxDistance));
			if (isLerp) {
				// Each LateUpdate covers 30% of the remaining distance, while SetPlayer passes
				// false so the camera snaps at once.
				position = Vector3.Lerp(m_RoomCamera.transform.localPosition, position, 0.3f);
			}

			Quaternion rotation = Quaternion.LookRotation(pointPlayer - m_RoomCamera.transform.position);
			SetCameraTransform(position, rotation);
		}

		private bool IsPartyLargeWeapon() {
			var memberList = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits;
			return memberList.Exists(mem => mem.Card.WeaponType == Refer.WeaponType.RiderLance);
		}

		private void OnDestroy() {
			if (Singleton<CameraManager>.IsValid()) {
				Singleton<CameraManager>.I.root3D = m_PrevRoot3D;
			}
		}
	}
}
