/*
 * Moves removable stat buffs and debuffs from the owner's current target onto the owner in two
 * steps. BuffAbsorbStart copies the hit data of each removable status of the listed kinds into a
 * pending list and removes those statuses from the target. It plays effects on both characters
 * only if something was taken. BuffAbsorb later applies each pending copy to the owner through
 * SetupStatus and empties the list, so a second call applies nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class MonsterBehaviourAbsorbBuff : MonsterBehaviour
{
    /// <summary>
    /// Only these six status kinds are absorbed. SetupStatus has a matching component for each of
    /// them, so every copied entry can be rebuilt on the owner.
    /// </summary>
    static readonly Refer.Status[] AbsorbBuffStatusTypeListMaster = new Refer.Status[] {
        Refer.Status.AtkUp,
        Refer.Status.AtkDown,
        Refer.Status.DefUp,
        Refer.Status.DefDown,
        Refer.Status.SpeedUp,
        Refer.Status.DebuffSpeedDown,
    };

    // 吸収したバフ効果
    private List<AttackTable.HitData> absorbBuffHitDatas = new List<AttackTable.HitData>();

    public MonsterBehaviourAbsorbBuff(Monster owner) : base(owner)
    { }

    public override BehaviourType GetBehaviourType()
    {
        return BehaviourType.AbsorbBuff;
    }

    #region バフ吸収

    /// <summary>
    /// Returns at once unless the target is a Character. The pending list is cleared first, so
    /// copies that BuffAbsorb has not yet applied are dropped when a new absorb starts.
    /// </summary>
    public void BuffAbsorbStart()
    {
        var character = owner.targetObject as Character;

        if (null == character)
            return;

        absorbBuffHitDatas.Clear();
        foreach (Refer.Status status in AbsorbBuffStatusTypeListMaster)
        {
            CharacterStatus chrStatus = character.GetStatus(status);
            if (null == chrStatus)
                continue;

            // Statuses the target reports as unremovable stay on the target and are not copied.
            if (!character.CanRemoveStatus(chrStatus))
                continue;

            // A new HitData is filled field by field before the status is ended and removed below.
            // Num1 is then set to 30 on every copy rather than taken from the source.
            AttackTable.HitData absorbHitData = new AttackTable.HitData();
            absorbHitData.attackId = chrStatus.hit.attackId;
            absorbHitData.orderId = chrStatus.hit.orderId;
            absorbHitData.knockBack = chrStatus.hit.knockBack;
            absorbHitData.knockBackSpeed = chrStatus.hit.knockBackSpeed;
            absorbHitData.faint = chrStatus.hit.faint;
            absorbHitData.stat = chrStatus.hit.stat;
            absorbHitData.statGain = chrStatus.hit.statGain;
            absorbHitData.statVal1 = chrStatus.hit.statVal1;
            absorbHitData.statVal2 = chrStatus.hit.statVal2;
            absorbHitData.value = chrStatus.hit.value;
            absorbHitData.rate = chrStatus.hit.rate;
            absorbHitData.num0 = chrStatus.hit.num0;
            absorbHitData.num1 = chrStatus.hit.num1;
            absorbHitData.num2 = chrStatus.hit.num2;
            absorbHitData.targetType = chrStatus.hit.targetType;
            absorbHitData.target = chrStatus.hit.target;
            absorbHitData.effect = chrStatus.hit.effect;
            absorbHitData.type = chrStatus.hit.type;
            absorbHitData.placementObjectId = chrStatus.hit.placementObjectId;
            absorbHitData.elem = chrStatus.hit.elem;
            absorbHitData.elemAtk = chrStatus.hit.elemAtk;
            absorbHitData.attribute = chrStatus.hit.attribute;
            absorbHitData.Num1 = 30; // x秒

            absorbBuffHitDatas.Add(absorbHitData);

            // ステータスを除外
            chrStatus.End();
            // The instance is ended first, and the status kind is then removed from the target.
            character.RemoveStatus(status);
        }

        // 吸収が0ならエフェクトなしで終わる
        if (0 >= absorbBuffHitDatas.Count)
            return;

        // 吸収エフェクトと輪っかの演出
        var absorbEffect = Singleton<EffectManager>.I.Create(2065, character.myTransform);
        // The absorb effect is parented to the target's transform and the ring effect to the
        // owner's, so each effect follows its own character.
        absorbEffect.Parent = character.myTransform;

        var ringEffect = Singleton<EffectManager>.I.Create(2833, owner.myTransform);
        ringEffect.Parent = owner.myTransform;
    }

    /// <summary>
    /// Applies the copies in the order of the master list and then clears them. With an empty list,
    /// only the clear runs.
    /// </summary>
    public void BuffAbsorb()
    {
        if (null != absorbBuffHitDatas && 0 < absorbBuffHitDatas.Count)
        {
            foreach (AttackTable.HitData absorbHitData in absorbBuffHitDatas)
            {
                SetupStatus(absorbHitData);
            }
        }

        absorbBuffHitDatas.Clear();
    }

    /// <summary>
    /// Reuses the owner's existing status of the same kind if there is one, otherwise adds the
    /// matching component; hitData.effect is read as the status kind. Kinds outside the six return
    /// null without touching the owner. An existing status is set up again with the new hit data
    /// and passed to AddStatus as well.
    /// </summary>
    protected CharacterStatus SetupStatus(global::AttackTable.HitData hitData)
    {
        Refer.Status status = (Refer.Status)hitData.effect;
        CharacterStatus chrStatus = owner.GetStatus(status);
        if (null == chrStatus)
        {
            switch (status)
            {
                case Refer.Status.AtkUp: chrStatus = owner.gameObject.AddComponent<CharacterStatusAtkUp>(); break;
                case Refer.Status.AtkDown: chrStatus = owner.gameObject.AddComponent<CharacterStatusAtkDown>(); break;
                case Refer.Status.DefUp: chrStatus = owner.gameObject.AddComponent<CharacterStatusDefUp>(); break;
                case Refer.Status.DefDown: chrStatus = owner.gameObject.AddComponent<CharacterStatusDefDown>(); break;
                case Refer.Status.SpeedUp: chrStatus = owner.gameObject.AddComponent<CharacterStatusSpeedUp>(); break;
                case Refer.Status.DebuffSpeedDown: chrStatus = owner.gameObject.AddComponent<CharacterStatusDebuffSpeedDown>(); break;
                default: return null;
            }
        }

        chrStatus.Setup(owner, hitData);
        owner.AddStatus(chrStatus);

        return chrStatus;
    }

    #endregion
}
