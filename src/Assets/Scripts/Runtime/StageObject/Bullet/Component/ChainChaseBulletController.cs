/*
 * A homing bullet that yaws toward a chosen target on the horizontal plane, or back toward its
 * shooter when it has none. It re-applies its attack every damageInterval seconds by briefly
 * disabling its collider. Attack hit data tunes it: num1 sets the turn speed toward the shooter,
 * and a non-positive value enables a stop mode that nearly halts the bullet within one unit of the
 * target. num2 sets the interval, and rate and rateHitEffect can enable SP recovery when an
 * action-skill bullet damages a monster.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 3点バーストで各味方の攻撃誘導チャージにより
/// 角度付けの処理が無効になる部分を描画を省いて再実装
/// </summary>
public class ChainChaseBulletController : BulletController
{
    private const float       CHANGE_ROTATE_SPEED_INTERVAL     = 1.0f;
    private const float       CHANGE_ROTATE_SPEED_VALUE        = 1.5f;
    /// <summary>
    /// Capsule radius comes from the box width: a box 2 wide gives a radius of 1.414.
    /// </summary>
    private const float       BOX_LENGHT_TO_CAPSULE_RADIUS_MAGNIFI = 0.707f;
    /// <summary>
    /// Hit-data rate codes: 60 selects fixed SP recovery and 61 selects percentage recovery.
    /// </summary>
    private const int         judgeRateType                    = 60;

    protected float           rotateSpeedRate        = 0.5f;
    protected float           shooterChaseAngleLimit = 3.0f;
    protected float           shooterChaseAngleSpeed = 3.0f;
    protected float           damageInterval         = 1.0f;
    protected float           changeRotateSpeedIntervalTime;
    protected float           damageIntervalStartTime;

    private StageObject _target;
    /// <summary>
    /// Speed saved while stop mode holds the bullet; -1 means nothing is saved.
    /// </summary>
    private float       tmpSpeed = -1.0f;
    private GameObject  invalidRotationObjectParent;
    private Transform[] invalidRotationObjects;

    private SpRecoveryType recoveryType  = SpRecoveryType.None;
    private bool           isActionSkillBullet;
    private int            spRecoveryValue;

    // ハンターのEXスキルは停止モードが付加されている
    private bool IsStopHitMode
    {
        get; set;
    }

    /// <summary>
    /// True only for the two recovery codes, 60 and 61, which are also the fix and rate enum
    /// values.
    /// </summary>
    public bool IsUseSpRecoveryMode(int type) {
        return ((int)type == (int)judgeRateType || (int)type == (int)judgeRateType + 1);
    }

    public enum SpRecoveryType
    {
        None  = 0,
        fix   = judgeRateType,
        rate  = judgeRateType + 1
    }

    //--------------------------------  Main  --------------------------------
    protected override void Start()
    {
        // Runs before base.Start so the capsule is already on the object when base setup runs.
        this.ExchangeColliderBoxToCapsule();

        base.Start();

        RemoveBulletCount();

        // Transforms under an optional InvalidRotation child are held at world-zero rotation in
        // LateUpdate.
        Transform invalidrotation = myTransform.FindChild("InvalidRotation");
        if (invalidrotation != null)
        {
            invalidRotationObjectParent = invalidrotation.gameObject;
            invalidRotationObjects      = invalidRotationObjectParent.GetComponentsInChildren<Transform>();
        }

        this.ClearTarget();

        this.changeRotateSpeedIntervalTime = 0.0f;

        // 誘導の挙動はバースト時以降に行う
        this.isBurstedMove = true;

        // Example: num1 300 gives a turn speed of 3, while num1 -300 gives -3, which enables stop
        // mode and flips the speed to 3. num1 0 also enables stop mode.
        this.shooterChaseAngleSpeed = this.attackCollision.hit.num1 * 0.01f;
        if ( this.shooterChaseAngleSpeed <= 0.0000001f ) { this.IsStopHitMode = true; this.shooterChaseAngleSpeed = -this.shooterChaseAngleSpeed; }

        // A num2 of -1 keeps the default one-second interval; 50 gives 0.5 s.
        if ( this.attackCollision.hit.num2 != -1)
        {
            this.damageInterval = this.attackCollision.hit.num2 * 0.01f;
        }
        this.damageIntervalStartTime = Time.time;

        this.SpRecoveryExtensionSetup();
    }

    private void SpRecoveryExtensionSetup() {
        // Recovery stays off (type None) unless rate is one of the two codes; rateHitEffect is
        // then the fixed amount or the percentage.
        if( this.IsUseSpRecoveryMode(attackCollision.hit.rate) ) {
            this.recoveryType       = (SpRecoveryType)attackCollision.hit.rate;
            this.spRecoveryValue    = attackCollision.hit.rateHitEffect;
            this.isActionSkillBullet = InGameUtility.IsActionSkill( attackCollision.skillId );
        }
    }

    private void ExchangeColliderBoxToCapsule() {
        BoxCollider boxCollider = myTransform.gameObject.GetComponent<BoxCollider>();
        if (boxCollider == null)
        {
            return;
        }

        CapsuleCollider capsuleCollider = myTransform.gameObject.AddComponent<CapsuleCollider>();
        capsuleCollider.radius      = boxCollider.size.x * BOX_LENGHT_TO_CAPSULE_RADIUS_MAGNIFI;
        capsuleCollider.height      = boxCollider.size.y;
        capsuleCollider.center      = boxCollider.center;
        capsuleCollider.isTrigger   = true;

        // Unity's Destroy removes the box at the end of the frame, not immediately.
        Destroy(boxCollider);
    }

    protected virtual void RemoveBulletCount()
    {
        this.RemoveBulletCounter<ChainChaseBulletController>(attackCollision.hit.num0);
    }

    protected virtual bool IsReturnPlayer()
    {
        return false;
    }

    protected override void Update()
    {
        base.Update();

        // Removal is requested with zero delay, but the rest of this frame's update still runs.
        if( this.shooter.IsDead() || !this.shooter.isActiveAndEnabled ) {
            this.RemoveBullet( 0.0f );
        }

        // Order matters: a dead, zero-HP or CharacterIgnore target is cleared first, so a new one
        // can be chosen in the same frame before moving.
        if ( IsInvalidTarget() )
        {
            ClearTarget();
        }

        if ( !IsTargetExist() )
        {
            SetupTarget();
        }

        UpdateMove();
    }

    protected virtual bool IsInvalidTarget()
    {
        if (null != _target)
        {
            if (_target.IsDead() || _target.Hp == 0 || _target.gameObject.layer == LayerMask.NameToLayer("CharacterIgnore"))
            {
                return true;
            }
        }

        return false;
    }

    protected virtual void ClearTarget()
    {
        _target = null;
    }

    protected virtual bool IsTargetExist()
    {
        return (null != _target);
    }

    protected virtual void SetupTarget()
    {
        _target = ChoiceTarget();
    }

    protected virtual bool IsTargetCollider(Collider colliHitOther)
    {
        if (_target != null && _target.gameObject == colliHitOther.gameObject)
        {
            return true;
        }

        return false;
    }

    protected virtual Vector3 GetTargetPosition()
    {
        return _target.myTransform.position;
    }


    protected virtual Vector3 GetTargetWeakPointPosition()
    {
        return _target.GetWeakPointTransform().position;
    }

    protected virtual bool IsTargetDead()
    {
        return _target.IsDead();
    }

    protected override void LateUpdate()
    {
        base.LateUpdate();

        if (null != myTransform && invalidRotationObjectParent != null)
        {
            // GetComponentsInChildren includes the parent itself, and running after
            // base.LateUpdate lets this world rotation override any rotation set earlier in the
            // frame.
            for( int i = 0, count = invalidRotationObjects.Length; i < count; ++i )
            {
                invalidRotationObjects[i].rotation = Quaternion.Euler(0, 0, 0);
            }
            invalidRotationObjectParent.transform.rotation = Quaternion.Euler(0, 0, 0);
        }
    }

    private void UpdateSpeed(float sqrMagnitude)
    {
        // Within one unit horizontally (squared distance below 1), the speed is saved and replaced
        // by a tiny positive value, so the bullet nearly halts but still turns. Once it is one
        // unit or more away again, the saved speed comes back.
        if (sqrMagnitude < 1.0f)
        {
            if (this.tmpSpeed < 0)
            {
                this.tmpSpeed = this.Speed;
                this.Speed    = 0.0000001f;

                if (!this.rigidbody.isKinematic)
                {
                    this.rigidbody.velocity = Vector3.zero;
                }
            }
        }
        else
        {
            if (0 < this.tmpSpeed)
            {
                this.Speed      = this.tmpSpeed;
                this.tmpSpeed   = -1.0f;
            }
        }
    }

    protected virtual void UpdateMove()
    {
        float deltaTime = Singleton<TimeManager>.I.DeltaTime3D;
        // With no target, or when a subclass asks to return, the bullet yaws toward the shooter at
        // its own height.
        if (!IsTargetExist() || IsReturnPlayer())
        {
            // 主人の方に向かう時の処理
            Vector3 shooterPos = this.shooter.myTransform.position;
            {
                Vector3 myPos = this.myTransform.position;
                shooterPos.y = myPos.y;
            }

            Vector3 toShooterVec = shooterPos - this.myTransform.position;
            toShooterVec.y = 0.0f;
            
            if ( 0 < this.speed )
            {
                Quaternion destQ = Util.LookRotation(toShooterVec);
                float angle = Mathf.Abs(Vector3.Angle(this.myTransform.forward, toShooterVec));

                // Turning happens only beyond shooterChaseAngleLimit degrees (3 by default), with
                // a Lerp factor of deltaTime times the turn speed.
                if (this.shooterChaseAngleLimit < angle )
                {
                    this.myTransform.rotation = Quaternion.Lerp(this.myTransform.rotation, destQ, deltaTime * this.shooterChaseAngleSpeed);
                }
            }

        }
        else
        {
            Vector3 targetPosition = GetTargetWeakPointPosition();
            targetPosition.y = this.myTransform.position.y;
            Vector3 toTargetVec = targetPosition - this.myTransform.position;
            toTargetVec.y = 0.0f;

            // 停止モードがtrue && 距離が一定距離まで近づいた
            if ( this.IsStopHitMode ) { this.UpdateSpeed( toTargetVec.sqrMagnitude ); }

            if (0 < this.Speed)
            {
                Quaternion destQ = Util.LookRotation(toTargetVec);
                float      incrementRotateRate = 0;

                // The turn rate rises after one continuous second on a living target: with Speed
                // 10 and deltaTime 0.02, the Lerp factor grows from 0.1 (rate 0.5) to 0.4 (rate
                // 0.5 + 1.5).
                if (IsTargetExist() && !IsTargetDead())
                {
                    this.changeRotateSpeedIntervalTime += deltaTime;
                    if (this.changeRotateSpeedIntervalTime >= CHANGE_ROTATE_SPEED_INTERVAL)
                    {
                        incrementRotateRate = CHANGE_ROTATE_SPEED_VALUE;
                    }
                }
                else
                {
                    this.changeRotateSpeedIntervalTime = 0.0f;
                }

                float rotateSpeed = this.Speed * (this.rotateSpeedRate + incrementRotateRate);
                this.myTransform.rotation = Quaternion.Lerp(this.myTransform.rotation, destQ, rotateSpeed * deltaTime);
            }

            // Periodic re-hit: each time damageInterval seconds pass since the last contact or
            // re-hit, the collider is toggled.
            if (Time.time - this.damageIntervalStartTime >= this.damageInterval)
            {
                this.ApplyCollistion(this.attackCollision);
                this.damageIntervalStartTime = Time.time;
            }
        }
    }

    protected override void OnHit(Collider colliHitOther)
    {
        // Null contacts are ignored; this override neither bursts nor removes the bullet.
        if (null == colliHitOther || null == colliHitOther.gameObject)
        {
            return;
        }

        if (colliHitOther.gameObject.layer == LayerMask.NameToLayer("Monster"))
        {
            // Touching any monster restarts the one-second count before faster turning.
            this.changeRotateSpeedIntervalTime = 0.0f;
        }

        // Touching the target restarts the re-hit timer, so the periodic hit waits a full interval
        // after contact.
        if ( IsTargetExist() && IsTargetCollider(colliHitOther) )
        {
            this.damageIntervalStartTime = Time.time;
        }
    }

    protected override void OnTriggerExitImpl(Collider colliHitOther)
    {
        // Leaving the target also restarts the re-hit timer.
        if ( IsTargetCollider(colliHitOther) )
        {
            this.damageIntervalStartTime = Time.time;
        }
    }

    protected virtual void ApplyCollistion( AttackCollision ac )
    {
        // The collider stays off until the end of the frame and then comes back on, so contacts
        // with overlapping colliders can be detected again.
        this.collider.enabled = false;
        StartCoroutine(enableCollider());
    }

    // コルーチンで回避のために呼ぶ
    private IEnumerator enableCollider()
    {
        yield return new WaitForEndOfFrame();

        this.collider.enabled = true;
    }

    // 敵にヒットした後のspRecovery処理
    public override void AddLevelupParameter(StageObject other, DamageData damage)
    {
        // Recovery needs positive damage dealt by this very bullet to an object on the Monster
        // layer.
        if( other == null ) { return; }
        if( other.gameObject.layer != LayerMask.NameToLayer("Monster")) { return; }
        if ( damage.DamageValue <= 0) { return; }
        if ( damage.bulletComponent != this) { return; }

        this.SpRecoveryFunc();
    }

    private void SpRecoveryFunc() {
        // Requires both an action-skill bullet and a recovery type set in
        // SpRecoveryExtensionSetup.
        if ( isActionSkillBullet == false || (int)this.recoveryType == (int)SpRecoveryType.None) {
            return;
        }
        if ( this.shooter == null ) { return; }

        // SP回復処理
        Player player  = this.shooter as Player;
        int spHealValue = 0;
        switch (this.recoveryType) {
        case SpRecoveryType.fix:    spHealValue = this.spRecoveryValue; break;
        case SpRecoveryType.rate:
            // Rate mode heals a percentage of max SP with a minimum of 1: MaxSp 1000 and value 3
            // give 30.
            spHealValue = Util.Ftoi((int)player.MaxSp * (float)this.spRecoveryValue / 100);
            if (spHealValue == 0) {
                spHealValue = 1;
            }
            break;
        }

        SpHealData spHealData = new SpHealData(spHealValue, true, Refer.AttackTarget.Myself, player);
        player.SpHeal(spHealData, false, true, forceEvaluate: false);
    }
}
