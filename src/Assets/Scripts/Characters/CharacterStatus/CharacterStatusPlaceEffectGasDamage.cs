/*
 * Gas place effect that hurts its owner each time the status timer runs out, with a pulsing screen
 * frame for the local player. SetupDerivation reads effect ids and the frame color from the hit
 * records, then runs base setup. OnTimeupStatus deals the hit through an attack collision and
 * restarts the timer. Cleanup fades the frame out and removes it.
 */
using UnityEngine;

public class CharacterStatusPlaceEffectGasDamage : CharacterStatusPlaceEffect
{
    public const int StatusEffectNo = 5664;
    public const int DamageEffectNo = 5665;

    /// <summary>
    /// Defaults that num0 and num2 replace when they are zero or more.
    /// </summary>
    public int statusEffectNo = StatusEffectNo;
    public int damageEffectId = DamageEffectNo;

    private ScreenEffect_PlaceEffectGasDamage screenEffect;  // 画面エフェクト
    /// <summary>
    /// Attack id from the previous setup; -1 until the first one.
    /// </summary>
    private int check_attack_id = -1;   // 値の調整チェックのための設定
    /// <summary>
    /// Full opacity that the frame fades up to.
    /// </summary>
    private float effect_value = 1.0f;  // エフェクトの不透明度（フェードイン対応のため）
    private float frameColorR = 1.0f;
    private float frameColorG = 1.0f;
    private float frameColorB = 1.0f;

    public override void SetupDerivation(Character owner, AttackTable.HitData hit0, bool hostFlag)
    {
        // Saved before base setup so it can be put back below.
        float recordtimer = timer;   // 値の調整中に時間がリセットされないような対応を入れる

        if (0 <= hit0.num0)
        {
            statusEffectNo = hit0.num0;
        }

        if (0 <= hit0.num2)
        {
            damageEffectId = hit0.num2;
        }

        // 色を次の攻撃拡張レコードから参照するように変更
        AttackTable.Data attackData = AttackTable.Datas[hit0.attackId];
        // The frame color comes from the attack's second hit record, each channel in hundredths:
        // num0 80 gives red 0.8. With only one record the color stays white.
        if (attackData != null && attackData.hitDatas.Count > 1)
        {
            AttackTable.HitData plusHit = attackData.hitDatas[1];
            frameColorR = plusHit.num0 * 0.01f;
            frameColorG = plusHit.num1 * 0.01f;
            frameColorB = plusHit.num2 * 0.01f;
        }


        base.SetupDerivation(
            (int)Refer.Status.PlaceEffectGasDamage,
            owner,
            hit0,
            statusEffectNo,
            hostFlag);

        // Reapplying the same attack keeps the running countdown instead of restarting it. A
        // different attack keeps the timer that base setup gave.
        if (check_attack_id == hit.attackId)
        {   // 値の調整中に時間がリセットされないような対応を入れる
            timer = recordtimer;
        }
        check_attack_id = hit.attackId;

        SetupScreenEffect();
    }

    public virtual void CreateDamage()
    {
        // Only the local character builds the hit.
        if (Singleton<CharacterManager>.I.myChara != owner)
        {
            return;
        }

        if (damageEffectId != 0)
        {
            PlayDamageEffect();
        }


        AttackTable.Data data = AttackTable.Datas[hit.attackId];

        // Creates a box collision from the attack data at this status's position, under the field
        // model, and makes the owner hurt itself with it.
        AttackCollision collider = AttackCollision.CreateAttackBoxCollision(
            null,
            Singleton<StageManager>.I.FieldModel.gameObject,
            data,
            1,
            transform.position,
            Vector3.zero,
            string.Empty,
            1.0f);

        owner.BeHurt(owner.gameObject, collider);
    }

    public virtual void PlayDamageEffect()
    {
        Transform parent = owner.statusTransform;
        // Attached to the owner's status transform at zero offset and unit scale, without
        // following rotation.
        damageEffect = Singleton<EffectManager>.I.Create(damageEffectId, parent);

        if (damageEffect != null)
        {
            damageEffect.Parent = parent;
            damageEffect.LocalPosition = Vector3.zero;
            damageEffect.LocalScale = Vector3.one;
            damageEffect.isDependRotation = false;
        }
    }

    public override bool OnTimeupStatus()
    {
        // Each timeout deals one hit, restarts the timer and pulses the frame from 1% back to full
        // opacity over the effect time.
        CreateDamage();
        base.ResetTimer();

        if (screenEffect != null)
        {
            GameObject go = screenEffect.gameObject;
            iTween.ValueTo(
                go,
                iTween.Hash(
                    "from", effect_value * 0.01f,
                    "to", effect_value,
                    "time", GetEffectTime(),
                    "easetype", iTween.EaseType.easeOutQuad,
                    "onupdate", "OnUpdateValue",
                    "onupdatetarget", go));
        }

        return false;
    }

    private void SetupScreenEffect()
    {
        if (owner == null)
        {
            return;
        }

        Player player = Singleton<CharacterManager>.I.myChara as Player;
        if (player != owner)
        {
            return;
        }

        if (screenEffect == null)
        {
            screenEffect = ((GameObject)Object.Instantiate(Resources.Load("UI/Prefabs/ScreenEffectPlaceEffectGasDamage"))).GetComponent<ScreenEffect_PlaceEffectGasDamage>();
            screenEffect.transform.parent = Singleton<UIManager>.I.UIScreenEffect.transform;
            screenEffect.transform.localPosition = new Vector3(0.0f, 0.0f, 9.0f);
            screenEffect.transform.localRotation = Quaternion.identity;
            screenEffect.transform.localScale = Vector3.one;
            screenEffect.parentPanel = Singleton<InGameManager>.I.InGameUI.panel;

            // The color is applied at zero alpha; the tween below fades it in.
            screenEffect.SetColorFrame(frameColorR, frameColorG, frameColorB, 0.0f);

            GameObject go = screenEffect.gameObject;
            iTween.ValueTo(
                go,
                iTween.Hash(
                    "from", 0.0f,
                    "to", effect_value,
                    "time", GetEffectTime(),    // 時間も引数から取れるように変更
                    "easetype", iTween.EaseType.easeOutQuad,
                    "onupdate", "OnUpdateValue",
                    "onupdatetarget", go));
        }
    }

    public override void CleanupScreenEffect()
    {
        if (Singleton<InGameManager>.IsValid() && (screenEffect != null))
        {
            if (owner != null && (owner.controller != null) && owner.controller.IsUser())
            {
                screenEffect.gameObject.SetActive(true);
                GameObject go = screenEffect.gameObject;

                // Starts from the frame's current value times effect_value, so a partial fade-in
                // fades out from where it stood.
                iTween.ValueTo(
                   go,
                   iTween.Hash(
                       "from", effect_value * screenEffect.GetEffectValue(),
                       "to", 0.0f,
                       "easetype", iTween.EaseType.easeOutQuad,
                       "onupdate", "OnUpdateValue",
                       "onupdatetarget", go,
                       "oncomplete", "OnCompleteRemove",
                       "oncompletetarget", go));
            }
            else
            {
                screenEffect.OnCompleteRemove();
            }
        }

        // Cleared on every path, so a later OnEnable builds a new frame.
        screenEffect = null;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        if (screenEffect != null)
        {
            screenEffect.gameObject.SetActive(true);
        }
        else
        {
            SetupScreenEffect();
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (screenEffect != null)
        {
            screenEffect.gameObject.SetActive(false);
        }
    }

    protected override void OnDestroy()
    {
        if (null != screenEffect)
        {
            // Stops the pulse or fade-in before cleanup starts the fade-out.
            iTween.Stop(screenEffect.gameObject);
        }

        base.OnDestroy();
        CleanupScreenEffect();
    }
}
