/*
 * Applies a time-scale status to a character. Setup reads the duration, icon effect, scale and
 * tint from the hit data, sets the owner's 3D delta-time scale and multiplies every animation
 * state's speed. PreDestroy sets the delta scale back to 1 and divides the speeds by the same
 * field. CalcTimeScale turns hit.num1 into a scale and pulls it toward 1 according to the owner's
 * resistance to the hit's element. EqualHit and IsHightPriority compare a new hit with the active
 * one. The timer runs on TimeManager's DeltaTime3D, and the status ends as soon as the owner dies.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// enemyBuff のtimeScaleBuff:199 の状態異常
public class CharacterStatusTimeScale : CharacterStatus
{
    protected int statusColor;

    [SerializeField]
    protected float effectTime = 0.4f;//状態異常時間

    [SerializeField]
    protected float timeScale = 0.1f;//スロー倍率

    [SerializeField]
    protected int buffIconEffectId = 10988; // ICONエフェクト表示ID

    public void Setup(Character owner, AttackTable.HitData hit, StageObject attacker)
    {
        if (0 < hit.num0) 
        {
            // num0 is in milliseconds, so 1500 gives 1.5 seconds; zero or negative keeps the
            // serialized 0.4.
            effectTime = hit.num0 / 1000f;
        }

        if( 0 < hit.num2)
        {
            // The icon id must be settled here because base.Setup on the next step receives it.
            buffIconEffectId = hit.num2;
        }

        base.Setup(owner, hit, buffIconEffectId);
        this.statusId = (int)Refer.Status.TimeScale;
        // A num1 of zero or below keeps the serialized scale of 0.1.
        if (0 < hit.num1)
        {
            this.timeScale = CalcTimeScale(owner, hit);
        }

        if (0 < hit.statVal1)
        {
            statusColor = hit.statVal1;
        }

        // PreDestroy resets this to 1.0, not to any earlier value.
        this.owner.DeltaTime3DScale = this.timeScale;

        foreach (AnimationState state in animation)
        {
            // PreDestroy divides by this same timeScale, so the field must not change while the
            // status is active.
            state.speed *= this.timeScale;
        }

        // No tint is applied when the scale is exactly 1, which is the result for an invalid or
        // absorbed element.
        if (0 < statusColor && !timeScale.Equals(1.0f))
            {
                // statVal1 is packed as 0xRRGGBB; 0xFF8000 gives r = 1, g ≈ 0.5, b = 0.
                var r = ((statusColor >> 16) & 0xff) / 255.0f;
                var g = ((statusColor >> 8) & 0xff) / 255.0f;
                var b = ((statusColor) & 0xff) / 255.0f;
                owner.SetStatusColor(this, new Color(r, g, b));
            }
    }

    /// <summary>
    /// 効果が同じ物を付与しようとしているか判定
    /// </summary>
    public bool EqualHit(AttackTable.HitData tar)
    {
        // Two hits count as the same effect on duration, scale and element only; the icon id and
        // the colour are not compared.
        return this.hit.num0 == tar.num0 &&
                    this.hit.num1 == tar.num1 &&
                    this.hit.statVal2 == tar.statVal2;
    }

    /// <summary>
    /// 新しく付与される効果の方が効果が高いか判断
    /// </summary>
    public bool IsHightPriority(AttackTable.HitData tar)
    {
        var targetTimeScale = CalcTimeScale(owner, tar);

        // If either scale is above 1, the test flips, so a new scale of 1.5 replaces a current
        // 2.0.
        if( this.timeScale <= 1.0f &&  targetTimeScale <= 1.0f)
        {
            //0.75倍のスロータイムスケールの場合 0.5 < 0.75倍のスロータイムスケール以下に入る
            return (this.timeScale <= targetTimeScale);
        }
        else
        {
            //1.25倍のスロータイムスケールの場合 0.75 > 1.25倍のスロータイムスケールに入る
            return (this.timeScale >= targetTimeScale);
        }

    }

    //スロー計算
    private static float CalcTimeScale(Character chara , AttackTable.HitData hit )
    {
        // num1 is per mille: 250 gives 0.25.
        var slowScale = hit.num1 / 1000f;

        //魔法属性スロー確認
        if (hit.statVal2 <= 0)
        {
            return slowScale;
        }

        Refer.ElementType element = (Refer.ElementType)hit.statVal2;

        //魔法属性無効確認
        var elementMagicScale = 1.0f;
        // An invalid or absorbed element gives factor 1, which the final Lerp turns into scale 1,
        // meaning no change.
        if (chara.defence.ElementInvalid.IsElementInValid((int)element))
        {
            elementMagicScale = 1.0f;
        }
        else if (chara.IsAbsorptElement(element))
        {
            elementMagicScale = 1.0f;
        }
        else
        {
            //魔法属性耐性確認
            var blockValue = chara.defence.AttributeBlock.BlockValue(element);

            if (blockValue < 0)
            {
                // A negative block value gives factor 0, so the full slowScale applies.
                elementMagicScale = 0f;
            }
            else
            {
                // Block values 0 to 100 map to factors 0.25 to 1. For example, block 50 gives a
                // factor of 0.625, and a slowScale of 0.2 becomes Lerp(0.2, 1, 0.625) = 0.7.
                float rate = Mathf.Clamp01(blockValue / 100f);
                elementMagicScale = Mathf.Lerp(0.25f, 1f, rate);
            }
        }


        //100%を指定した場合無効
        return Mathf.Lerp(slowScale, 1, elementMagicScale);
    }

    public void ResetTimer()
    {
        base.ResetTimer();
    }

    protected override float GetDefaultTime()
    {
        return effectTime;
    }

    protected override float GetEffectTime()
    {
        return effectTime;
    }

    protected virtual bool IsValid()
    {
        if (this.owner.IsDead())
        {
            return false;
        }

        return true;
    }

    protected override void Update()
    {
        // Owner death ends the status before the base update runs.
        if (!IsValid())
        {
            End();
            return;
        }

        base.Update();
    }

    protected override void UpdateTimer()
    {
        // When the timer reaches zero or below, OnTimeupStatus is called; it may be called again
        // on later frames.
        this.timer -= Singleton<TimeManager>.I.DeltaTime3D;

        if (timer <= 0)
        {
            OnTimeupStatus();
        }
    }

    public override void PreDestroy()
    {
        this.owner.DeltaTime3DScale = 1.0f;

        foreach (AnimationState state in animation)
        {
            state.speed /= timeScale;
        }

        // The colour is removed only when Setup stored one.
        if (0 < statusColor)
        {
            owner.RemoveStatusColor(this);
        }

        base.PreDestroy();
    }

    public static void GetEffectIds(QuestGenerateModel.Attack.HitInfo hitInfo, List<int> ids)
    {
        // Only an explicit icon id is reported; the serialized default is not added.
        if (0 < hitInfo.num2)
        {
            ids.Add(hitInfo.num2);
        }
    }

    public override bool IsBad()
    {
        return false;
    }

    public override bool IsCancel()
    {
        return false;
    }

}
