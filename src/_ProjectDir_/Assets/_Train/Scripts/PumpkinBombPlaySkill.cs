/*
 * A pumpkin bomb that makes a player play a skill, whose ID is the hit data's num0, in place of
 * applying damage. It keeps the parent's timed collider and burst-range sweep. Start takes the
 * placement cap from weaponData.hitCount, at least 1, and the disable time from num1 in hundredths
 * of a second, falling back to player info. IsValidCollision adds checks for a user-controlled,
 * non-helper Player in a damageable state while the stage is Playing. Hit stops the player's
 * charge and input, idles them, plays the skill once and destroys the bomb. OnDestroy shows the
 * burst effect only when no skill ran.
 */
using UnityEngine;


// ■スキルを実行するかぼちゃ爆弾
public class PumpkinBombPlaySkill : PumpkinBombHeal
{
    /// <summary>
    /// Kept from setup; GetSkillId and GetDisableTime read it.
    /// </summary>
    protected AttackTable.HitData hitData;
    /// <summary>
    /// Captured once in Start, so the burst effect appears where the bomb stood then.
    /// </summary>
    private Vector3 erasePosition;  // 消滅位置を保存しておく

    /// <summary>
    /// Set by Hit before the bomb is destroyed; blocks a second Hit and suppresses the burst effect
    /// in OnDestroy.
    /// </summary>
    protected bool execSkill;


	public PumpkinBombPlaySkill()
	{
	}

    public override void SetupBulletController( StageObject shooter, float speed, int nowAttackValue, AttackTable.HitData hitData, float distanceDamageRate = 0.0f, float choiceRadius = 10.0f )
    {
        base.SetupBulletController( shooter, speed, nowAttackValue, hitData, distanceDamageRate, choiceRadius );
        this.hitData = hitData;
    }

    /// <summary>
    /// Does not call the parent Start, so no animator lookup, puppet tint or initial collider
    /// disable happens here; UpdateEnableHit handles the collider on its first run.
    /// </summary>
    protected override void Start()
    {
        // パンプキンボムの配置数
        if( null != weaponData ) {
            eto = weaponData.hitCount;
        }
        // Example: a hitCount of 0 still gives a cap of 1.
        eto = Mathf.Max( eto, 1 );
        // Virtual so each subclass counts bombs of its own type.
        CheckBulletNum();

        disableTime = GetDisableTime();
        erasePosition = myTransform.position;
        execSkill = false;
    }

    protected virtual int CheckBulletNum()
    {
        return CheckBulletCount<PumpkinBombPlaySkill>();
    }

    protected override bool IsValidCollision( Collider collider )
    {
        // Parent checks (StageObject, layer, puppet, born state, Friend) come first.
        if( !base.IsValidCollision(collider) ) {
            return false;
        }

        Character chara = collider.GetComponent<Character>();
        if( null == chara ) {
            return false;
        }
        if( Singleton<CharacterManager>.I.IsHelper(chara) ) {
            return false;
        }
        UserController controller = chara.controller as UserController;
        if( controller == null ) {
            return false;
        }

        Player player = chara as Player;
        if( !CheckPlayerStatus(player) ) {
            return false;
        }

        // The Playing-state check is skipped when no StageManager exists.
        if( Singleton<StageManager>.IsValid() ) {
            if( Singleton<StageManager>.I.StateContext.CurrentState.GetID() != (int)StageManager.StateID.Playing ) {
                return false;
            }
        }

        return true;
    }
    /// <summary>
    /// False for null, a player already in a skill, the capsule, hot-spring, ballista or dead
    /// states, or a state that refuses damage. A player without a state context passes.
    /// </summary>
    protected bool CheckPlayerStatus( Player player )
    {
        if( null == player ) {
            return false;
        }
        if( IsSkillPlaying(player) ) {
            return false;
        }

        if( null != player.StateContext && null != player.StateContext.CurrentState ) {
            Character.StateID stateId = (Character.StateID)player.StateContext.CurrentState.GetID();
            switch( stateId ) {
            case Character.StateID.InCapsule:
            case Character.StateID.InHotSprings:
            case Character.StateID.OnMountableBallista:
            case Character.StateID.Dead:
                return false;
            }
            CharacterState state = player.StateContext.CurrentState as CharacterState;
            if( null != state && !state.IsEnableDamage() ) {
                return false;
            }
        }
        return true;
    }
    protected virtual bool IsSkillPlaying( Player player )
    {
        return player.IsSkillPlaying;
    }

    // ■衝突
    protected override void OnHit( Collider colliHitOther )
    {
        // In coop a null collider goes to CoopModeHitProcess in place of the parent hit; outside
        // coop it reaches the parent OnHit.
        if( Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop ) {
            if( null == colliHitOther ) {
                CoopModeHitProcess();
                return;
            }
        }
        base.OnHit( colliHitOther );
    }
    protected virtual void CoopModeHitProcess()
    {
        Destroy( gameObject );
    }
    protected override void Hit( Character character )
    {
        // A second Hit before destruction does nothing.
        if( execSkill ) {
            return;
        }

        Player player = character as Player;
        if( null == player ) {
            return;
        }

        UserController cont = player.controller as UserController;
        if( null != cont ) {
            cont.ResetCharge( false );
            cont.InvalidatePunicon();
        }
        player.Idle();

        player.PlaySkill( GetSkillId(), CharacterStateAction.SKILL_TYPE.NONE, false, true );

        execSkill = true;

        // Destroyed after execSkill is set so OnDestroy skips the burst effect.
        GameObject.Destroy( gameObject );
    }

    protected int GetSkillId()
    {
        return hitData.num0;
    }
    protected virtual float GetDisableTime()
    {
        // Example: num1 150 gives 1.5 seconds; num1 0 or null hitData uses the player info value.
        if( null != hitData && 0 < hitData.num1 ) {
            return (float)hitData.num1 / 100.0f;
        } else {
            return Singleton<GlobalDataManager>.I.m_Player.info.pumpkinBombHealDisableTime;
        }
    }

    protected override void OnDestroy()
    {
        // The effect needs no skill run, a set effect ID, no low-memory mode and no low multi mode
        // for the shooter.
        if( !execSkill
            && weaponData.burstEffectId != -1
            && !Singleton<GlobalDataManager>.I.m_Config.isLowMemoryMode
            && !Singleton<InGameManager>.I.IsLowMultiMode(shooter)
        ) {
            Singleton<EffectManager>.I.Create( weaponData.burstEffectId, erasePosition, Quaternion.identity );
        }
        base.OnDestroy();
    }
}
