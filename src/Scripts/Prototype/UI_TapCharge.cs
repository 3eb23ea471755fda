/*
 * Drives the tap-charge gauge. Open(max) resets the sprites and particles, each OnTapSuccess adds
 * one charge, and Update runs the two timed visuals. The stepped gauge fills by count/max. When
 * the count reaches max, flash particles and a sound play, the stepped gauge hides, and a second
 * gauge sweeps to full. Each tap also briefly shows the pressed button sprite and plays one of
 * three rotating circle effects.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// タップガゲー時UI
/// </summary>
public class UI_TapCharge : MonoBehaviour
{
    // 魔法陣エフェクト表示するタップ回数のリスト最大数
    private const int TAP_EFFECT_LIST_MAX = 3;

    [SerializeField]
    private UISprite m_UI_SpriteButtonOff = null; // ゲージボタン前面
    [SerializeField]
    private UISprite m_UI_SpriteButtonOn = null; // ゲージボタン背面
    [SerializeField]
    private UISprite m_UI_SpriteFontTap = null; // ゲージ上の"タップ"文字
    [SerializeField]
    private UISprite m_UI_SpriteGaugeLatest = null; // 最新のゲージ
    [SerializeField]
    private UISprite m_UI_SpriteGaugeMax = null; // チャージ完了表示のゲージ
    [SerializeField]
    private ParticleSystem m_MaxFlashParticle1 = null; // チャージ完了した時のフラッシュエフェクト1
    [SerializeField]
    private ParticleSystem m_MaxFlashParticle2 = null; // チャージ完了した時のフラッシュエフェクト2
    [SerializeField]
    private List<ParticleSystem> m_TapParticleList = new List<ParticleSystem>(); // タップ成功時の魔法陣エフェクト

    private int m_Max = 0; // 最大タップ回数(MAXでチャージ完了)
    private int m_ChargeNum = 0; // 現在のチャージ数

    private int m_TapEffectIndex = 0; // 魔法陣エフェクトのインデックス
    private float m_ButtonTimer = 0f; // ボタン表示用タイマー
    private bool m_IsOnButton = false; // ボタンの背面を表示しているか
    private bool m_IsPlayMaxGauge = false; // MAXゲージを伸ばしている最中か

    /// <summary>
    /// UI初期化
    /// </summary>
    public void Open(int max)
    {
        // Open must run before taps so the count starts at zero against the new maximum.
        m_Max = max;
        m_ChargeNum = 0;

        m_ButtonTimer = 0f;
        m_IsOnButton = false;
        m_IsPlayMaxGauge = false;

        m_UI_SpriteButtonOff.gameObject.SetActive(true);
        m_UI_SpriteButtonOn.gameObject.SetActive(false);
        m_UI_SpriteFontTap.gameObject.SetActive(true);
        m_UI_SpriteGaugeLatest.fillAmount = 0f;
        m_UI_SpriteGaugeMax.fillAmount = 0f;

        foreach (var particle in m_TapParticleList)
        {
            particle.Stop();
        }
        m_MaxFlashParticle1.Stop();
        m_MaxFlashParticle2.Stop();
    }

    /// <summary>
    /// 更新処理
    /// </summary>
    private void Update()
    {
        // ボタン表示
        if (m_IsOnButton)
        {
            // The timer uses DeltaTime3D, and the pressed sprite hides once a little over 0.1 s
            // has passed since the last tap.
            m_ButtonTimer += Singleton<TimeManager>.I.DeltaTime3D;
            if (m_ButtonTimer > 0.1f)
            {
                m_UI_SpriteButtonOn.gameObject.SetActive(false);
                m_ButtonTimer = 0f;
                m_IsOnButton = false;
            }
        }

        // MaxGauge更新
        if (m_IsPlayMaxGauge)
        {
            // This counts frames rather than time: 0.1 per frame reaches full in ten frames, and
            // Clamp01 holds it at 1.
            m_UI_SpriteGaugeMax.fillAmount = Mathf.Clamp01(m_UI_SpriteGaugeMax.fillAmount + 0.1f);
            if (m_UI_SpriteGaugeMax.fillAmount >= 1.0f)
            {
                m_IsPlayMaxGauge = false;
            }
        }
    }

    /// <summary>
    /// タップ成功時のUI更新
    /// </summary>
    public void OnTapSuccess()
    {
        // チャージ数インクリメント
        ++m_ChargeNum;

        // 1回目のタップ成功の場合は、ゲージを表示する
        if (m_ChargeNum == 1)
        {
            // The stepped gauge is shown on the first tap, since Open does not activate it and
            // completion hides it again.
            m_UI_SpriteGaugeLatest.gameObject.SetActive(true);
        }

        // タップエフェクト再生
        PlayTapEffect();

        // チャージゲージを伸ばす
        // タップ回数がチャージ完了タップ回数を超えた場合、ゲージを伸ばさない
        if (m_ChargeNum <= m_Max)
        {
            // The float cast avoids integer division, so with max 5 the third tap fills 3/5 = 0.6.
            // Past max the gauge is left alone, and the completion block matches only the exact
            // count, so it fires once per Open.
            m_UI_SpriteGaugeLatest.fillAmount = ((float)m_ChargeNum) / m_Max;
        }

        // チャージ完了まで到達した場合
        if (m_ChargeNum == m_Max)
        {
            // フラッシュエフェクト再生
            PlayCompleteEffect();

            // MaxGaugeを伸ばす開始フラグを立てる
            m_IsPlayMaxGauge = true;

            // 完了した場合は、ゲージを非表示にする
            m_UI_SpriteGaugeLatest.gameObject.SetActive(false);

            // チャージ完了SEを再生
            Singleton<SoundManager>.I.PlaySE("se_tap_charge_comp");
        }

        // ボタンを押された表示にする
        m_IsOnButton = true;
        m_UI_SpriteButtonOn.gameObject.SetActive(true);
        // Every tap resets the timer, so the pressed sprite stays up through rapid taps.
        m_ButtonTimer = 0f;
    }

    /// <summary>
    /// タップ成功時の魔法陣エフェクト再生
    /// </summary>
    private void PlayTapEffect()
    {
        // VFXを3個まで出す
        var latestEffect = m_TapParticleList[m_TapEffectIndex % TAP_EFFECT_LIST_MAX];
        // 3個以上出さないため、既に出ているVFXは先に停止する
        if (m_TapEffectIndex > (TAP_EFFECT_LIST_MAX - 1))
        {
            // Slots cycle 0, 1, 2. Taps 1 to 3 start fresh effects, and from the fourth tap on the
            // reused slot is stopped and restarted, so at most three show at once. The list needs
            // at least three entries.
            latestEffect.Stop();
        }
        latestEffect.Play();
        // The index keeps growing, and only its remainder picks the slot.
        m_TapEffectIndex++;
    }

    /// <summary>
    /// チャージ完了時のフラッシュエフェクト再生
    /// </summary>
    private void PlayCompleteEffect()
    {
        m_MaxFlashParticle1.Play();
        m_MaxFlashParticle2.Play();
    }

    /// <summary>
    /// デストロイ時は、iTweenを停止する
    /// </summary>
    void OnDestroy()
    {
        iTween.Stop(this.gameObject);
    }

    /// <summary>
    /// 無効時は、iTweenを停止する
    /// </summary>
    void OnDisable()
    {
        iTween.Stop(this.gameObject);
    }

}
