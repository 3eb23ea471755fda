/*
 * Implements a damage barrier status whose digit-packed attack table settings decide how it
 * reduces hits, which weapon and element types count extra against it, when it breaks and how far
 * away an attacker must be. Setup decodes the applying hit and the hit row after it in the same
 * attack into block types, damage rates, per-attribute block values, a break type, effect ids and
 * a distance rule. OnDamage picks the damage state for the general damage code, while
 * BarrierOnDamage adds hits or points to the inherited Damage counter through AddDamage. Once
 * Damage reaches DamageLimit, End runs. In co-op, damage on monster barriers is batched into
 * packets for other clients.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CharacterStatusDefenceChangeDamageBarrier : CharacterStatusAccumulationDamageBarrier
{
    protected enum BarrierType
    {
        None,
        Fire,       //火
        Water,      //水
        Thunder,    //雷
        Dark,       //闇
        Light,      //光
        Race,       //種族
        Max,
    }

    protected enum BlockType
    {
        DamageBlock,    //ダメージを１にする
        DamageOne,      //ダメージ半減
        DamageCount,    //ダメージカウント型
        Max,
    }

    protected enum BarrierValidType
    {
        All,        //全てのアクションスキル
        Normal,     //通常攻撃
        Skill,      //アクションスキル
        Max,
    }

    protected enum DistanceValidType
    {
        None,   //制限無し
        Short,  //水平指定値より近い
        Long,   //水平指定値より遠い
        Max,
    }

    /// <summary>
    /// Split sound played on a weak hit against a count-type barrier; AddLoadSeNames adds the same
    /// name to the preload list so it is ready before use.
    /// </summary>
    private static readonly string COUNTTYPE_WEAK_SE = "dl_count_barrier_weak";
    public StageObject.Defence Defence { get { return defence; } }

    protected StageObject.Defence defence;
    protected BarrierValidType validType;
    protected int normalBlockType;
    protected float normalDamageRate = 1f;
    protected int skillBlockType;
    protected float skillDamageRate = 1f;
    protected bool isNotTimeUp;
    /// <summary>
    /// Set from statVal2 greater than zero in Setup and returned by IsCancel.
    /// </summary>
    protected bool isChancel = true;
    protected BarrierType barrierType;
    protected DistanceValidType distanceValidType;
    protected float judgeDistanceValue;

    /// <summary>
    /// Damage added since the last co-op damage packet; sent and reset together with damageCount in
    /// AddDamage.
    /// </summary>
    private int sendDamage;
    /// <summary>
    /// Number of batched hits after which AddDamage sends a packet; a weak hit sends at once.
    /// </summary>
    private int DamageSendLimit = 5;
    private int damageCount;

    /// <summary>
    /// Effect ids read in Setup from the packed hit data; only ids above zero are played, on break
    /// and on time-up.
    /// </summary>
    private int m_breakEffectId = -1;
    private int m_timeUpEffectId = -1;
    /// <summary>
    /// Per-color barrier effect ids from the owner, indexed by EffectColor; ChangeEffectColor does
    /// nothing unless there are at least EffectColor.Max entries.
    /// </summary>
    private int[] m_effectIds;

    /// <summary>
    /// One flag per weapon attribute, filled from the decimal digits of the next hit row's value; a
    /// set flag makes that attribute use the weak block value (num1).
    /// </summary>
    protected bool[] weakWeaponAttributeList = new bool[] { true, true, true, true, true };
    /// <summary>
    /// One flag per element, filled from the digits of the next hit row's elemAtk; a set flag makes
    /// that element use the weak block value (num2).
    /// </summary>
    protected bool[] weakElementList = new bool[] { true, true, true, true, true, true };


    /// <summary>
    /// Reads the hit at hit.orderId + 1 in the same attack, so every barrier hit row must have an
    /// extension row after it or the list index fails.
    /// </summary>
    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        // Stops any effect left from an earlier setup of this component before the base setup
        // starts a new one.
        DestoryEffect();

        base.Setup(owner, hit);

        EffectID = Refer.Status.DefenceChangeDamageBarrier;
        m_effectIds = owner.GetBarrierEffectIds();

        sendDamage = 0;
        damageCount = 0;
        // A monster's own barrier life, when positive, replaces the DamageLimit set by the base
        // class.
        Monster monster = owner as Monster;
        if(null != monster && 0 < monster.GetMonsterBarrierLife())
        {
            this.DamageLimit = monster.GetMonsterBarrierLife();
        }

        // num1 of -1 makes the barrier permanent: UpdateTimer skips the base timer and
        // OnTimeupStatus skips the monster time-up callback.
        this.isNotTimeUp = (hit.num1 == -1);

        // value packs two types: the low three digits are the normal-attack type and the rest is
        // the skill type. For 50002 the normal type is 2 (DamageCount) and the skill type is 50,
        // read as a 0.5 damage rate. Types 0 to 2 select a BlockType; larger numbers act only as a
        // percentage.
        if(0 <= hit.value)
        {
            this.normalBlockType = GetNormalType(hit.value);
            this.skillBlockType = GetSkillType(hit.value);
            this.normalDamageRate = (float)this.normalBlockType * 0.01f;
            this.skillDamageRate = (float)this.skillBlockType * 0.01f;
        }
        else
        {
            // A negative value turns both attack kinds into the damage-block type.
            this.normalBlockType = this.skillBlockType = (int)BlockType.DamageBlock;
        }

        this.validType = BarrierValidType.All;
        // Out-of-range statVal1 leaves the barrier valid against all attacks.
        if(0 <= hit.statVal1 && hit.statVal1 < (int)BarrierValidType.Max)
        {
            this.validType = (BarrierValidType)hit.statVal1;
        }


        this.isChancel = (0 < hit.statVal2);

        AttackTable.Data attackData = AttackTable.Datas[hit.attackId];
        // Extension row: value holds the weak weapon digits, elemAtk the weak element digits,
        // num1/statVal1 the weak/normal weapon block values, num2/statVal2 the weak/normal element
        // block values and num0 the break type.
        AttackTable.HitData reverseWeaponAndElementHitData = attackData.hitDatas[hit.orderId + 1];

        {
            int weaponValue = reverseWeaponAndElementHitData.value;
            for (int loop = 0; loop < this.weakWeaponAttributeList.Length; ++loop)
            {
                // Digits are read from the lowest up: value 10100 gives flags false, false, true,
                // false, true for indexes 0 to 4.
                int value = weaponValue % 10;
                this.weakWeaponAttributeList[loop] = 0 < value;
                weaponValue /= 10;
            }
        }

        {
            int elementValue = reverseWeaponAndElementHitData.elemAtk;
            // With fewer than six digits, filling starts at index 1 and index 0 keeps its earlier
            // value. For elemAtk 11 this gives indexes 1 and 2 true and 3 to 5 false.
            int firstIndex = elementValue < 100000 ? 1 : 0;
            for (int loop = firstIndex; loop < this.weakElementList.Length; ++loop)
            {
                int value = elementValue % 10;
                this.weakElementList[loop] = 0 < value;
                elementValue /= 10;
            }
        }

        // The Defence object is reused across re-setup, so its fields are overwritten in place.
        if (null == this.defence)
        {
            this.defence = new StageObject.Defence();
        }
        this.defence.defencer = owner;
        this.defence.DefenseValue = owner.defence.DefenseValue;
        // Critical hits do not apply against this barrier's defence values.
        this.defence.IsInvalidCritical = true;

        // A negative block value marks a weak attribute; BarrierOnDamage and the ForCount helpers
        // test for values below zero.
        this.defence.WeaponAttributeBlock.SlashBlock  = this.weakWeaponAttributeList[(int)Refer.WeaponAttribute.Slash]  ? reverseWeaponAndElementHitData.num1 : reverseWeaponAndElementHitData.statVal1;
        this.defence.WeaponAttributeBlock.MonsterBlock= this.weakWeaponAttributeList[(int)Refer.WeaponAttribute.Monster]? reverseWeaponAndElementHitData.num1 : reverseWeaponAndElementHitData.statVal1;
        this.defence.WeaponAttributeBlock.BeatBlock   = this.weakWeaponAttributeList[(int)Refer.WeaponAttribute.Beat]   ? reverseWeaponAndElementHitData.num1 : reverseWeaponAndElementHitData.statVal1;
        this.defence.WeaponAttributeBlock.StabBlock   = this.weakWeaponAttributeList[(int)Refer.WeaponAttribute.Stab]   ? reverseWeaponAndElementHitData.num1 : reverseWeaponAndElementHitData.statVal1;
        this.defence.WeaponAttributeBlock.MagicBlock  = this.weakWeaponAttributeList[(int)Refer.WeaponAttribute.Magic]  ? reverseWeaponAndElementHitData.num1 : reverseWeaponAndElementHitData.statVal1;
        this.defence.AttributeBlock.FireBlock         = this.weakElementList[(int)Refer.ElementType.Fire] ? reverseWeaponAndElementHitData.num2 : reverseWeaponAndElementHitData.statVal2;
        this.defence.AttributeBlock.WaterBlock        = this.weakElementList[(int)Refer.ElementType.Water] ? reverseWeaponAndElementHitData.num2 : reverseWeaponAndElementHitData.statVal2;
        this.defence.AttributeBlock.ThunderBlock      = this.weakElementList[(int)Refer.ElementType.Thunder] ? reverseWeaponAndElementHitData.num2 : reverseWeaponAndElementHitData.statVal2;
        this.defence.AttributeBlock.DarkBlock         = this.weakElementList[(int)Refer.ElementType.Dark] ? reverseWeaponAndElementHitData.num2 : reverseWeaponAndElementHitData.statVal2;
        this.defence.AttributeBlock.LightBlock        = this.weakElementList[(int)Refer.ElementType.Light] ? reverseWeaponAndElementHitData.num2 : reverseWeaponAndElementHitData.statVal2;

        // Only 1 up to Race selects a break type; anything else gives None, so IsBreakDamage never
        // breaks the barrier.
        this.barrierType = (0 < reverseWeaponAndElementHitData.num0 && reverseWeaponAndElementHitData.num0 < (int)BarrierType.Max) ? ((BarrierType)reverseWeaponAndElementHitData.num0) : BarrierType.None;

        m_breakEffectId = -1;
        m_timeUpEffectId = -1;
        QuestGenerateModel.Attack.GetDefenceChangeDamageBarrierEffectId(hit.num2, hit.faint, ref m_breakEffectId, ref m_timeUpEffectId);

        this.distanceValidType = DistanceValidType.None;
        this.judgeDistanceValue = 0;
        // knockBack packs the distance rule: last digit is the type, the rest the horizontal
        // range. 152 gives Long with range 15. A zero type, a type of 3 or more, or a zero range
        // leaves no distance limit.
        if(0 < hit.knockBack)
        {
            int distanceType = hit.knockBack % 10;
            int baseValue = hit.knockBack / 10;
            if (0 < distanceType && distanceType < (int)DistanceValidType.Max && 0 < baseValue)
            {
                this.distanceValidType = (DistanceValidType)distanceType;
                this.judgeDistanceValue = (float)baseValue;
            }
        }
    }
    
    /// <summary>
    /// Hits from outside the distance rule return 0, so the barrier takes no part in them.
    /// </summary>
    public override int OnDamage(DamageData damage)
    {
        if(null != damage && false == this.IsValidDistance(damage.Distance))
        {
            return 0;
        }

        // Stays CancelDamageAndGurd when the block type is only a rate (Max or above). A skill hit
        // whose skill type is a rate falls through to the normal type check.
        int damageState = (int)DamageState.CancelDamageAndGurd;
        if( InGameUtility.IsActionSkill(damage.SkillId) && this.skillBlockType < (int)BlockType.Max )
        {
            // Block and count types reduce a hit to one point; the remaining type below Max cuts
            // damage instead.
            damageState = ((this.skillBlockType == (int)BlockType.DamageBlock) || (this.skillBlockType == (int)BlockType.DamageCount)) ? (int)DamageState.DamageOnePoint : (int)DamageState.DamageCut;

            // A weak hit on a count barrier swaps the one-point result for a silent cancel.
            if(true == this.IsMuteHitSE(damage, damageState, true))
            {
                damageState = (int)DamageState.CancelDamageAndGurdSilent ;
            }
        }
        else if(this.normalBlockType < (int)BlockType.Max )
        {
            damageState = ((this.normalBlockType == (int)BlockType.DamageBlock) || (this.normalBlockType == (int)BlockType.DamageCount)) ? (int)DamageState.DamageOnePoint : (int)DamageState.DamageCut;

            if(true == this.IsMuteHitSE(damage, damageState, false))
            {
                damageState = (int)DamageState.CancelDamageAndGurdSilent ;
            }
        }

        // On a co-op mirror, an unbroken cancelling barrier returns 0, so counting is left to the
        // client that owns it.
        if(Singleton<CoopManager>.I.IsCoop && this.owner.IsMirror && (int)DamageState.CancelDamageAndGurd == damageState && this.Damage < this.DamageLimit)
        {
            //カウント型のバリアはクライアントで管理
            return 0;
        }

        return damageState;
    }

    /// <summary>
    /// Applies one hit to the barrier: a matching break hit ends it, a hit outside validType is
    /// ignored, and any other hit adds damage unless the limit is int.MaxValue.
    /// </summary>
    public virtual void BarrierOnDamage( DamageData damage )
    {
        if(null == damage)
        {
            return;
        }

        // A break hit ends the barrier before the validType filter, so it works against normal and
        // skill barriers alike.
        if(this.IsBreakDamage(damage))
        {
            //バリア破壊ダメージ
            this.End();
            return;
        }

        bool isSkill = InGameUtility.IsActionSkill(damage.SkillId);
        if(this.validType == BarrierValidType.Skill && false == isSkill
        || this.validType == BarrierValidType.Normal && true == isSkill)
        {
            //ダメージ対象外
            return;
        }

        Refer.WeaponAttribute type = damage.AttackerWeaponAttribute;

        bool isCountBarrierWeakDamage = false;
        // Non-count barriers add the full weapon plus element damage, cast to int separately.
        int damageValue = (int)damage.DamageValue + (int)damage.ElementDamageValue;

        bool isCountType = (isSkill && (int)BlockType.DamageCount == this.skillBlockType || !isSkill && (int)BlockType.DamageCount == this.normalBlockType);
        if(isCountType)
        {
            //何回分のダメージにするか決める。
            damageValue = 1;

            // An effect-183 hit row sets its own hit count through num0 instead of 1.
            AttackTable.HitData hitData = damage.GetHitData(0);
            if(null != hitData && hitData.effect == 183)
            {
                damageValue = hitData.num0;
            }

            //弱点無し＝＞１回分のダメージ
            //弱点属性、弱点ダメージ＝＞２回分
            int weaponAttribute = this.Defence.WeaponAttributeBlock.BlockValue(type);
            int attackAttribute = this.Defence.AttributeBlock.BlockValue(damage.Element);

            DamageData.WeakResistType wrType = DamageData.WeakResistType.None;
            if(weaponAttribute < 0)
            {
                // Subtracting a negative block value adds its size. A base of 1 with weapon block
                // -1 and element block -1 counts as 3 hits.
                damageValue -= weaponAttribute;
                wrType = DamageData.WeakResistType.Weak;
                isCountBarrierWeakDamage = true;
            }
            else if(this.HasWeakWeaponAttributeForCount())
            {
                // The hit is shown as resisted only when it is not weak but some other weapon
                // attribute is weak.
                wrType = DamageData.WeakResistType.Resist;
            }

            //属性
            if(attackAttribute < 0)
            {
                damageValue -= attackAttribute;
                isCountBarrierWeakDamage = true;
            }

            // The weak/resist text appears only when the config allows it and the weapon attribute
            // is above zero and below Max.
            if (wrType != DamageData.WeakResistType.None
                && Singleton<GlobalDataManager>.I.m_Config.isVisibleWeakResist
                && type > 0
                && type < Refer.WeaponAttribute.Max)
            {
                Singleton<InGameManager>.I.InGameUI.DrawWeakResistText(
                        this.owner.GetCenterPosition(),
                        damage.GetWeakRegistFontPosY(),
                        wrType,
                        type);
            }
        }


        //破壊可能なダメージ
        if(this.DamageLimit == int.MaxValue)
        {
            // int.MaxValue as DamageLimit makes the barrier unbreakable by damage; only a break
            // hit or time-up ends it.
            return;
        }

        this.AddDamage(damageValue, true, isCountBarrierWeakDamage);

        if (m_effectIds != null)
        {
            ChangeEffectColor();
        }
    }

    //カウントバリア専用。消音判定。
    private bool IsMuteHitSE(DamageData damage, int damageState, bool isSkill)
    {
        // Only one-point results can be muted; cut results always keep their hit sound.
        if((int)DamageState.DamageOnePoint != damageState)
        {
            return false;
        }

        if(isSkill)
        {
            if((int)BlockType.DamageCount == this.skillBlockType)
            {
                if(this.IsWeakElementForCount(damage.Element) || this.IsWeakWeaponAttributeForCount(damage.AttackerWeaponAttribute))
                {
                    return true;
                }
            }
        }
        else
        {
            if((int)BlockType.DamageCount == this.normalBlockType)
            {
                if(this.IsWeakElementForCount(damage.Element) || this.IsWeakWeaponAttributeForCount(damage.AttackerWeaponAttribute))
                {
                    return true;
                }
            }
        }

        return false;
    }

    private bool IsWeakElementForCount(Refer.ElementType elemType)
    {
        return this.Defence.AttributeBlock.BlockValue(elemType) < 0;
    }

    private bool IsWeakWeaponAttributeForCount(Refer.WeaponAttribute weapType)
    {
        return this.Defence.WeaponAttributeBlock.BlockValue(weapType) < 0;
    }

    /// <summary>
    /// Checks each element index below ElementType.MAX; true if any element has a negative block
    /// value.
    /// </summary>
    private bool HasWeakElementForCount()
    {
        for(int loop = 0; loop < (int)Refer.ElementType.MAX; loop ++)
        {
            if(this.IsWeakElementForCount((Refer.ElementType)loop))
            {
                return true;
            }
        }

        return false;
    }

    private bool HasWeakWeaponAttributeForCount()
    {
        for(int loop = 0; loop < (int)Refer.WeaponAttribute.Max; loop ++)
        {
            if(this.IsWeakWeaponAttributeForCount((Refer.WeaponAttribute)loop))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Picks the effect color from the remaining share of the limit. With Damage 3 and DamageLimit
    /// 10 the rate is 0.7, then compared with GreenRate and YellowRate.
    /// </summary>
    protected void ChangeEffectColor()
    {
        if (m_effectIds == null || m_effectIds.Length < (int)EffectColor.Max)
        {
            return;
        }

        float rate = 1f - ( (float)this.Damage / (float)this.DamageLimit );

        if (rate >= CharacterStatusAccumulationDamageBarrier.GreenRate)
        {
            // The effect is rebuilt only when the color id changes, so repeated hits in one band
            // keep the running effect.
            if (esn != m_effectIds[(int)EffectColor.Green])
            {
                esn = m_effectIds[(int)EffectColor.Green];
                this.DestoryEffect();
                this.PlayEffect(esn);
            }
        }
        else if (rate >= CharacterStatusAccumulationDamageBarrier.YellowRate)
        {
            if (esn != m_effectIds[(int)EffectColor.Yellow])
            {
                esn = m_effectIds[(int)EffectColor.Yellow];
                this.DestoryEffect();
                this.PlayEffect(esn);
            }
        }
        else
        {
            if (esn != m_effectIds[(int)EffectColor.Red])
            {
                esn = m_effectIds[(int)EffectColor.Red];
                this.DestoryEffect();
                this.PlayEffect(esn);
            }
        }
    }

    /// <summary>
    /// Reports a break to a living monster, broadcasts the end in co-op, plays the break effect and
    /// sound, then destroys this component.
    /// </summary>
    public override void End()
    {
        //基本１回のダメージ判定で終了するが終了状態を明示的に表す。
        //バリア破壊レートを上げるステータスを１分引く。
        Monster monster = owner as Monster;
        if(null != monster)
        {
            // A dead monster or one with no HP gets no break callback.
            if(false == monster.IsDead() && 0 < monster.Hp)
            {
                //完売が条件なので条件判定が通った場合のみ
                monster.OnCompleteBarrierBreak();
            }
        }

        if(CoopManager.IsSynchronize)
        {
            // Originals and standalone owners send the end packet; monster mirrors do too, because
            // count barriers are tracked on the client.
            if(this.owner.IsOriginal || this.owner.IsStandalone
            || (this.owner is Monster && this.owner.IsMirror))
            {
                    Coop_Model_StatusEnd end = new Coop_Model_StatusEnd(this.statusId);
                    end.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this.owner);
                    Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_StatusEnd>(end);
            }
        }

        if(0 < m_breakEffectId)
        {
            this.PlayBreakEffect(m_breakEffectId);
        }

        // The shield-break sound plays only for count barriers that have a weak weapon or element.
        if (this.IsCountBarrierHasWeak())
        {
            Singleton<SoundManager>.I.Play(SoundManager.SE.shield_break, false);
        }

        Destroy(this);
    }

    /// <summary>
    /// isSync is set only from BarrierOnDamage; packets received from other clients are expected to
    /// call with it false so they are not sent again.
    /// </summary>
    public void AddDamage(int damage, bool isSync = false, bool isCountBarrierWeakDamage = false)
    {
        // Material and effect colors are updated before the limit check, so they show the new
        // total even on the breaking hit.
        Damage += damage;
        this.ChangeMaterialColor();
        this.ChangeEffectColor();

        if (isCountBarrierWeakDamage)
        {
            Singleton<SoundManager>.I.PlaySplitSE(COUNTTYPE_WEAK_SE);
        }

        // Reaching the limit calls End without sending the pending batch; End's status-end packet
        // carries the break.
        if(this.Damage >= this.DamageLimit)
        {
            this.End();
        }
        else if(false == isSync || false == CoopManager.IsSynchronize)
        {
            // Nothing is sent when not asked to sync or when co-op sync is off.
            return;
        }
        //破壊条件を満たした場合はまだ同期しません。共通と違い複数ダメージを同時に受けるので。
        else
        {
            bool isMonster = (this.owner is Monster);
            if(isMonster)
            {
                // Monsters that are neither original nor mirror send nothing.
                if(false == this.owner.IsOriginal && false == this.owner.IsMirror)
                {
                    //同期されていない味方やmonsterからの同期は要らない
                }
                else
                {
                    this.sendDamage += damage;
                    ++this.damageCount;

                    // With 1-point hits, the fifth hit sends 5 and resets both counters; a weak
                    // hit sends at once with the weak flag.
                    if(this.damageCount >= DamageSendLimit || isCountBarrierWeakDamage)
                    {
                        Coop_Model_DefenceChangeBarrierDamage barrier = new Coop_Model_DefenceChangeBarrierDamage(this.sendDamage, isCountBarrierWeakDamage);
                        barrier.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this.owner);
                        Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_DefenceChangeBarrierDamage>(barrier);
                        this.sendDamage = 0;
                        this.damageCount = 0;
                    }
                }
            }
            else
            {
                //プレイヤー自身に付与されたバリアはＡＴＫ側の防御率を使うのでそこに反映しているので同期を送らないようにする。
            }
        }
    }


//--- ダメージ処理に渡す各種ダメージ倍率情報
//-----------------------------------------------------------

    public override float SkillDamageRate()
    {
        return this.skillDamageRate;
    }
    /// <summary>
    /// Element damage against skills uses the same rate as physical damage.
    /// </summary>
    public override float SkillElementDamageRate()
    {
        return this.SkillDamageRate();
    }
    /// <summary>
    /// A rate of 0 makes skills fully blocked; any other rate sets the type to Max, so OnDamage
    /// skips skill blocking and only the rate applies.
    /// </summary>
    public void SetSkillDamageRate(float rate)
    {
        //おまけ罠エディターを使わないデバックバリアをデバッグ用モンスターに付与するための専用。
        this.skillDamageRate = rate;
        this.skillBlockType = (0 == skillDamageRate) ? (int)BlockType.DamageBlock : (int)BlockType.Max;
    }

    public override float NormalDamageRate()
    {
        return this.normalDamageRate;
    }
    /// <summary>
    /// Element damage against normal attacks uses the same rate as physical damage.
    /// </summary>
    public override float NormalElementDamageRate()
    {
        return this.NormalDamageRate();
    }
    public void SetNormalDamageRate(float rate)
    {
        //おまけ罠エディターを使わないデバックバリアをデバッグ用モンスターに付与するための専用。
        this.normalDamageRate = rate;
        // Same rule as SetSkillDamageRate, applied to normal attacks.
        this.normalBlockType = (0 == normalDamageRate) ? (int)BlockType.DamageBlock : (int)BlockType.Max;
    }

    public override bool IsCancel()
    {
        return this.isChancel;
    }
    /// <summary>
    /// Permanent barriers never count down, so they end only through End.
    /// </summary>
    protected override void UpdateTimer()
    {
        if (this.isNotTimeUp)
        {
            return;
        }

        base.UpdateTimer();
    }

    public override bool OnTimeupStatus()
    {
        // 時間切れ
        Monster monster = owner as Monster;
        if (null != monster)
        {
            if (false == monster.IsDead() && 0 < monster.Hp)
            {
                // The monster time-up callback runs only for a timed barrier on a living monster.
                if (!this.isNotTimeUp)
                {
                    //時間切れの場合
                    monster.OnCompleteBarrierTimeUp();
                }
            }
        }

        if (0 < m_timeUpEffectId)
        {
            this.PlayBreakEffect(m_timeUpEffectId);
        }

        // The base result is returned after the time-up effect is spawned.
        return base.OnTimeupStatus();
    }

//------------------------------------------------------------

    protected override void PlayEffect(int id)
    {
        // Monster effects are placed at the "Barrier_Pos" transform, or at statusTransform when it
        // is missing, and kept in effect so DestoryEffect can stop them.
        Monster monster = owner as Monster;
        if (null != monster)
        {
            Transform origin = monster.SearchTransform("Barrier_Pos");
            if (null == origin)
            {
                origin = owner.statusTransform;
            }

            this.effect = Singleton<EffectManager>.I.Create(id, origin);
        }
        else
        {
            base.PlayEffect(id);
        }
    }

    /// <summary>
    /// Break effects are not stored in effect, so DestoryEffect does not stop them when the status
    /// is destroyed.
    /// </summary>
    protected void PlayBreakEffect(int id)
    {
        Monster monster = owner as Monster;
        if(null != monster)
        {
            Transform origin = monster.SearchTransform("Barrier_Pos");
            if (null == origin)
            {
                origin = owner.statusTransform;
            }

            Singleton<EffectManager>.I.Create(id, origin);
        }
        else
        {
            // For other characters the effect is placed at statusTransform with zero offset and
            // unit scale, and does not follow its rotation or scale.
            EffectController effect = Singleton<EffectManager>.I.Create(id);
            if (null != effect)
            {
                effect.Parent = owner.statusTransform;
                effect.LocalPosition = Vector3.zero;
                effect.LocalScale = Vector3.one;
                effect.isDependRotation = false;
                effect.isDependScale = false;
            }
        }
    }

    protected override void DestoryEffect()
    {
        // Monster effects are stopped through the monster because PlayEffect created them under
        // its transform.
        Monster monster = owner as Monster;
        if (null != monster)
        {
            if (null != effect)
            {
                monster.StopEffect(effect);
                effect = null;
            }
        }
        else
        {
            base.DestoryEffect();
        }
    }

    /// <summary>
    /// Finds the hit row of the incoming skill's first attack at damage.HitId. Only effect 176 rows
    /// can break the barrier. Damage with no action skill entry never breaks it.
    /// </summary>
    protected bool IsBreakDamage(DamageData damage)
    {
        if(BarrierType.None == this.barrierType || null == damage)
        {
            return false;
        }

        AttackTable.HitData applyHitData = null;
        ActionSkillTable.Data skillData = null;

        //damageからどの当たりのデータで受けたダメージかを判定して壊せるかどうかの判定をする。
        if(ActionSkillTable.Datas.ContainsKey(damage.SkillId))
        {
            skillData = ActionSkillTable.Datas[damage.SkillId];
            if(AttackTable.Datas.ContainsKey(skillData.attackIds[0]))
            {
                AttackTable.Data attackData = AttackTable.Datas[skillData.attackIds[0]];
                // A HitId past the end of the list leaves applyHitData null, so the hit does not
                // break the barrier.
                if(damage.HitId < attackData.hitDatas.Count)
                {
                    applyHitData = attackData.hitDatas[damage.HitId];
                }
            }
        }

        bool isBreak = false;
        if(null != applyHitData && 176 == applyHitData.effect)
        {
            // Race barriers break when num1 matches any of the owner's three race fields; other
            // types break when num0 equals the barrier type.
            if(BarrierType.Race == this.barrierType)
            {
                if (0 < applyHitData.num1)
                {
                    if (this.owner.Race == applyHitData.num1 || this.owner.Race2 == applyHitData.num1 || this.owner.Race3 == applyHitData.num1)
                    {
                        isBreak = true;
                    }
                }
            }
            else
            {
                if(applyHitData.num0 == (int)this.barrierType)
                {
                    isBreak = true;
                }
            }

            // num2 above zero gives a break effect, spawned only when the hit actually breaks.
            if (0 < applyHitData.num2)
            {
                if (isBreak)
                {
                    Singleton<EffectManager>.I.Create(applyHitData.num2, this.owner.myTransform);
                }
            }
        }

        return isBreak;
    }

    protected bool IsValidDistance(float distance)
    {
        if(DistanceValidType.None == this.distanceValidType)
        {
            return true;
        }

        // Both checks are strict, so an attacker exactly at judgeDistanceValue is rejected by
        // Short and by Long.
        if(DistanceValidType.Short == this.distanceValidType && distance < this.judgeDistanceValue)
        {
            return true;
        }
        if(DistanceValidType.Long == this.distanceValidType && distance > this.judgeDistanceValue)
        {
            return true;
        }

        return false;
    }

    private bool IsCountBarrierHasWeak()
    {
        if (
            (int)BlockType.DamageCount == this.normalBlockType ||
            (int)BlockType.DamageCount == this.skillBlockType
            )
        {
            if (this.HasWeakElementForCount() || this.HasWeakWeaponAttributeForCount())
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Adds the weak-hit sound to the preload list when a count-type barrier has a negative weak
    /// block value in its extension row, num1 for normal and num2 for skill.
    /// </summary>
    public static void AddLoadSeNames(QuestGenerateModel.Attack.HitInfo hitInfo, List<QuestGenerateModel.Attack.HitInfo> hits, List<string> o_seNameList)
    {
        // argument check.
        if (hitInfo == null || hits == null || o_seNameList == null)
        {
            return;
        }

        // The extension row is the entry after hitInfo; without one nothing is added.
        int index = hitInfo.orderId + 1;
        if (Util.Size(hits) <= index)
        {
            return;
        }

        QuestGenerateModel.Attack.HitInfo extendHit = hits[index];
        // check Normal type.
        if (GetNormalType(hitInfo.val) == (int)BlockType.DamageCount && extendHit.num1 < 0 ||
            GetSkillType(hitInfo.val) == (int)BlockType.DamageCount && extendHit.num2 < 0)
        {
            o_seNameList.Add(COUNTTYPE_WEAK_SE);
        }
    }

    /// <summary>
    /// Low three digits of the packed value: 50002 gives 2.
    /// </summary>
    private static int GetNormalType( int num )
    {
        return num % 1000;
    }

    /// <summary>
    /// Digits above the low three: 50002 gives 50.
    /// </summary>
    private static int GetSkillType( int num )
    {
        return num / 1000;
    }
}
