/*
 * Loads and shows the effect for a resonance skill under this transform and plays its sound once.
 * Setup starts _UpdateEffect only when the effect id has changed and is positive. The coroutine
 * loads the effect and then the sound, waiting on each load callback, replaces the current
 * EffectController with a new one and starts _PlaySE. StopUpdate cancels an in-flight load through
 * the stored coroutines and m_LoadCancelHash, both before a new update begins and on destroy. The
 * static m_IsPlaySE is shared by every instance, so while one instance's sound is playing, the
 * others skip theirs.
 */
using System.Collections;
using UnityEngine;

namespace CoopPortal
{
    /// <summary>
    /// 共鳴スキル発動演出
    /// </summary>
    public class ResonanceSkillEffect : MonoBehaviour
    {
        #region Field

        /// <summary>
        /// -1 means no effect is shown; DeleteEffect resets it to this value.
        /// </summary>
        private int m_CurrentEffectId = -1;
        private EffectController m_CurrentEffect = null;
        private Coroutine m_UpdateCoroutine = null;
        private Coroutine m_LoadCoroutine = null;
        private Coroutine m_PlaySECoroutine = null;
        /// <summary>
        /// Download hash of the load in progress, or 0 when there is none; passed to CancelExec to
        /// abort that load.
        /// </summary>
        private int m_LoadCancelHash = 0;

        /// <summary>
        /// Static, so the flag is shared across all instances.
        /// </summary>
        private static bool m_IsPlaySE = false;

        #endregion

        #region Method

        /// <summary>
        /// エフェクト更新
        /// </summary>
        public void Setup(int effectId, string seName)
        {
            if (IsChanged(effectId) == false)
            {
                return;
            }

            // An id of 0 or below is ignored even when it differs, and the current effect stays.
            if (effectId > 0) // エフェクト更新
            {
                // 更新中のエフェクトを止める
                StopUpdate();
                m_UpdateCoroutine = StartCoroutine(_UpdateEffect(effectId, seName));
            }
        }

        /// <summary>
        /// エフェクトIDが変わっているか
        /// </summary>
        public bool IsChanged(int effectId)
        {
            return m_CurrentEffectId != effectId;
        }

        private void StopUpdate()
        {
            if (m_LoadCoroutine != null)
            {
                StopCoroutine(m_LoadCoroutine);
                m_LoadCoroutine = null;
            }

            if (m_UpdateCoroutine != null)
            {
                StopCoroutine(m_UpdateCoroutine);
                m_UpdateCoroutine = null;
            }

            // Cancellation is skipped when the ResourceManager singleton is not valid.
            if (Singleton<ResourceManager>.IsValid())
            {
                Singleton<ResourceManager>.I.CancelExec(m_LoadCancelHash);
            }
        }

        private IEnumerator _UpdateEffect(int effectId, string seName)
        {
            // Set before loading, so a repeated Setup with the same id during the load is ignored.
            m_CurrentEffectId = effectId;

            //Load Effect
            bool isFinished = false;
            bool isSuccess = false;
            {
                string path = AssetModel.Effect.GetAssetPath(m_CurrentEffectId);
                m_LoadCancelHash = ResourceManager.CalculateDownloadHash(path);
                // The loaded asset is not kept here; the effect is created by id from
                // EffectManager after loading has finished.
                m_LoadCoroutine = StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(path, Singleton<EffectManager>.I.gameObject, asset =>
                {
                    isFinished = true;
                    m_LoadCancelHash = 0;
                    m_LoadCoroutine = null;

                    if (asset == null)
                    {
                        return;
                    }
                    isSuccess = true;
                }));
            }

            while (isFinished == false)
            {
                yield return null;
            }

            // A failed load ends the update and keeps the old effect; since m_CurrentEffectId
            // already holds the new id, a later Setup with that id is ignored.
            if (isSuccess == false)
            {
                m_UpdateCoroutine = null;
                yield break;
            }

            //Load SE
            float seLength = 0.0f;
            if (string.IsNullOrEmpty(seName) == false)
            {
                isFinished = false;
                isSuccess = false;
                string path = AssetModel.Sound.GetAssetPath(seName);
                m_LoadCancelHash = ResourceManager.CalculateDownloadHash(path);
                m_LoadCoroutine = StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(path, Singleton<SoundManager>.I.gameObject, asset =>
                {
                    isFinished = true;
                    m_LoadCancelHash = 0;
                    m_LoadCoroutine = null;

                    if (asset == null)
                    {
                        return;
                    }
                    
                    AudioClip CurrentResonanceSkillSE = asset.asset as AudioClip;
                    if (CurrentResonanceSkillSE != null)
                    {
                        // The clip length sets how long m_IsPlaySE stays true; an asset that is
                        // not an AudioClip leaves it at 0.
                        seLength = CurrentResonanceSkillSE.length;
                    }
                    isSuccess = true;
                }));

                while (isFinished == false)
                {
                    yield return null;
                }

                if (isSuccess == false)
                {
                    m_UpdateCoroutine = null;
                    yield break;
                }
            }

            //Initialize
            if (m_CurrentEffect != null && Singleton<EffectManager>.IsValid())
            {
                Singleton<EffectManager>.I.Destroy(m_CurrentEffect, true);
            }
            m_CurrentEffect = Singleton<EffectManager>.I.Create(m_CurrentEffectId, transform);
            m_CurrentEffect.Parent = transform;
            m_CurrentEffect.LocalPosition = Vector3.zero;
            m_CurrentEffect.LocalScale = Vector3.one;
            m_CurrentEffect.isDependRotation = false;

            // SE 再生
            if (string.IsNullOrEmpty(seName) == false && m_IsPlaySE == false)
            {
                m_PlaySECoroutine = StartCoroutine(_PlaySE(seName, seLength));
            }

            // コルーチン終了
            m_UpdateCoroutine = null;
        }

        /// <summary>
        /// 共鳴スキル発動時の SE
        /// </summary>
        private IEnumerator _PlaySE(string seName, float length)
        {
            Singleton<SoundManager>.I.PlaySplitSE(seName, false, 0.0f, false, false, -1f);
            m_IsPlaySE = true;
            float timer = length;
            // Counts down by frame time until the timer drops below zero; a 1.5 s clip at 60 fps
            // holds the flag for about 90 frames, and a length of 0 holds it for one frame.
            while (timer >= 0.0f)
            {
                timer -= Time.deltaTime;
                yield return null;
            }
            m_IsPlaySE = false;
            m_PlaySECoroutine = null;
        }

        private void DeleteEffect()
        {
            if (Singleton<EffectManager>.IsValid())
            {
                Singleton<EffectManager>.I.Destroy(m_CurrentEffect, true);
            }
            m_CurrentEffect = null;
            m_CurrentEffectId = -1;
        }

        #endregion

        #region Unity Callbacks

        private void OnDestroy()
        {
            // Pending loads are cancelled first, so no coroutine creates a new effect after it has
            // been deleted.
            StopUpdate();
            DeleteEffect();
            if (m_PlaySECoroutine != null)
            {
                StopCoroutine(m_PlaySECoroutine);
                // Clearing the static flag here keeps other instances from being blocked once this
                // one is gone.
                m_IsPlaySE = false;
                m_PlaySECoroutine = null;
            }
        }

        #endregion
    }
}
