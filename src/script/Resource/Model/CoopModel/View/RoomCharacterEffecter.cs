/*
 * Plays the visual and sound effects tied to one room character. Preload loads the room in/out
 * effects, their sound and the non-zero class effects up front. After Setup registers this object
 * with a RoomCharacterCreater, each created character gets the room-in effect and sound, plus the
 * class effect chosen earlier by InitializeClassEffect. Each removal plays the room-out effect and
 * drops the class effect. All effects hang off a child EffectTarget object that copies the
 * character's world pose every LateUpdate, and a resonance skill effect can be attached to it as a
 * component.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

namespace CoopPortal {

	public class RoomCharacterEffecter : MonoBehaviour {
		private const int RoomInEffectId = 11961;
		private const int RoomOutEffectId = 11960;
		private const string RoomInOutSEName = "dl_coop_room_inout";
		/// <summary>
		/// This array is indexed by the user grade cast to int, so grades must map to 0–4; entries
		/// of 0 mean no class effect.
		/// </summary>
		private static readonly int[] ClassEffectIdList = new int[] { 0, 0, 10565, 10564, 10563};

		private ResonanceEffectData m_ResonanceEffect;

		public static IEnumerator Preload(Object owner) {
			var isFinished = false;
			LoadRoomEffect(
				owner,
				() => isFinished = true
				);
			while (!isFinished) { yield return null; }
		}

		private static void LoadRoomEffect(Object owner, System.Action onComplete) {
			var assetPathList = new List<string>();
			assetPathList.Add(AssetModel.Effect.GetAssetPath(RoomInEffectId));
			assetPathList.Add(AssetModel.Effect.GetAssetPath(RoomOutEffectId));
			assetPathList.Add(AssetModel.Sound.GetAssetPath(RoomInOutSEName));
			// Zero ids are skipped, so the request holds the two room effects, the sound and three
			// class effects.
			assetPathList.AddRange(ClassEffectIdList.Where(id => id != 0).Select(id=> AssetModel.Effect.GetAssetPath(id)).ToArray());

			Singleton<ResourceManager>.I.LoadAsyncRequest(
				assetPathList,
				owner,
				(AssetsModel assets) => {
					if (assets.Error != App.Network.Error.Success) {
						Singleton<UIManager>.I.CommonUI.OpenDialog(
							Dialog.Type.YesNo,
							assets.Error,
							sel => {
								if (sel == Dialog.Result.Yes) {
									// Retry reissues the whole request with the same callback;
									// onComplete, and so Preload's wait, runs only after a
									// success.
									LoadRoomEffect(owner, onComplete);
								} else {
									Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Fatal ,true);
								}
							});
						return;
					}
					Util.SafeInvoke(onComplete);
				}, true, false, true
				);
		}

		private RoomCharacterCreater m_Creater;
		/// <summary>
		/// Effects are parented to this object rather than to the character. When no character
		/// exists, LateUpdate leaves it at its last pose.
		/// </summary>
		private GameObject m_EffectTarget;
		private int m_CurrentClassEffectId;
		private EffectController m_ClassEffect;

		private void Awake() {
			m_EffectTarget = new GameObject("EffectTarget");
			m_EffectTarget.transform.SetParent(transform, false);
		}

		public void Setup(RoomCharacterCreater creater) {
			m_Creater = creater;
			// Both handlers call their callback at once, so the creator's waits end immediately.
			m_Creater.AddLisener(postCreate: OnPostCreateCharacter, preDestroy: OnPreDestroyCharacter);
		}

		public void InitializeClassEffect(RoomSlotModel slot) {
			// An empty slot clears the id, so the next created character gets no class effect.
			if (slot.IsEmpty) {
				DestroyClassEffect();
				m_CurrentClassEffectId = 0;
				return;
			}

			var userGrade = RoomSlotModel.BpLevelToUserGrade(slot.Client.bpLevel);
			var nextEffectId = ClassEffectIdList[(int)userGrade];

			// 等級が変わったらエフェクト再生成

			if (nextEffectId != m_CurrentClassEffectId) {
				DestroyClassEffect();
			}
			// This only records the id; the effect itself is created by CreateClassEffect when the
			// next character is created.
			m_CurrentClassEffectId = nextEffectId;
		}

		private void CreateClassEffect(Player player) {
			if (player == null) {
				return;
			}
			// An id of 0 comes from a grade that has no class effect.
			if (m_CurrentClassEffectId <= 0) {
				return;
			}
			// Any previous class effect is removed first, so at most one exists at a time.
			DestroyClassEffect();

			m_ClassEffect = Singleton<EffectManager>.I.Create(m_CurrentClassEffectId, m_EffectTarget.transform);
			m_ClassEffect.Parent = m_EffectTarget.transform;
			m_ClassEffect.LocalPosition = Vector3.zero;
			m_ClassEffect.LocalScale = Vector3.one;
			m_ClassEffect.isDependRotation = false;
		}

		private void DestroyClassEffect() {
			// When the effect manager is already gone, the reference is kept and nothing is
			// destroyed.
			if (!Singleton<EffectManager>.IsValid()) return;
			if (m_ClassEffect == null) {
				return;
			}

			Singleton<EffectManager>.I.Destroy(m_ClassEffect, true);
			m_ClassEffect = null;
		}

		private void LateUpdate() {
			UpdateEffectTarget();
		}

		private bool CanUpdateEffectTarget() {
			if (m_EffectTarget == null) return false;
			if (m_Creater == null) return false;
			return m_Creater.HasPlayer;
		}

		private void UpdateEffectTarget() {
			if (CanUpdateEffectTarget()) {
				m_EffectTarget.transform.position = m_Creater.Player.transform.position;
				m_EffectTarget.transform.rotation = m_Creater.Player.transform.rotation;
			}
		}

		private void OnPostCreateCharacter(Player player, System.Action onComplete) {
			PlayRoomInEffect(player);
			CreateClassEffect(player);
			Util.SafeInvoke(onComplete);
		}

		private void OnPreDestroyCharacter(Player player, System.Action onComplete) {
			PlayRoomOutEffect(player);
			DestroyClassEffect();
			Util.SafeInvoke(onComplete);
		}

		private void PlayRoomInEffect(Player player) {
			PlayOneShotEffect(player, RoomInEffectId);
			Singleton<SoundManager>.I.PlaySplitSE(RoomInOutSEName);
		}

		private void PlayRoomOutEffect(Player player) {
			PlayOneShotEffect(player, RoomOutEffectId);
			Singleton<SoundManager>.I.PlaySplitSE(RoomInOutSEName);
		}

		private void PlayOneShotEffect(Player player, int effectId) {
			if (player == null) return;

			EffectController effect = Singleton<EffectManager>.I.Create(effectId, m_EffectTarget.transform);
			// Because of auto-destroy, no reference is kept to one-shot effects.
			effect.IsAutoDestroy  = true;
			effect.Parent         = m_EffectTarget.transform;
			effect.LocalPosition  = Vector3.zero;
			effect.LocalScale     = Vector3.one;
			effect.isDependRotation = false;
		}

		public void SetResonanceEffect(ResonanceEffectData data, Player player = null) {
			// The data is kept even when player is null, so a later AttachResonanceEffect call
			// with a player can still use it.
			m_ResonanceEffect = data;

			if (m_ResonanceEffect != null) {
				AttachResonanceEffect(player);
			} else {
				DettachResonanceEffect();
			}
		}

		public void AttachResonanceEffect(Player player) {
			if (player == null) return;

			var resonanceEffect = m_EffectTarget.gameObject.GetComponent<ResonanceSkillEffect>();

			// A component left from earlier data is removed once the data has been cleared.
			if (resonanceEffect != null && m_ResonanceEffect == null) {
				DettachResonanceEffect();
				return;
			}
			if (m_ResonanceEffect == null) { return; }

			// 既に同じものがアタッチされていたら、何もしない
			if (resonanceEffect != null) {
				// A different effect id replaces the component with a new one set up from the
				// current data.
				if (!resonanceEffect.IsChanged(m_ResonanceEffect.EffectId)) {
					return;
				}
				DettachResonanceEffect();
			}

			resonanceEffect = m_EffectTarget.gameObject.AddComponent<ResonanceSkillEffect>();
			resonanceEffect.Setup(m_ResonanceEffect.EffectId, m_ResonanceEffect.SeName);
		}

		private void DettachResonanceEffect() {
			var resonanceEffect = m_EffectTarget.gameObject.GetComponent<ResonanceSkillEffect>();
			if (resonanceEffect != null) {
				Destroy(resonanceEffect);
			}
		}

		private void OnDestroy() {
			DestroyClassEffect();
			if (m_EffectTarget != null) {
				Destroy(m_EffectTarget);
			}
		}
	}
}
