/*
 * Shows one background effect, chosen by id, behind a lobby player item, and downloads the effect
 * and an optional sound before creating it. UpdateEffect starts _UpdateEffect for a positive id,
 * or a delayed _Reset otherwise. The coroutine handles and the download hash are kept so
 * StopUpdate can cancel a pending load. m_CurrentEffectId records the id so repeated calls with
 * the same id do nothing. OnDisable stops everything and deletes the effect.
 */
using System.Collections;
using UnityEngine;

public class UI_PortalLobbyPlayerItemBGEffect : MonoBehaviour
{
    /// <summary>
    /// Seconds _Reset waits before removing the effect.
    /// </summary>
    private const float RESET_WAIT = 0.3f;

    private EffectController m_CurrentEffect = null;

    /// <summary>
    /// -1 means no effect. It is set when a load starts rather than when it succeeds, so calls
    /// repeating an id that is still loading or that failed are ignored until a different id
    /// arrives.
    /// </summary>
    private int m_CurrentEffectId = -1;

    private Coroutine m_UpdateCoroutine = null;
    private Coroutine m_ResetCoroutine = null;
    private Coroutine m_LoadCoroutine = null;

    /// <summary>
    /// Download hash of the asset being loaded, used to cancel it; the load callbacks set it back
    /// to zero once a load finishes.
    /// </summary>
    private int m_LoadCancelHash = 0;

    public bool HasEffect
    {
        get
        {
            return m_CurrentEffect != null;
        }
    }

    public void UpdateEffect(int effectId, string seName)
    {
        if (!IsChanged(effectId))
        {
            return;
        }

        // A new positive id cancels any load in progress before starting its own; zero or negative
        // ids only schedule a reset, and a reset that is already running is not started twice.
        if (effectId > 0)
        {
            StopUpdate();

            m_UpdateCoroutine = StartCoroutine(_UpdateEffect(effectId, seName));
        }
        else
        {
            if (m_ResetCoroutine == null)
            {
                m_ResetCoroutine = StartCoroutine(_Reset());
            }
        }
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

        // Checked first because the ResourceManager singleton may not exist when this runs, as
        // from OnDisable.
        if (Singleton<ResourceManager>.IsValid())
        {
            Singleton<ResourceManager>.I.CancelExec(m_LoadCancelHash);
        }
    }

    private IEnumerator _UpdateEffect(int effectId, string seName)
    {
        m_CurrentEffectId = effectId;

        // 使うエフェクトをすべてダウンロード貯め込んでおく
        bool isFinished = false;
        bool isSuccess = false;
        {
            string path = AssetModel.Effect.GetAssetPath(m_CurrentEffectId);
            m_LoadCancelHash = ResourceManager.CalculateDownloadHash(path);
            // The callback fires on both success and failure, so isFinished always ends the
            // polling loop below and isSuccess tells the two apart; EffectManager's game object is
            // passed as the owner of the asset.
            m_LoadCoroutine = StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(path,
                                                                                    Singleton<EffectManager>.I.gameObject,
                                                                                    (asset) =>
                                                                                    {
                                                                                        isFinished = true;
                                                                                        m_LoadCancelHash = 0;
                                                                                        m_LoadCoroutine = null;
                                                                                        if (asset == null)
                                                                                        {
                                                                                            return;
                                                                                        }

                                                                                        isSuccess = true;
                                                                                    },
                                                                                    true,
                                                                                    false,
                                                                                    true,
                                                                                    false));
        }

        while (!isFinished)
        {
            yield return null;
        }

        // On a failed download the old effect stays, while m_CurrentEffectId already holds the new
        // id.
        if (!isSuccess)
        {
            m_UpdateCoroutine = null;
            yield break;
        }

        // 同じく、使うSEもDLしておく
        if (!string.IsNullOrEmpty(seName))
        {
            isFinished = false;
            isSuccess = false;

            string path = AssetModel.Sound.GetAssetPath(seName);
            m_LoadCancelHash = ResourceManager.CalculateDownloadHash(path);
            m_LoadCoroutine = StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(path,
                                                                                    Singleton<SoundManager>.I.gameObject,
                                                                                    (asset) =>
                                                                                    {
                                                                                        isFinished = true;
                                                                                        m_LoadCancelHash = 0;
                                                                                        m_LoadCoroutine = null;
                                                                                        if (asset == null)
                                                                                        {
                                                                                            return;
                                                                                        }

                                                                                        isSuccess = true;
                                                                                    },
                                                                                    true,
                                                                                    false,
                                                                                    true,
                                                                                    false));

            while (!isFinished)
            {
                yield return null;
            }

            if (!isSuccess)
            {
                m_UpdateCoroutine = null;
                yield break;
            }
        }

        // The old effect is replaced only after every asset has arrived, so the previous one keeps
        // showing during the download.
        if (m_CurrentEffect != null)
        {
            Singleton<EffectManager>.I.Destroy(m_CurrentEffect, true);
        }
        m_CurrentEffect = Singleton<EffectManager>.I.Create(m_CurrentEffectId, transform);
        m_CurrentEffect.Parent = transform;
        m_CurrentEffect.LocalPosition = Vector3.zero;
        m_CurrentEffect.LocalScale = Vector3.one;
        m_CurrentEffect.isDependRotation = false;

        if (!string.IsNullOrEmpty(seName))
        {
            Singleton<SoundManager>.I.PlaySplitSE(seName);
        }

        m_UpdateCoroutine = null;
    }

    private IEnumerator _Reset()
    {
        // With nothing shown it finishes at once; otherwise the effect is removed RESET_WAIT
        // seconds later.
        if (m_CurrentEffect == null)
        {
            m_ResetCoroutine = null;
            yield break;
        }

        yield return new WaitForSeconds(RESET_WAIT);

        DeleteEffect();

        m_ResetCoroutine = null;
    }

    private void DeleteEffect()
    {
        Singleton<EffectManager>.I.Destroy(m_CurrentEffect, true);
        m_CurrentEffect = null;
        // Resetting the id to -1 lets the same effect id load again later.
        m_CurrentEffectId = -1;
    }

    private void StopReset()
    {
        if (m_ResetCoroutine != null)
        {
            StopCoroutine(m_ResetCoroutine);
            m_ResetCoroutine = null;
        }
    }

    private bool IsChanged(int effectId)
    {
        return m_CurrentEffectId != effectId;
    }

    /// <summary>
    /// Because DeleteEffect resets the id, enabling the item again with the same id reloads the
    /// effect.
    /// </summary>
    private void OnDisable()
    {
        StopUpdate();
        StopReset();
        DeleteEffect();
    }
}
