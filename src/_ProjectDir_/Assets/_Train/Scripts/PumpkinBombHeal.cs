/*
 * A pumpkin bomb whose hit applies its attack to friendly characters around it. Start sets the
 * placement cap and bullet count, tints the puppet half-transparent and turns the collider off.
 * UpdateEnableHit turns the collider back on only after a countdown has run out and the animator
 * has left the "born" state. IsValidCollision accepts only stage objects that are Friends of the
 * shooter, and skips the StageEvent layer and coop puppets. OnHit runs the base hit and broadcasts
 * a crush packet when syncing. ApplyCollision then passes attackCollision to each valid character
 * within half the burst range, and the attack collider is disabled and its hit data cleared.
 */
using UnityEngine;

// ■回復を行うパンプキンボム
// ・自分、パートナーを対象に回復
// ・生成後はしばらくコライダーを無効にし、一定時間が経ったらコライダー有効に
public class PumpkinBombHeal : PumpkinBomb
{
    /// <summary>
    /// Seconds left before the collider may turn on; set in Start from player info and reduced by
    /// DeltaTime3D in UpdateEnableHit.
    /// </summary>
    protected float disableTime;

	public PumpkinBombHeal()
	{
	}

    /// <summary>
    /// Unless OverridePlacementMax returns true, the cap eto comes from pumpkinBombHealMax. With
    /// the default negative bodyId it counts existing bombs and returns that count; with a bodyId
    /// it adopts it as Id and returns -1 without counting. Both paths set IsCheckBulletCount.
    /// </summary>
    public override int CheckBulletCount( int bodyId = -1 )
    {
        bool overridePlacementMax = OverridePlacementMax();
        if( !overridePlacementMax ) {
            this.eto = Singleton<GlobalDataManager>.I.m_Player.info.pumpkinBombHealMax;
        }

        int count = -1;
        if( bodyId < 0 ) {
            count = this.CheckBulletCount<PumpkinBomb>();
        } else {
            Id = bodyId;
        }
        IsCheckBulletCount = true;
        return count;
    }

    protected override void Start()
    {
        // Skipped when CheckBulletCount was already called before Start, for example with a
        // bodyId.
        if( !IsCheckBulletCount ) {
            CheckBulletCount();
        }
        animator = GetComponentInChildren<Animator>();
        SetupPuppetColor( "_Color", new Color( 1.0f, 1.0f, 1.0f, 0.5f ) );
        collider.enabled = false;
        disableTime = Singleton<GlobalDataManager>.I.m_Player.info.pumpkinBombHealDisableTime;
    }
    protected override void UpdateEnableHit()
    {
        bool enableFlg = true;
        // Example: disableTime 1.0 and DeltaTime3D 0.1 keep the collider off for about ten
        // updates.
        disableTime -= Singleton<TimeManager>.I.DeltaTime3D;
        if( 0.0f < disableTime ) {
            enableFlg = false;
        }
        if( animator != null ) {
            if( animator.GetCurrentAnimatorStateInfo(0).IsName("born") ) {
                enableFlg = false;
            }
        }
        // On the off-to-on switch the rigidbody is woken so a sleeping body resumes contact
        // checks.
        if( enableFlg && !collider.enabled ) {
            rigidbody.WakeUp();
        }
        // Set every update, so replaying the "born" state turns the collider off again.
        collider.enabled = enableFlg;
    }
    protected override bool IsValidCollision( Collider collider )
    {
        StageObject stageObject = collider.GetComponent<StageObject>();
        if( null == stageObject ) {
            return false;
        }
        if( stageObject.gameObject.layer == LayerMask.NameToLayer( "StageEvent" ) ) {
            return false;
        }
        if( Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop
            && stageObject.IsPuppet ) {
            return false;
        }

        if( animator != null ) {
            if( animator.GetCurrentAnimatorStateInfo(0).IsName("born") ) {
                return false;
            }
        }
        // Only a Friend relationship to the shooter passes; every other object is rejected.
        if( shooter.IsMatchedRerationShip(stageObject,Relationship.Type.Friend) ) {
            return true;
        }
        return false;
    }

    protected override void OnHit( Collider colliHitOther )
    {
        // Once burst, further hits are ignored.
        if ( isBursted ) return;
        OnHitImpl( colliHitOther );

        // A null collider skips the broadcast but still reaches ApplyCollision below.
        if( CoopManager.IsSynchronize && null != colliHitOther ) {
            Coop_Model_PumpkinBomCrush param = new Coop_Model_PumpkinBomCrush();
            param.bodyId = Id;
            param.dest_object_id = 1001;
            param.shooterId = Singleton<StageManager>.I.GetStageObjectId( shooter );
            param.bulletId = weaponData.burretId;
            Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_PumpkinBomCrush>( param );
        }

        if( null == attackCollision ) {
            return;
        }
        // Knockback is turned off before applying, and the collider is disabled and hit cleared
        // afterwards, so the same attack data is not applied twice.
        attackCollision.isStatusKnockBack = false;
        ApplyCollision( colliHitOther );
        attackCollision.collider.enabled = false;
        attackCollision.hit = null;
    }

    // ■当たり判定
    private void ApplyCollision( Collider colliHitOther )
    {
        // Returns when the hit data has already been cleared by an earlier OnHit.
        if( null == attackCollision.hit ) {
            return;
        }
        Refer.AttackTarget ts = (Refer.AttackTarget)attackCollision.hit.target;
        // True when the target rule excludes the attacker, in which case the shooter's own
        // character is skipped below.
        bool bMyself = ts == Refer.AttackTarget.AllWithoutMyself
                    || ts == Refer.AttackTarget.FriendWithoutMyself;
        Character hitChara = null != colliHitOther ? colliHitOther.GetComponent<Character>() : null;
        if( Singleton<CharacterManager>.IsValid() ) {
            foreach( Character chara in Singleton<CharacterManager>.I.GetValidCharas() ) {
                if( chara == null ) continue;
                if( bMyself && shooter.gameObject == chara.gameObject ) continue;
                // Example: burstRange 4 gives a search radius of 2 around the bomb.
                if( chara == hitChara || IsInside(chara,weaponData.burstRange/2.0f) ) {
                    Hit( chara );
                }
            }
        }
    }
    /// <summary>
    /// Horizontal circle test: y is dropped and the weak-point radius is added. Example: radius 2,
    /// weak-point radius 0.5 and XZ distance 2.4 give 5.76 &lt; 6.25, which is true. Exact touching
    /// is false.
    /// </summary>
    public bool IsInside( StageObject chara, float radius )
    {
        Vector3 diff = chara.GetWeakPointTransform().position - transform.position;
        diff.y = 0.0f;
        float sumRange = radius + chara.GetWeakPointRadius();
        if( diff.sqrMagnitude < sumRange*sumRange ) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Virtual so subclasses can act on a character in place of BeHurt.
    /// </summary>
    protected virtual void Hit( Character character )
    {
        character.BeHurt( character.GetWeakPointTransform().gameObject, attackCollision );
    }
}
