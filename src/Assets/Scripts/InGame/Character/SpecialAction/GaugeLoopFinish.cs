/*
 * Runs a gauge-driven loop skill followed by a finish skill for a player. SetParam binds the burst
 * gauge controller and loop duration, and SetSkillId supplies the loop, finish and trigger skill
 * ids; both must run first because the gauge controller is used without null checks.
 * ChargeStartAction checks that the gauge can play and that the owner's current skill is a
 * trigger, then calls Play, which starts the loop on the first call and tries the finish on a
 * later one. Update counts the shared timer down from loopTime while the loop runs and mirrors it
 * onto the gauge, and the charge-query overrides all read the same isPlayingLoop and
 * isPlayingFinish flags.
 */
using UnityEngine;
using System.Collections.Generic;

public class GaugeLoopFinish : SpecialAction
{
    public override int GetID() { return 26; }

    private int loopSkillId = -1;
    private int finishSkillId = -1;
    private bool isPlayingLoop;
    private bool isPlayingFinish;
    /// <summary>
    /// Seconds the loop lasts; StartUseGauge copies it into timer, and Update divides timer by it
    /// to get the gauge fill rate.
    /// </summary>
    private float loopTime = 12f;
    /// <summary>
    /// Remaining loop seconds, counted down in Update; TryPlayFinishSkill fires the finish only
    /// once this is zero or below.
    /// </summary>
    private float timer;
    private BurstSkillGaugeController burstSkillGaugeController;
    /// <summary>
    /// Bullet forced when the loop skill's action ends; any negative value, including the default
    /// -1, disables it.
    /// </summary>
    private int finishBurstBulletId = -1;

    public static readonly Refer.SpecialActionType[] PursuitDeriveTriggerList = new Refer.SpecialActionType[]
    {
        Refer.SpecialActionType.Counter,
        Refer.SpecialActionType.CounterPursuit1,
        Refer.SpecialActionType.CounterPursuit2,
        Refer.SpecialActionType.MovePursuit1,
        Refer.SpecialActionType.MovePursuit2,
        Refer.SpecialActionType.MovePursuit3,
        Refer.SpecialActionType.MovePursuit4,
        Refer.SpecialActionType.MovePursuit5,
        Refer.SpecialActionType.MovePursuit6,
    };

    /// <summary>
    /// Decides the outcome in CanCharge: a matching ActionDerive entry lets charging continue,
    /// while a matching Charge entry blocks the charge attack.
    /// </summary>
    public enum TriggerSkillCategory
    {
        Charge = 0,          // 通常チャージ攻撃
        ActionDerive = 1,    // 回避派生攻撃
    }

    /// <summary>
    /// ChargeOrNormalDerive also accepts normal attacks as triggers and changes several overrides:
    /// charging is always allowed, charge attacks are blocked while playing, and rotation is reset.
    /// </summary>
    public enum TriggerType
    {
        Charge = 0,                     // 通常のチャージ攻撃
        ChargeOrPursuitDerive,            // チャージ攻撃またはパシュート派生
        ChargeOrNormalDerive,            // チャージ攻撃または通常通常攻撃派生

        Max
    }

    /// <summary>
    /// OnSkill plays the loop skill and lets the gauge controller decide when the gauge decreases;
    /// UseUp plays no loop skill, runs purely on the timer, and ends the loop when Reset or Abort
    /// is called.
    /// </summary>
    public enum UseType
    {
        OnSkill,
        UseUp,
    }

    private TriggerType triggerType;
    private UseType useType;

    public class TriggerInfo
    {
        public TriggerSkillCategory type;
        public int skillId = -1;
        public TriggerInfo(TriggerSkillCategory type, int skillId)
        {
            this.type = type;
            this.skillId = skillId;
        }
    }
    /// <summary>
    /// Replaced by reference in SetSkillId, so later changes to the caller's list are seen here;
    /// null entries are skipped when matching.
    /// </summary>
    private List<TriggerInfo> triggerInfos = new List<TriggerInfo>(2);

    /// <summary>
    /// Loop is cleared by its skill's completion handler, by moving to the finish, or by
    /// Reset/Abort under UseUp; finish is cleared by its completion handler or when the finish
    /// skill fails to start.
    /// </summary>
    public bool IsPlaying { get { return (isPlayingLoop || isPlayingFinish); } }
    public bool CanPlay { get { return burstSkillGaugeController.CanPlay; } }
    public void ChangeUseType(UseType typ)
    {
        useType = typ;
    }
    /// <summary>
    /// Conditions this action pushed onto the owner's shared list, tracked so RemoveUsePsForSkill
    /// takes back only these.
    /// </summary>
    private List<PassiveSkillStatusRateCondition> usePsForSkill = new List<PassiveSkillStatusRateCondition> ();

    public void AddUsePsForSkill(PassiveSkillStatusRateCondition condition)
    {
        owner.passiveSkillStatusRateConditions.Add(condition);
        usePsForSkill.Add(condition);
    }
    public void RemoveUsePsForSkill()
    {
        for(int i = 0; i < usePsForSkill.Count; ++i)
        {
            owner.passiveSkillStatusRateConditions.Remove(usePsForSkill[i]);
        }
        usePsForSkill.Clear();
    }

    public void SetSkillId(int loopId, int finishId, List<TriggerInfo> triggerIdList)
    {
        loopSkillId = loopId;
        finishSkillId = finishId;
        triggerInfos = triggerIdList;
    }

    /// <summary>
    /// Also calls Setup on the controller with maxVal, so calling SetParam again re-runs that
    /// setup.
    /// </summary>
    public void SetParam(BurstSkillGaugeController gaugeController, int maxVal, float loopTime, int bulletId, TriggerType triggerType)
    {
        burstSkillGaugeController = gaugeController;
        burstSkillGaugeController.Setup(maxVal);
        this.loopTime = loopTime;
        finishBurstBulletId = bulletId;
        this.triggerType = triggerType;
    }
    /// <summary>
    /// A skill triggers when it is positive and matches any entry by id regardless of category, or
    /// counts as a normal attack under ChargeOrNormalDerive; a null list returns false before the
    /// normal-attack check is reached.
    /// </summary>
    private bool IsTriggerSkill(int skId)
    {
        if (skId <= 0)
        {
            return false;
        }
        if(null == triggerInfos)
        {
            return false;
        }

        for(int i = 0; i < triggerInfos.Count; ++i)
        {
            TriggerInfo trig = triggerInfos[i];
            if(null == trig)
            {
                continue;
            }
            if(trig.skillId == skId)
            {
                return true;
            }
        }

        if (IsTriggerNormalSkill(skId))
        {
            return true;
        }

        return false;
    }
    /// <summary>
    /// Unlike the one-argument overload, this needs an entry whose id and category both match and
    /// never falls back to normal attacks.
    /// </summary>
    private bool IsTriggerSkill(int skId, TriggerSkillCategory type)
    {
        if(skId <= 0)
        {
            return false;
        }
        if (null == triggerInfos)
        {
            return false;
        }
        for (int i = 0; i < triggerInfos.Count; ++i)
        {
            TriggerInfo trig = triggerInfos[i];
            if (null == trig)
            {
                continue;
            }
            if (trig.skillId == skId)
            {
                // skillId一致かつタイプも一致していたら
                if(trig.type == type)
                {
                    return true;
                }
            }
        }
        return false;
    }

    // チャージ攻撃、通常攻撃派生でのみ有効
    private bool IsTriggerNormalSkill(int skId)
    {
        if(triggerType != TriggerType.ChargeOrNormalDerive)
        {
            return false;
        }
        if (null == owner || skId <= 0)
        {
            return false;
        }
        if (owner.IsCarryingStyleChange())
        {
            return false;
        }
        if (InGameUtility.IsNormalAttack(skId))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Only ChargeOrNormalDerive reports any skill here: the loop skill itself and normal attacks
    /// that count as triggers.
    /// </summary>
    public override bool IsSkillWithDrawingPunicon(int _skillId)
    {
        if(triggerType == TriggerType.ChargeOrNormalDerive)
        {
            if (_skillId > 0)
            {
                if (_skillId == loopSkillId)
                {
                    return true;
                }
            }

            if(IsTriggerNormalSkill(_skillId))
            {
                return true;
            }
        }
        return false;
    }

    public override bool IsEnableLookTarget()
    {
        return !IsPlaying;
    }

    /// <summary>
    /// True only under ChargeOrNormalDerive, and then whenever the owner has no target or the loop
    /// or finish is running.
    /// </summary>
    public override bool IsResetRotationForAlma()
    {
        if(null != owner && triggerType == TriggerType.ChargeOrNormalDerive)
        {
            if (null == owner.TargetObject || IsPlaying)
            {
                return true;
            }
        }
        return false;
    }

    public override bool CanChargeAttack()
    {
        if (triggerType == TriggerType.ChargeOrNormalDerive)
        {
            if (IsPlaying)
            {
                return false;
            }
        }
        return true;
    }

    protected override void Update()
    {
        // Counting runs only while the loop is active and the gauge may decrease. Example:
        // loopTime 12 with 3 seconds elapsed gives timer 9 and a gauge rate of 0.75.
        if (isPlayingLoop && IsEnableDecreaseGauge())
        {
            timer -= Singleton<TimeManager>.I.DeltaTime3D;
            if (timer < 0f)
            {
                // Reset clamps timer to 0, so the rate written below becomes 0 and
                // TryPlayFinishSkill may now fire; under UseUp it also ends the loop.
                Reset();
            }

            // A zero or negative loopTime skips the division and empties the gauge instead.
            if(loopTime <= 0f)
            {
                burstSkillGaugeController.ResetGauge();
            }
            else
            {
                burstSkillGaugeController.SetGaugeValByRate(timer / loopTime);
            }
        }
        // Runs every frame, so the gauge's own value updates stay suspended for the whole loop and
        // finish and resume once both flags are clear.
        burstSkillGaugeController.IsEnableUpdateGaugeVal = !IsPlaying;
    }

    public override int GetChargeMax(UserController uc, int defNum)
    {
        int chargeMax = defNum;
        // When the gauge cannot play and the owner can use AccumulationSkillLoop, one charge level
        // is removed: a default of 3 becomes 2.
        if (!CanPlay)
        {
            if (uc != null && uc.CanSpecialAttack(Refer.SpecialActionType.AccumulationSkillLoop))
            {
                chargeMax = defNum - 1;
            }
        }

        return chargeMax;
    }

    // 攻撃ボタンを離した時に呼ばれる関数 : 自分以外のプレイヤーの場合もCoopの通信がきっかけでこの関数が呼ばれている
    public override void Play()
    {
        // A second press during the loop goes to the finish attempt, which itself waits until the
        // timer has run out.
        if (isPlayingLoop)
        {
            TryPlayFinishSkill();
        }
        else
        {
            PlayLoopSkill();
        }
    }

    public void PlayLoopSkill()
    {
        if (loopSkillId > 0)
        {
            StartUseGauge();
        }
    }

    public void StartUseGauge()
    {
        // Gauge value updates are switched off immediately rather than on the next Update, and the
        // timer restarts at the full loopTime.
        isPlayingLoop = true;
        burstSkillGaugeController.IsEnableUpdateGaugeVal = false;
        timer = loopTime;
        if (useType == UseType.OnSkill)
        {
            // Only OnSkill plays the loop skill; its completion handler ends the loop when that
            // skill's state finishes, independent of the timer.
            CharacterStateAction state = owner.Skill(loopSkillId);
            if (null != state)
            {
                state.onCompleteAction += () => { isPlayingLoop = false; };
            }
        }
        if (owner.animation != null)	// strikes団用
        {
            owner.animation.cullingType = AnimationCullingType.AlwaysAnimate;
        }
    }
    public void TryPlayFinishSkill()
    {
        // Only the local original or a standalone player starts the finish; for other copies this
        // does nothing, as it also does while timer is above zero.
        if ((owner.IsOriginal) || (owner.IsStandalone))
        {
            if (timer <= 0f)
            {
                isPlayingLoop = false;
                isPlayingFinish = true;
                if (finishSkillId > 0)
                {
                    CharacterStateAction playerStateAction = owner.Skill(finishSkillId);
                    if (null != playerStateAction)
                    {
                        playerStateAction.onCompleteAction += () => { isPlayingFinish = false; };
                    }
                    else
                    {
                        // If the finish skill did not start, the flag is cleared at once so
                        // IsPlaying does not stay true with no handler to clear it.
                        isPlayingFinish = false;
                    }
                    if (owner.animation != null)	// strikes団用
                    {
                        owner.animation.cullingType = AnimationCullingType.AlwaysAnimate;
                    }
                    // Looks up the finish skill's table row; when that row requests a forced
                    // camera motion, the named camera is played for the owner.
                    ActionSkillTable.Data asTableData = null;
                    if (ActionSkillTable.Datas.ContainsKey(finishSkillId))
                    {
                        asTableData = ActionSkillTable.Datas[finishSkillId];
                    }
                    Player player = owner;
                    if (asTableData != null)
                    {
                        if (asTableData.IsForceCameraMotion)
                        {
                            if (player != null)
                            {
                                player.PlaySkillCamera(asTableData.cameraMotionName);
                            }
                        }
                    }
                }
                else
                {
                    // Without a finish skill the owner is sent back to idle instead.
                    owner.Idle();
                }
            }
        }
    }

    public override bool CanCharge(UserController uc)
    {
        // ChargeOrNormalDerive always allows charging and skips every check below.
        if (triggerType == TriggerType.ChargeOrNormalDerive)
        {
            return true;
        }

        if (uc != null)
        {
            int triggerSkillId = -1;
            PlayerStateAction playerState = owner.StateContext.CurrentState as PlayerStateAction;
            // When the gauge can play and the current skill is a trigger, the category decides: an
            // ActionDerive entry keeps charging, and any other match blocks the charge attack.
            if (CanPlay && null != playerState && IsTriggerSkill(playerState.SkillId))
            {
                triggerSkillId = playerState.SkillId;

                // チャージ時の制御
                // チャージ攻撃TriggerSkillの場合は常にfalseを返す
                if (IsTriggerSkill(triggerSkillId, TriggerSkillCategory.ActionDerive))
                {
                    return true;
                }
                else
                {
                    // チャージ攻撃での発動の場合はチャージ攻撃を禁止.ここから先はループスキルを有効化するかどうかの判定.
                    return false;
                }
            }
        }

        // For UseUp both this branch and the final line return true; for OnSkill charging is
        // refused while the loop or finish runs.
        if (useType == UseType.UseUp)
        {
            // useTypeがUseUpの場合はここに到達した時点でIsPlaying = trueなのでこの判定が必要
            if (IsPlaying)
            {
                return true;
            }
        }

        return !IsPlaying;
    }
    public override bool CanChargeDoneIdle(UserController uc)
    {
        if (uc != null)
        {
            PlayerStateAction playerState = owner.StateContext.CurrentState as PlayerStateAction;
            // Unlike CanCharge, any trigger skill returns false here while the gauge can play,
            // with no category or trigger-type distinction.
            if (CanPlay && null != playerState && IsTriggerSkill(playerState.SkillId))
            {
                return false;
            }
        }
        if (useType == UseType.UseUp)
        {
            // useTypeがUseUpの場合はここに到達した時点でIsPlaying = trueなのでこの判定が必要
            if (IsPlaying)
            {
                return true;
            }
        }
        return !IsPlaying;
    }

    public override void OnActionEnd(ActionSkillTable.Data skill)
    {
        // Only the end of the loop skill with a non-negative bullet id fires the burst bullet and
        // then starts the effective timer on each of the owner's spell-burst-end passives.
        if (finishBurstBulletId >= 0 && skill != null && skill.skillId == loopSkillId)
        {
            owner.ForceBurstBullet(finishBurstBulletId);
            OnSpellBurstActionEnd(skill);
        }
    }
    public void OnSpellBurstActionEnd(ActionSkillTable.Data skill)
    {
        if (owner.SpellBurstEndPassiveList.Count > 0)
        {
            for (int i = 0; i < owner.SpellBurstEndPassiveList.Count; i++)
            {
                owner.SpellBurstEndPassiveList[i].SetEffectiveTimer();
            }
        }
    }

    public override void ChargeStartAction(UserController uc)
    {
        if (CanPlay)
        {
            PlayerStateAction playerState = owner.StateContext.CurrentState as PlayerStateAction;
            // Both the gauge and the owner's current skill must qualify; otherwise the charge
            // starts without touching the loop.
            if (null != playerState && IsTriggerSkill(playerState.SkillId))
            {
                if (uc != null)
                {
                    uc.TimingAndPursuitAttackTimeReset();
                    if (triggerType == TriggerType.ChargeOrNormalDerive)
                    {
                        // 通常攻撃派生ガジェットの場合はここでnextActionReserveをresetしないと
                        // 通常攻撃派生終了後に通常攻撃が確定攻撃として発動してしまう仕様不具合がある
                        uc.ResetNextActionReserve();
                    }
                }
                Play();
            }
        }
    }

    public bool IsEnableDecreaseGauge()
    {
        if (useType == UseType.OnSkill)
        {
            return burstSkillGaugeController.IsEnableDecreaseGauge();
        }
        else if (useType == UseType.UseUp)
        {
            return timer > 0f;
        }
        else
        {
            return false;
        }
    }

    public void Reset()
    {
        timer = 0f;
        // OnSkill leaves isPlayingLoop and the gauge untouched, so the loop ends through the loop
        // skill's completion handler instead.
        if (useType == UseType.UseUp)
        {
            burstSkillGaugeController.ResetGauge ();
            isPlayingLoop = false;
        }
    }
    public void Abort()
    {
        // Unlike Reset, this leaves timer unchanged and hands the gauge reset to the controller's
        // onResetGauge callback; under OnSkill it does nothing.
        if (useType == UseType.UseUp)
        {
            if (null != burstSkillGaugeController.onResetGauge)
            {
                burstSkillGaugeController.onResetGauge();
            }
            isPlayingLoop = false;
        }
    }
}
