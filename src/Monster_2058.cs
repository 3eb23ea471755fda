/*
 * Runs a boss that shields itself with barriers, warps around the field and turns bad statuses it
 * receives back onto players through a counter area. Damage first passes the skill barrier, which
 * blocks action skills from near or unknown attackers. It then passes the damage barrier chosen by
 * SetDamageBarrier, which either zeroes the damage or builds toward a knockback. AddStatus records
 * counterable statuses and LateUpdate tells the AI, while Update keeps the barrier flag, the
 * counter area and the warp movement current. Tuning values come from AI parameters found by
 * FetchAIParam, each with a default when the parameter is missing.
 */
using UnityEngine;

using AI = AISystem;
using System;
using System.Collections.Generic;

public class Monster_2058 : BossMonster
{
    /// <summary>
    /// Values from Element upward select an element barrier: the element index is the value minus
    /// Element, so 3 gives element 0 and 4 gives element 1.
    /// </summary>
    private enum DamageBarrierType
    {
        None,
        One,
        Guard,
        Element
    }

    /// <summary>
    /// Chooses how Warp picks its direction; None means no warp is running and stops Update from
    /// calling UpdateWarp.
    /// </summary>
    private enum WarpType
    {
        None = -1,
        Random = 0,
        Forward,
        Backward,
        Stay,
        Near,
    }

    private const float SKILL_GUARD_RADIUS_DEFAULT = 4.0f;

    /// <summary>
    /// With this default, an element barrier only breaks once its total reaches int.MaxValue.
    /// </summary>
    private const int KNOCKBACK_DAMAGE_DEFAULT = int.MaxValue;

    private const float WARP_TIME_DEFAULT = 3.0f;

    private const float WARP_SPEED_DEFAULT = 2.0f;

    /// <summary>
    /// 壁生成の攻撃ID
    /// </summary>
    private const int ATTACK_ID_INDEX_TRAP = 5;

    /// <summary>
    /// 魔法陣終わりの攻撃ID
    /// </summary>
    private const int ATTACK_ID_INDEX_WARP_END = 9;

    /// <summary>
    /// Index of the skill whose hit data lists which bad statuses can be countered, and which
    /// UpdateCounterArea applies back to players.
    /// </summary>
    private const int ATTACK_ID_INDEX_BAD_STATUS = 10;

    private DamageBarrierType damageBarrierType;

    /// <summary>
    /// Running total of matching element damage for an element barrier; SetDamageBarrierValue can
    /// preset it.
    /// </summary>
    private int damageBarrierValue;

    /// <summary>
    /// Latched from the SkillBarrier AI parameter in Update; once true, it is never set back to
    /// false.
    /// </summary>
    private bool hasSkillBarrier;

    /// <summary>
    /// Counterable status ids received so far; FinishCounter clears them.
    /// </summary>
    private List<int> badStatusIds = new List<int>();
    private bool isCounterBadStatus;
    private int attackIdBadStatus;

    private AngleArea counterArea;
    /// <summary>
    /// Characters already hit by the current counter area; TargetFilter skips them, so each one
    /// gets the statuses once per area.
    /// </summary>
    private List<Character> statusCharaList = new List<Character>(20);
    /// <summary>
    /// Per-frame scratch list filled by GetCharactersInside and cleared after each update.
    /// </summary>
    List<Character> cacheCharaList = new List<Character>(20);

    /// <summary>
    /// Attacker position of the latest evaluated hit; Warp and UpdateWarp aim at it when there is
    /// no target, and it is zero before any hit.
    /// </summary>
    private Vector3 lastDamagePosition;

    private WarpType warpType;

    private AttackTable.Data attackDataBadStatus;

    private AIRuntimeController aiRuntimeController;
    private AI.IntParameter aiParamTrapCount;
    private AI.FloatParameter aiParamBarrierRadius;
    private AI.FloatParameter aiParamWarpTime;
    private AI.FloatParameter aiParamWarpSpeed;
    private AI.FloatParameter aiParamWarpDistance;
    private AI.IntParameter aiParamKnockBackDamage;

    protected override void Start()
    {
        base.Start();

        this.attackIdBadStatus = this.GetEnemySkillId(ATTACK_ID_INDEX_BAD_STATUS);
        // The attack data is looked up once here, and the counter code reads its hit data later.
        this.attackDataBadStatus = AttackTable.Datas[this.attackIdBadStatus];

        this.FetchAIParam();
    }

    protected override void Update()
    {
        base.Update();

        if (!this.hasSkillBarrier)
        {
            this.hasSkillBarrier = this.GetParameter<int>("SkillBarrier") != 0;
            // The effect plays only on the frame the parameter first turns non-zero.
            if (this.hasSkillBarrier)
            {
                this.PlaySkillBarrier();
            }
        }

        this.UpdateCounterArea();

        if (this.warpType != WarpType.None)
        {
            this.UpdateWarp();
        }

        // The AI controller may not exist yet at Start, so fetching is retried every frame until
        // it succeeds; after that the parameters are not reset again.
        if (aiRuntimeController == null)
        {
            this.FetchAIParam();
        }
    }

    protected override void LateUpdate()
    {
        // Several counterable statuses in one frame raise only one OnCounterAbnormalState message.
        if (this.isCounterBadStatus)
        {
            if (this.badStatusIds.Count > 0)
            {
                this.OnMessageTrriger("OnCounterAbnormalState");
            }
            this.isCounterBadStatus = false;
        }

        base.LateUpdate();
    }

    public override void PlayMotionRun()
    {
        this.PlayMotionWalk();
    }

    public override void Death()
    {
        this.PopEnemyParamDeath(0);
        this.PopEnemyParamDeath(1);
        this.PopEnemyParamDeath(2);

        base.Death();
    }

    public override int Damage(DamageData damage)
    {
        // The skill barrier runs before the damage barrier, so both can change the same hit before
        // the base damage is applied.
        if (this.hasSkillBarrier)
        {
            this.EvaluateSkillBarrierData(ref damage);
        }

        if (this.damageBarrierType != DamageBarrierType.None)
        {
            this.EvaluateDamageBarrierData(ref damage);
        }
        return base.Damage(damage);
    }

    protected override int EvaluateDamageData(DamageData damage)
    {
        // Recorded on every evaluation, before the base handling.
        this.lastDamagePosition = damage.AttackerPosition;
        return base.EvaluateDamageData(damage);
    }

    private void EvaluateSkillBarrierData(ref DamageData damage)
    {
        // Only action skills are checked, and other attacks pass through.
        if (!InGameUtility.IsActionSkill(damage.SkillId))
        {
            return;
        }

        bool guarded = false;

        // A hit without an attacker is always blocked.
        if (damage.Attacker == null)
        {
            guarded = true;
        }
        else
        {
            var attackerPos = damage.Attacker.GetCenterPosition();
            // Uses the full 3D distance from the attacker's centre, compared squared: with a
            // radius of 4, an attacker 3 units away gives 9 ≤ 16 and is blocked.
            float distanceSqr = (this.myTransform.position - attackerPos).sqrMagnitude;
            float radius = this.aiParamBarrierRadius != null ? this.aiParamBarrierRadius.Value : SKILL_GUARD_RADIUS_DEFAULT;
            guarded = distanceSqr <= radius * radius;
        }

        if (guarded)
        {
            damage.IsGuard = true;
            damage.DamageValue = 0;
            damage.ElementDamageValue = 0;
        }
    }

    private void EvaluateDamageBarrierData(ref DamageData damage)
    {
        switch (this.damageBarrierType)
        {
            case DamageBarrierType.One:
                // One zeroes the damage without marking a guard; Guard also sets IsGuard, and
                // Status drops statuses while it is active.
                damage.DamageValue = 0;
                damage.ElementDamageValue = 0;
                break;
            case DamageBarrierType.Guard:
                damage.IsGuard = true;
                damage.DamageValue = 0;
                damage.ElementDamageValue = 0;
                break;
            default:
                var elementType = (Refer.ElementType)(this.damageBarrierType - DamageBarrierType.Element);
                if (damage.Element == elementType)
                {
                    int knockbackDamage = this.aiParamKnockBackDamage != null ? this.aiParamKnockBackDamage.Value : KNOCKBACK_DAMAGE_DEFAULT;

                    // Element barriers leave the damage as it is and only add matching element
                    // damage to the total. Example: with KnockBackDamage at 1000 and a start value
                    // of 0, hits of 600 and 500 bring the total to 1100, which knocks the boss
                    // back and removes the barrier.
                    this.damageBarrierValue += damage.ElementDamageValue;
                    if (this.damageBarrierValue >= knockbackDamage)
                    {
                        this.KnockBack(StatusAilments.KnockBackType.BendBackward, this.transform.forward * -1f);
                        this.damageBarrierType = DamageBarrierType.None;
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Any int is cast straight to the type, and values above Element select further elements.
    /// </summary>
    private void SetDamageBarrier(int type)
    {
        this.damageBarrierType = (DamageBarrierType)type;
    }

    private void SetDamageBarrierValue(int value)
    {
        this.damageBarrierValue = value;
    }

    /// <summary>
    /// A Guard barrier drops every incoming status before the base handling.
    /// </summary>
    public override void Status(StatusData status) {
        if (this.damageBarrierType == DamageBarrierType.Guard)
        {
            return;
        }
        base.Status(status);
    }

    private bool CheckCounterBadStatus(CharacterStatus status)
    {
        // An id that is already recorded is not counted again.
        if (this.badStatusIds.Contains(status.statusId))
        {
            return false;
        }

        for (int i = 0; i < this.attackDataBadStatus.hitDatas.Count; i++)
        {
            if (this.attackDataBadStatus.hitDatas[i].effect == status.statusId)
            {
                return true;
            }
        }
        return false;
    }

    public override CharacterStatus AddStatus(CharacterStatus status)
    {
        // The status must be bad, not already on the boss, and counterable; the base call applies
        // the status either way.
        if (status.IsBad() && this.GetStatus((Refer.Status)status.statusId) == null && this.CheckCounterBadStatus(status))
        {
            this.badStatusIds.Add(status.statusId);
            this.isCounterBadStatus = true;
        }
        return base.AddStatus(status);
    }

    public void Warp(int warpType)
    {
        // Aims at the current target, or at the last attacker position when there is none.
        var targetPos = this.TargetObject != null ? this.TargetObject.myTransform.position : this.lastDamagePosition;

        Vector3 dir = targetPos - this.myTransform.position;
        float moveTime = this.aiParamWarpTime != null ? this.aiParamWarpTime.Value : WARP_TIME_DEFAULT;
        float moveSpeed = this.aiParamWarpSpeed != null ? this.aiParamWarpSpeed.Value : WARP_SPEED_DEFAULT;

        // Random picks a flat random direction, Forward reverses the direction to the target, and
        // Backward and the remaining types keep it; Near is aimed again every frame in UpdateWarp.
        switch ((WarpType)warpType)
        {
            case WarpType.Random:
                dir = Quaternion.AngleAxis(UnityEngine.Random.Range(0f, 360f), Vector3.up) * Vector3.forward;
                break;
            case WarpType.Forward:
                dir *= -1f;
                break;
            case WarpType.Backward:
                break;
        }

        var temp = new MonsterStateWarp(this);
        temp.startAnimationName = "anm_12058206";
        temp.endAnimationName = "anm_12058207";
        temp.moveTime = moveTime;
        temp.moveSpeed = moveSpeed;
        temp.stepMove = true;
        temp.moveDirection = dir.normalized;
        temp.moveDirection.y = 0f;

        this.StateContext.SetState(temp);

        // Set after the state change so that UpdateWarp follows this warp from the next Update.
        this.warpType = (WarpType)warpType;
    }
    
    private void UpdateWarp()
    {
        // Does nothing unless the warp state is the current state.
        var state = this.StateContext.CurrentState as MonsterStateWarp;
        if (state == null)
        {
            return;
        }

        if (this.warpType == WarpType.Near)
        {
            // Near aims at a point WarpDistance ahead of the target's facing (default 0, which is
            // the target itself); the point is worked out again each frame and the direction is
            // left unnormalized.
            float distance = this.aiParamWarpDistance != null ? this.aiParamWarpDistance.Value : 0f;
            var targetPos = this.TargetObject != null ? this.TargetObject.myTransform.position + (this.TargetObject.myTransform.forward * distance) : this.lastDamagePosition;
            var dir = targetPos - this.myTransform.position;
            state.moveDirection = dir;
            state.moveDirection.y = 0f;
        }

        // The HP bar is hidden while the boss is invisible, and ShowHpBar won't show it again
        // until the boss is visible.
        if (!this.IsVisible && this.IsShowHpBar())
        {
            this.HideHpBar();
        }
    }

    private void EndWarp()
    {
        // Ends the warp with the skill at index 9 and clears warpType, so Update stops calling
        // UpdateWarp.
        Skill(GetEnemySkillId(ATTACK_ID_INDEX_WARP_END));
        this.warpType = WarpType.None;
    }

    private void CreateCounterArea(object[] args)
    {
        // Only one counter area exists at a time; a new one erases the old one and resets both
        // character lists.
        if (this.counterArea != null)
        {
            this.EndCounterArea();
        }

        // Argument layout: [0] height, [1] distance and [2] angle as floats, [3] a Vector3 whose
        // x, y and z become the red, green and blue of the area colour, and [4] visibility.
        float height = (float)args[0];
        float distance = (float)args[1];
        float angle = (float)args[2];
        Vector3 v = (Vector3)args[3];
        bool visible = (bool)args[4];

        this.counterArea = this.CreateAngleArea(height, distance, angle, new Color(v.x, v.y, v.z));
        this.counterArea.renderer.enabled = visible;
    }

    private void EndCounterArea()
    {
        this.EraseAngleArea(this.counterArea, 0f);
        this.counterArea = null;
        this.statusCharaList.Clear();
        this.cacheCharaList.Clear();
    }

    private void UpdateCounterArea()
    {
        if (this.counterArea == null)
        {
            return;
        }

        // Only characters that pass TargetFilter are returned, so the list holds players not yet
        // hit.
        this.counterArea.GetCharactersInside(ref this.cacheCharaList, TargetFilter);

        if (this.cacheCharaList.Count > 0)
        {
            for (int i = 0, ii = this.cacheCharaList.Count; i < ii; ++i)
            {
                Character chara = this.cacheCharaList[i];
                if (chara == null)
                {
                    continue;
                }

                for (int j = 0, jj = this.badStatusIds.Count; j < jj; ++j)
                {
                    var status = this.badStatusIds[j];
                    // For each recorded status, the first hit data entry with that effect becomes
                    // a status-only box collision whose status data is applied to the character.
                    for (int k = 0; k < this.attackDataBadStatus.hitDatas.Count; k++)
                    {
                        if (this.attackDataBadStatus.hitDatas[k].effect == status)
                        {
                            var attack = AttackCollision.CreateAttackBoxCollision(this, this.gameObject, this.attackDataBadStatus, k, Vector3.zero, Vector3.zero);
                            attack.attack.IsStatusOnly = true;
                            chara.Status(attack.CreateStatusData(this.defence));
                            break;
                        }
                    }
                }
            }

            // Marking these characters makes later frames skip them while the area lasts.
            this.statusCharaList.AddRange(this.cacheCharaList);
        }
        this.cacheCharaList.Clear();
    }

    private void FinishCounter()
    {
        // Ending the counter also forgets every recorded status, so the next area needs new ones.
        this.EndCounterArea();
        this.badStatusIds.Clear();
    }

    private bool TargetFilter(StageObject owner, StageObject chara)
    {
        if (chara == null || chara.IsDead())
        {
            return false;
        }

        if (owner.gameObject == chara.gameObject)
        {
            return false;
        }

        if (owner.TeamID == chara.TeamID)
        {
            return false;
        }

        Player player = chara as Player;
        if (player == null || player.IsAppearing || player.IsReturning)
        {
            return false;
        }

        // Matches by GameObject and ignores destroyed entries.
        if (this.statusCharaList.Find((o) => {
            return o != null && o.gameObject == chara.gameObject;
        }) != null)
        {
            return false;
        }

        return true;
    }

    private void FetchAIParam()
    {
        EnemyAIController aiController = this.controller as EnemyAIController;
        if (aiController == null)
        {
            return;
        }

        this.aiRuntimeController = aiController.aiRuntimeController;

        if (this.aiRuntimeController == null)
        {
            return;
        }

        // Each parameter found is reset to its default here, so the AI starts from the same values
        // as the fallbacks.
        this.aiParamTrapCount = (AI.IntParameter)this.aiRuntimeController.controller.GetParameter("TrapCount");
        if (this.aiParamTrapCount != null)
        {
            this.aiParamTrapCount.Value = 0;
        }

        this.aiParamBarrierRadius = (AI.FloatParameter)this.aiRuntimeController.controller.GetParameter("BarrierRadius");
        if (this.aiParamBarrierRadius != null)
        {
            this.aiParamBarrierRadius.Value = SKILL_GUARD_RADIUS_DEFAULT;
        }

        this.aiParamWarpTime = (AI.FloatParameter)this.aiRuntimeController.controller.GetParameter("WarpTime");
        if (this.aiParamWarpTime != null)
        {
            this.aiParamWarpTime.Value = WARP_TIME_DEFAULT;
        }

        this.aiParamWarpSpeed = (AI.FloatParameter)this.aiRuntimeController.controller.GetParameter("WarpSpeed");
        if (this.aiParamWarpSpeed != null)
        {
            this.aiParamWarpSpeed.Value = WARP_SPEED_DEFAULT;
        }

        this.aiParamWarpDistance = (AI.FloatParameter)this.aiRuntimeController.controller.GetParameter("WarpDistance");
        if (this.aiParamWarpDistance != null)
        {
            this.aiParamWarpDistance.Value = 0f;
        }

        this.aiParamKnockBackDamage = (AI.IntParameter)this.aiRuntimeController.controller.GetParameter("KnockBackDamage");
        if (this.aiParamKnockBackDamage != null)
        {
            this.aiParamKnockBackDamage.Value = KNOCKBACK_DAMAGE_DEFAULT;
        }
    }

    private void CheckTrapCount()
    {
        if (this.aiParamTrapCount == null)
        {
            return;
        }

        // Counts the bullets whose attack id equals the trap skill's id and stores the count in
        // TrapCount; without that parameter nothing is counted.
        int count = 0;
        int trapAttackId = this.GetEnemySkillId(ATTACK_ID_INDEX_TRAP);
        for (int i = 0, ii = this.bullets.Count; i < ii; ++i)
        {
            var b = this.bullets[i];
            var bullet = b.GetComponent<BulletController>();
            if (bullet == null)
            {
                continue;
            }

            if (bullet.AttackId == trapAttackId)
            {
                count++;
            }
        }

        this.aiParamTrapCount.Value = count;
    }
    
    public override void OnWarpStartAnimationFinish()
    {
        base.OnWarpStartAnimationFinish();

        // The boss stays invisible between the warp's start and end animations.
        this.Visible(false);
    }

    public override void OnWarpEndAnimationBegin()
    {
        this.EndWarp();
        // The position is synced after the end skill has been fired.
        this.SyncPosition();
    }

    private void SyncPosition()
    {
        bool isSync = CoopManager.IsSynchronize;
        bool isRoomOwner = isSync && Singleton<CoopManager>.I.IsRoomOwner();
        // In a synchronized session only the room owner broadcasts the position and yaw; outside
        // one, nothing is sent.
        if (isSync && !isRoomOwner)
        {
            return;
        }

        if (isSync && isRoomOwner)
        {
            var model = new Coop_Model_Position();
            model.position = this.myTransform.position;
            model.direction = this.myTransform.rotation.eulerAngles.y;
            model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
            Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_Position>(model);
        }
    }

    public override void OnWarpEndAnimationFinish()
    {
        this.Visible(true);
        // warpType is cleared here as well, as EndWarp also does.
        this.warpType = WarpType.None;
    }

    protected override bool CanKnockBack()
    {
        return false;
    }

    protected override BulletController ShootImpl(object[] args)
    {
        // Argument layout for the ten shoot values; each entry must hold exactly the type it is
        // unboxed to.
        int boneIndex = (int)args[0];
        int attackId = (int)args[1];
        float radius = (float)args[2];
        float speed = (float)args[3];
        string resourcePath = (string)args[4];
        Vector3 position = (Vector3)args[5];
        bool runBulletAI = (bool)args[6];
        float shootRange = (float)args[7];
        float bulletLifeTime = (float)args[8];
        bool hasMoveAxis = (bool)args[9];

        return this.Shoot(boneIndex, attackId, radius, speed, resourcePath, position, runBulletAI, shootRange, bulletLifeTime, hasMoveAxis);
    }

    private void PlaySkillBarrier()
    {
        this.PlayEffect((int)Monster.Effect.SkillBarrier, this.statusTransform, Vector3.zero);
    }

    public override void OnIdleStart()
    {
        base.OnIdleStart();
        // During idle the animation keeps playing even when off screen; OnIdleEnd switches back to
        // renderer-based culling.
        this.animation.cullingType = AnimationCullingType.AlwaysAnimate;
    }

    public override void OnIdleEnd()
    {
        base.OnIdleEnd();
        this.animation.cullingType = AnimationCullingType.BasedOnRenderers;
    }

    public override void ShowHpBar(float time)
    {
        if (!this.IsVisible)
        {
            return;
        }
        base.ShowHpBar(time);
    }
}
