/*
 * A persistent status that deals recurring damage to its owner and steps its aura through four
 * effects. Setup turns hit.num1 into the interval and hit.num2 into a percentage of max HP per
 * tick. Update swaps the effect as the inherited spaceTimer passes 50%, 75% and 95% of the
 * interval. OnOverSpaceTime deals the damage and ends the status once it lands, but in co-op it
 * skips non-room-owner standalone owners and puppet or mirror copies. End also ends any
 * attack-up-times and absorption statuses on the owner.
 */
using UnityEngine;

public class CharacterStatusTransAm : CharacterStatusSpaceTimeEffectBase
{
    public enum TransAmEffectId
    {
        firstEffect = 3671,
        secondEffect = 3672,
        thirdEffect = 3673,
        lastEffect = 3674,
    }

    private int m_effectId;
    private float intervalTime;
    private int poisonDamageValue;

    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        m_effectId = (int)TransAmEffectId.firstEffect;

        // GetSpaceTime returns this interval unchanged.
        intervalTime = hit.num1;
        // num2 is a percentage: 5 on 12000 max HP gives 600 damage per tick, and the minimum is 1.
        float rate = hit.num2 * 0.01f;
        poisonDamageValue = Util.Ftoi(owner.MaxHp * rate);
        poisonDamageValue = Mathf.Max(1, poisonDamageValue);

        base.Setup(owner, hit, m_effectId);
        this.statusId = (int)Refer.Status.TransAmSystem;
        // Resetting spaceTimer starts the effect progression at the first stage.
        spaceTimer = 0;


    }

    protected override void UpdateTimer()
    {
        // 永続状態異常なのでタイマーはオーバーライドしても無し
    }

    protected override float GetEffectTime()
    {
        // Together with the empty UpdateTimer, this means the status never expires on time.
        return 0;
    }

    public override bool IsBad()
    {
        return false;
    }

    protected override void PlayEffect(int id)
    {
        if (owner == null)
        {
            return;
        }

        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        // An effect is created only when none is alive. It uses m_effectId rather than the id
        // argument, and ChangeEffect sets that field first.
        if (effect == null || effect.IsDestroyed)
        {
            var trans = owner.statusTransform;
            effect = Singleton<EffectManager>.I.Create((int)m_effectId, trans);
            if (effect != null)
            {
                effect.Parent = trans;
                effect.LocalPosition = Vector3.zero;
                effect.LocalScale = Vector3.one;
                effect.isDependRotation = false;
                effect.isDependPosition = true;
            }
        }
    }

    /// <summary>
    /// 更新
    /// overrideして拡張
    /// </summary>
    protected override void Update()
    {
        var currentSpaceTime = GetSpaceTime();
        // Each stage advances only from the one before it. With an interval of 10, the second
        // effect starts after 5, the third after 7.5 and the last after 9.5.
        if (this.spaceTimer > (currentSpaceTime * 0.5f) && this.m_effectId == (int)TransAmEffectId.firstEffect)
        {
            ChangeEffect((int)TransAmEffectId.secondEffect);
        }
        else if (this.spaceTimer > (currentSpaceTime * 0.75f) && this.m_effectId == (int) TransAmEffectId.secondEffect)
        {
            ChangeEffect((int)TransAmEffectId.thirdEffect);
        }
        else if (this.spaceTimer > (currentSpaceTime * 0.95f) && this.m_effectId == (int)TransAmEffectId.thirdEffect)
        {
            ChangeEffect((int)TransAmEffectId.lastEffect);
        }

        base.Update();
    }

    protected override void OnOverSpaceTime()
    {
        if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop)
        {
            if (owner.IsStandalone && !Singleton<CoopManager>.I.IsRoomOwner())
            {
                return;
            }
            else if (owner.IsPuppet || owner.IsMirror)
            {
                return;
            }
        }

        // The status ends only when IsDamagedState holds and the damage dealt is above zero;
        // otherwise it keeps running.
        if (IsDamagedState() && this.SlipActionDamage())
        {
            this.spaceTimer = 0f;
            this.End();
        }
    }

    protected override void OnSlipAction()
    {
        // A damage tick here never ends the status.
        SlipActionDamage();
    }

    protected override DamageData CreateDamageData()
    {
        var atkInfo = new AttackCollision.Attack();
        atkInfo.AttackValue = this.poisonDamageValue;
        var damageData = new DamageData();
        // The attack value is the per-tick damage, checked against the owner's own defence and
        // credited to StatusAdder.
        damageData.Setup(atkInfo , null, -1, this.owner.defence, null, false, true, false, DamageFontBase.ColorType.ToUser,true , StatusAdder);
        return damageData;
    }

    protected override float GetSpaceTime()
    {
        return intervalTime;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    public override void End()
    {
        if (this.owner != null)
        {
            // Linked statuses are ended first, then the base End runs.
            var atkTimes = owner.GetStatus(Refer.Status.AtkUpTimes) as CharacterStatusAtkUpTimes;
            if (atkTimes != null)
            {
                atkTimes.End();
            }
            var abs = owner.GetStatus(Refer.Status.Absorption) as CharacterStatusAbsorption;
            if(abs != null)
            {
                abs.End();
            }
        }

        // 終了
        base.End();
    }
    private void ChangeEffect(int effectId)
    {
        m_effectId = effectId;
        // The old effect is removed before the new one is created, because PlayEffect only creates
        // an effect when none is alive.
        DestoryEffect();
        PlayEffect((int)m_effectId);
    }
    private bool SlipActionDamage()
    {
        var damageData = CreateDamageData();
        var damageValue = this.owner.Damage(damageData);
        // True only when the owner actually took damage.
        return (damageValue > 0);
    }
}
