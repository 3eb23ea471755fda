/*
 * Series-event button that forwards taps to a stored callback and can play a one-off entrance. The
 * entrance shrinks the button to zero, waits, plays a sound, its animation and an optional effect,
 * waits again and then reports completion. Setup stores the first-view flag and the callback.
 * Callers read needFirstViewEffect to decide whether to call PlayFirstAnimation.
 */
using System;
using System.Collections;

using UnityEngine;

public class UI_SeriesEventButton : MonoBehaviour {
    [SerializeField]
    private Animation m_buttonAnimation;
    [SerializeField]
    private GameObject m_firstEffect;
    [SerializeField]
    private float m_firstEffectWaitTime = 0.3f;

    [NonSerialized]
    public bool needFirstViewEffect;

    private Action m_onButton;

    /// <summary>
    /// ボタン情報を設定する
    /// </summary>
    /// <param name="_isFirstView">初回表示時にエフェクトを実行するかどうか</param>
    /// <param name="_onButton">ボタンを押した時に実行する処理</param>
    public void Setup(bool _isFirstView, Action _onButton) {
        needFirstViewEffect = _isFirstView;
        m_onButton = _onButton;
    }

    public void PlayFirstAnimation(Action onComplete = null) {
        StartCoroutine(PlayFirstAnimation_Impl(onComplete));
    }

    private IEnumerator PlayFirstAnimation_Impl(Action onComplete) {
        // The flag is cleared at the start, so the entrance is not requested again while it plays.
        needFirstViewEffect = false;

        // Zero scale keeps the button invisible through the first wait; only the animation can
        // bring its scale back.
        transform.transform.localScale = Vector3.zero;

        yield return new WaitForSeconds(m_firstEffectWaitTime);

        Singleton<SoundManager>.I.PlaySplitSE("dl_serieseventbtn");
        m_buttonAnimation.Play();
        if (m_firstEffect != null) {
            m_firstEffect.SetActive(true);
        }
        // Polled once per frame until the animation stops.
        while (m_buttonAnimation.isPlaying) {
            yield return null;
        }

        yield return new WaitForSeconds(m_firstEffectWaitTime);

        if (m_firstEffect != null) {
            m_firstEffect.SetActive(false);
        }

        if (onComplete != null) {
            onComplete();
        }
    }

    private void OnButton() {
        // Setup must run first, since the stored callback is invoked directly.
        m_onButton();
    }
}
