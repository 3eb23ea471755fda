/*
 * Holds a burst gauge value between 0 and a maximum and exposes its fill ratio and whether it is
 * full. Gains go through AddGaugeVal, which callers may scale with GetAddGaugeRate.
 * StartDecreaseGauge starts a timed drain that only advances when Update is called each frame. The
 * drain recomputes the value from the time left and calls ResetGauge when time runs out.
 * ResetGauge notifies onResetGauge, and the drain clears IsEnableUpdateGaugeVal until a reset or
 * SetDefault.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// バーストゲージ増減コントローラー
/// </summary>
public class BurstSkillGaugeController {

    /// <summary>
    /// バーストゲージモード：ゲージ増減
    /// </summary>
    public enum Mode {
        Default, // なし
        Decrease, // 微減少
    }

    /// <summary>
    /// バーストスキルゲージの最大値
    /// </summary>
    int maxGaugeVal = 1000;

    /// <summary>
    /// バーストスキルゲージの現在値
    /// </summary>
    int currentGaugeVal;

    /// <summary>
    /// 現在のバーストゲージモード
    /// </summary>
    Mode currentMode;

    /// <summary>
    /// ゲージ値を増減処理の有効/無効
    /// </summary>
    public bool IsEnableUpdateGaugeVal;

    /// <summary>
    /// バーストスキルゲージの現在値の割合
    /// </summary>
    public float CurrentPercent { get { return (float)currentGaugeVal / (float)maxGaugeVal; } }

    /// <summary>
    /// 発動可能か?
    /// </summary>
    public bool CanPlay { get { return currentGaugeVal >= maxGaugeVal; } }

    /// <summary>
    /// そのほかの処理から、ゲージリセットされた時のイベント
    /// </summary>
    public Action onResetGauge;

    /// <summary>
    /// currentTime counts down the seconds left in a drain; decreaseTime keeps the starting length
    /// as the divisor for the fill ratio.
    /// </summary>
    float currentTime;
    float decreaseTime;

    /// <summary>
    /// ゲージの初期化
    /// </summary>
    public void Setup(int initMaxGaugeVal) {
        // The reset runs before the new maximum is stored, so onResetGauge handlers still see the
        // previous maxGaugeVal.
        ResetGauge();
        maxGaugeVal = initMaxGaugeVal;
    }

    /// <summary>
    /// ゲージをリセット
    /// </summary>
    public void ResetGauge() {
        currentGaugeVal = 0;
        currentMode = Mode.Default;
        IsEnableUpdateGaugeVal = true;
        if (onResetGauge != null) {
            onResetGauge();
        }
    }

    /// <summary>
    /// バーストゲージの更新
    /// </summary>
    public void Update() {
        switch (currentMode) {
            case Mode.Decrease:
                currentTime -= Singleton<TimeManager>.I.DeltaTime3D;
                // The value follows the remaining time, not the earlier value: with decreaseTime 5
                // and currentTime 2, the rate is 0.4, giving 400 of 1000. Clamp01 stops negative
                // time from giving a negative value.
                SetGaugeValByRate(Mathf.Clamp01(currentTime / decreaseTime));
                // Resetting also returns the mode to Default, which ends the drain.
                if (currentTime <= 0) {
                    ResetGauge();
                }
                break;
        }
    }

    /// <summary>
    /// ゲージの増加
    /// </summary>
    /// <param name="addCurrentVal">追加ゲージ値</param>
    public void AddGaugeVal(int addCurrentVal) {
        currentGaugeVal += addCurrentVal;
        // Negative amounts are allowed; for example, 900 plus 300 with a maximum of 1000 stays at
        // 1000.
        currentGaugeVal = Mathf.Clamp(currentGaugeVal, 0, maxGaugeVal);
    }

    /// <summary>
    /// ゲージを最大値に
    /// </summary>
    public void SetGaugeValMax() {
        currentGaugeVal = maxGaugeVal;
    }

    /// <summary>
    /// ゲージを割合から調整
    /// </summary>
    public void SetGaugeValByRate(float rate) {
        // There is no clamp here. CeilToInt rounds up, so any rate above zero keeps at least 1 in
        // the gauge.
        currentGaugeVal = Mathf.CeilToInt(maxGaugeVal * rate);
    }

    /// <summary>
    /// 減少可能か?
    /// </summary>
    /// <returns></returns>
    public bool IsEnableDecreaseGauge() {
        return currentGaugeVal > 0;
    }

    /// <summary>
    /// 追加量の割合取得
    /// </summary>
    /// <returns></returns>
    public float GetAddGaugeRate(Player attackerCharacter) {
        // Bonuses add to a base of 1. A berserk num0 of 50 adds 0.5, and each passive that is in
        // effect adds its burstGaugeGainRate.
        float rate = 1;

        //狂戦化時追加倍率
        CharacterStatus status = attackerCharacter != null ? attackerCharacter.GetStatus(Refer.Status.BerserkGaugeUpBuff) : null;
        if (status != null && status.hit != null) { rate += status.hit.num0 / 100f; }

        if (attackerCharacter == null) { return rate; }

        //パッシブの追加倍率
        List<PassiveSkillStatusRateCondition> conditions = attackerCharacter.passiveSkillStatusRateConditions;
        for (int i = 0; i < Util.Size(conditions); i++) {
            PassiveSkillStatusRateCondition condition = conditions[i];
            if (condition.IsEffective(attackerCharacter)) {
                rate += condition.burstGaugeGainRate;
            }
        }

        return rate;
    }

    /// <summary>
    /// デフォルトモードに
    /// </summary>
    public void SetDefault() {
        currentMode = Mode.Default;
        IsEnableUpdateGaugeVal = true;
    }

    /// <summary>
    /// ゲージ減少モードに
    /// </summary>
    public void StartDecreaseGauge(float time) {
        currentTime = time;
        decreaseTime = time;
        currentMode = Mode.Decrease;
        IsEnableUpdateGaugeVal = false;
        // A length of zero or less resets at once, so Update never divides by a zero decreaseTime.
        if (decreaseTime <= 0) {
            ResetGauge();
        }
    }
}
