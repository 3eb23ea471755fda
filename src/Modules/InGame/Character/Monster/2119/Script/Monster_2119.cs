/*
 * A boss with a walk mode and a fly mode, a hit-count down mechanic, player catching and a
 * buff-stealing attack. The mode parameter selects motions: in any non-walk mode, the idle, walk,
 * damage and stun motions come from a four-entry list built in Start, with the base motions as
 * fallback. SetDownModeParam arms the down mechanic with a hit count and target skill ids.
 * ReceiveDamage counts matching hits while flying and sets the down flag once enough land.
 * BuffAbsorbStart strips matching statuses from the current target and stores copies, and a later
 * BuffAbsorb applies them to the boss and clears the store.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;


public class Monster_2119 : BossMonster
{
	private enum MonsterAction
	{
		Catch = 4,
		AbsorbBuff = 8,
	}

	private enum ModeType
	{
		Walk = 0,
		Fly = 1,
	}

	private const string PARAMETERKEY_ISDOWN = "ParameterKey_IsDown";
	private const string PARAMETER_KEY_CATCH = "ParameterKey_IsCatch";
    private const string PARAMETER_KEY_MODE = "ParameterKey_Mode";

    private readonly StatusAilments.StatusAilmentsType[] NOT_BLOCK_TYPE = new StatusAilments.StatusAilmentsType[] { StatusAilments.StatusAilmentsType.Faint };

    /// <summary>
    /// Attack data for the AbsorbBuff action, read in Start; its hit entries name the status
    /// effects that can be absorbed.
    /// </summary>
    private AttackTable.Data m_attackDataAbsorbBuffData = null;
	/// <summary>
	/// Copies of the statuses stripped by BuffAbsorbStart, waiting for BuffAbsorb; null when
	/// nothing is pending.
	/// </summary>
	private List<AttackTable.HitData> m_absorbBuffHitDataList = null;

	/// <summary>
	/// Skill ids whose hits count toward the down, set by SetDownModeParam.
	/// </summary>
	private List<int> m_targetSkillIdList = new List<int>();
	/// <summary>
	/// Hits needed to go down; the running count beside it is cleared only by ResetHitCount.
	/// </summary>
	private int m_needHitNum = 0;
	private int m_hitNum = 0;

	/// <summary>
	/// Fly-mode replacements for default motions, indexed by DefaultMotionId value and filled in
	/// Start.
	/// </summary>
	private string[] m_flyModeAnimationList = null;

	/// <summary>
	/// Returned by ForceExecActionObjectName; entries such as SetDownModeParam, BuffAbsorbStart and
	/// BuffAbsorb match method names in this class.
	/// </summary>
	private string[] execActionObjectName = new string[] {
		"SetHitMode",
		"SetDownModeParam",
		"ModeChange",
		"BuffAbsorbStart",
		"BuffAbsorb",
		"CheckPlayerCatch",
        "ResetHitCount",
        "DownModeChange",
        "SetupDefenceDataParamOrdering",
        "SetDefenceDataParamCurrentKey",
        "ResetAddStatusGainBlock",
        "ReleaseAllCatchCharacter"
    };


	// 死亡直前切り替えモーション
	private string[] GetChangeMotionList()
	{
		// Uses motion-list slots 7 to 10, so entry i of the result is slot 7 plus i.
		return new string[]{
			GetMotionNameWithMotionList(7),
			GetMotionNameWithMotionList(8),
			GetMotionNameWithMotionList(9),
			GetMotionNameWithMotionList(10)
		};
	}

    // 速度変化
    public override string[] GetSpeedUpMotionNameList()
    {
        return new string[]{
			GetMotionNameWithMotionList(15),
			GetMotionNameWithMotionList(16),
			GetMotionNameWithMotionList(17),
			GetMotionNameWithMotionList(18),
			GetMotionNameWithMotionList(19),
			GetMotionNameWithMotionList(20)
        };
    }

    private bool IsInvaliedActionEnd( int id )
	{
		return id == GetEnemySkillId((int)MonsterAction.Catch );
	}

	private bool IsWalkModeType()
	{
		// Any mode value other than Walk, not only Fly, takes the replacement motions.
		return this.GetParameter<int>(PARAMETER_KEY_MODE) == (int)ModeType.Walk;
	}

	public override string[] ForceExecActionObjectName()
	{
		return this.execActionObjectName;
	}


	private bool PlayChangeMotion( Monster.DefaultMotionId target )
	{
		// Returns false when the list isn't built yet, the id is past its end or the entry is
		// empty, and the caller then plays the base motion. Example: a target value of 2 plays
		// slot 9, and a value of 4 or more falls back.
		if( this.m_flyModeAnimationList == null ){
			return false;
		}

		if(  this.m_flyModeAnimationList.Length <= (int)target ){
			return false;
		}

		if( string.IsNullOrEmpty(this.m_flyModeAnimationList[(int)target]) ){
			return false;
		}

        currentAnimationName = this.m_flyModeAnimationList[(int)target];
		Motion.CrossFade(this.animation, currentAnimationName);

		return true;
	}
	

    public override void PlayMotionIdle()
    {
		if( IsWalkModeType() ){
        	base.PlayMotionIdle();
			return ;
		}

		// In fly mode the replacement is tried first, and the base motion plays only when none
		// exists.
		if( !PlayChangeMotion( DefaultMotionId.Idle ) ){
			base.PlayMotionIdle();
		}
    }

    public override void PlayMotionWalk()
    {
		if( IsWalkModeType() ){
        	base.PlayMotionWalk();
			return ;
		}

		if( !PlayChangeMotion( DefaultMotionId.Walk ) ){
			base.PlayMotionWalk();
		}
    }

	public override void PlayMotionDamage()
    {
		if( IsWalkModeType() ){
        	base.PlayMotionDamage();
			return ;
		}

		if( !PlayChangeMotion( DefaultMotionId.Damage ) ){
			base.PlayMotionDamage();
		}
    }

	public override void PlayMotionIdleStun()
	{
		if( IsWalkModeType() ){
			base.PlayMotionIdleStun();
			return ;
		}
		if( !PlayChangeMotion( DefaultMotionId.IdleStan ) ){
			base.PlayMotionIdleStun();
		}
	}

	public override void PlayMotionDieLoop()
	{
	    // Always plays a fixed clip, whatever the mode.
	    currentAnimationName = "anm_12119004_l";
        Motion.CrossFade(this.animation, currentAnimationName);
	}


	protected override void Start()
	{
		base.Start();

		this.m_flyModeAnimationList = this.GetChangeMotionList();

        int attackIDBuff = GetEnemySkillId( (int)MonsterAction.AbsorbBuff );
        this.m_attackDataAbsorbBuffData = AttackTable.Datas[attackIDBuff];
	}

	public override void SetupBehaviour()
	{
		base.SetupBehaviour();

		behaviourAtkSpeed = CreateBehaviour(MonsterBehaviour.BehaviourType.AtkSpeed) as MonsterBehaviourAtkSpeed;
		behaviourMoveSpeed = CreateBehaviour(MonsterBehaviour.BehaviourType.MoveSpeed) as MonsterBehaviourMoveSpeed;
	}

	public override void ShowExplamationMark()
	{}


    protected override void SetupShadow()
    {
        if( shadows.Count == 0 )
        {
            string[] compRootStr = new string[] { "Root" };
            SearchShadows( compRootStr, myTransform, ref shadows );
        }

        base.SetupShadow( 0.9f, false, false );
    }

    public override void Death()
    {
        // After a complete death the dead state is set directly instead of running base.Death.
        if( this.IsCompleteDead )
        {
            this.StateContext.SetState( new CharacterStateDead( this ), true );
        }
        else
        {
            base.Death();
        }
    }

	private void SetDownModeParam( object[] args )
	{
		// Example: args {3, 101, 0, 205} need 3 hits and target skills 101 and 205; ids of zero or
		// less are dropped. The old list is replaced, but the hit count stays until ResetHitCount.
		if( m_targetSkillIdList.Count > 0 ){
			m_targetSkillIdList.Clear();
		}

		m_needHitNum = (int)args[0];
		for( int i=1; i<args.Length; i++ ){
			int targetSkillId = (int)args[i];
			if( targetSkillId > 0 ){
				m_targetSkillIdList.Add( targetSkillId );
			}
		}
	}

    override protected void ReceiveDamage(DamageData damage, int damageValue, int elementDamageValue)
	{
		// Hits are counted only while a target list is armed, the mode is Fly and the boss is not
		// already down, so counting stops once the down flag is set.
		if( this.m_targetSkillIdList.Count > 0  
			&& this.GetParameter<int>(PARAMETER_KEY_MODE) == (int)ModeType.Fly
			&& !this.GetParameter<bool>(PARAMETERKEY_ISDOWN) ){
            // Only the room owner, or a game without synchronization, counts hits and triggers the
            // down.
            if( !CoopManager.IsSynchronize || Singleton<CoopManager>.I.IsRoomOwner() )
            {
				if( this.m_targetSkillIdList.Contains(damage.SkillId) ){
					this.m_hitNum ++;
				}

				// Checked on every qualifying hit, not only on target hits. With a needed count of
				// 3, the third target hit sets the down flag and sends OnDownAction; a needed
				// count of 0 triggers on the first hit.
				if( this.m_hitNum >= this.m_needHitNum ){
					this.DownModeChange(true);
                    OnMessageTrriger( "OnDownAction" );
				}
			}
		}
        // Base damage handling runs for every hit, down or not.
        base.ReceiveDamage(damage, damageValue, elementDamageValue);        
    }

	private void BuffAbsorbStart(float buffTimer)
	{
		// Needs a Character target and the absorb data from Start; otherwise nothing is stripped.
		if (this.TargetObject == null || this.m_attackDataAbsorbBuffData == null)
		{
			return;
		}

		Character targetObject = this.TargetObject as Character;
		if (targetObject == null)
		{
			return;
		}

		// Each hit entry of the absorb attack names a status effect, and effects the target lacks
		// are skipped.
		m_absorbBuffHitDataList = new List<AttackTable.HitData>();
		for (int i = 0; i < this.m_attackDataAbsorbBuffData.hitDatas.Count; ++i)
		{
			CharacterStatus status = targetObject.GetStatus((Refer.Status)this.m_attackDataAbsorbBuffData.hitDatas[i].effect);
			if (status == null)
			{
				continue;
			}

			// The status's hit data is copied field by field. The status is then ended and removed
			// from the target, so it moves to the boss instead of existing on both.
			AttackTable.HitData newHitData = new AttackTable.HitData();
			newHitData.attackId = status.hit.attackId;
			newHitData.orderId = status.hit.orderId;
			newHitData.knockBack = status.hit.knockBack;
			newHitData.knockBackSpeed = status.hit.knockBackSpeed;
			newHitData.faint = status.hit.faint;
			newHitData.stat = status.hit.stat;
			newHitData.statGain = status.hit.statGain;
			newHitData.statVal1 = status.hit.statVal1;
			newHitData.statVal2 = status.hit.statVal2;
			newHitData.value = status.hit.value;
			newHitData.rate = status.hit.rate;
			newHitData.num0 = status.hit.num0;
			newHitData.num1 = status.hit.num1;
			newHitData.num2 = status.hit.num2;
			newHitData.targetType = status.hit.targetType;
			newHitData.target = status.hit.target;
			newHitData.effect = status.hit.effect;
			newHitData.type = status.hit.type;
			newHitData.placementObjectId = status.hit.placementObjectId;
			newHitData.elem = status.hit.elem;
			newHitData.elemAtk = status.hit.elemAtk;
			newHitData.attribute = status.hit.attribute;

			newHitData.Num1 = buffTimer;

			// Numdata1 にバフ時間を詰めて渡している

			this.m_absorbBuffHitDataList.Add(newHitData);
			status.End();
			targetObject.RemoveStatus(status);
		}

		// The two visual effects are created only when at least one status was taken.
		if (this.m_absorbBuffHitDataList.Count == 0)
		{
			return;
		}

		// 吸収される側
		EffectController absorbedEffect = Singleton<EffectManager>.I.Create(2065, this.TargetObject.myTransform);
		absorbedEffect.Parent = this.TargetObject.myTransform;

		// 吸収する側
		EffectController absorbingEffect = Singleton<EffectManager>.I.Create(2833, myTransform);
		absorbingEffect.Parent = myTransform;
	}

	private void BuffAbsorb()
	{
		// Meant to follow BuffAbsorbStart; the store is cleared afterwards, so a second call
		// applies nothing.
		if ( this.m_absorbBuffHitDataList != null && this.m_absorbBuffHitDataList.Count > 0 )
		{
			for (int i = 0; i < m_absorbBuffHitDataList.Count; ++i)
			{
				SetupBuffStatus(m_absorbBuffHitDataList[i]);
			}
		}

		m_absorbBuffHitDataList = null;
	}

	private CharacterStatus SetupBuffStatus(AttackTable.HitData hitdata)
	{
		Refer.Status status = (Refer.Status)hitdata.effect;

		// A status the boss already has is not applied again. Otherwise a status-only attack box
		// from itself applies the copied hit data through BeHurt. The return value is the status
		// found before this step, so it is null when one was newly applied.
		CharacterStatus buffStatus = GetStatus(status);
		if (buffStatus == null)
		{
			AttackCollision atkColl = AttackCollision.CreateAttackBoxCollision(this, gameObject, hitdata
																		 , Vector3.zero, Vector3.zero,
																		 string.Empty, 1.0f);
			atkColl.attack.IsStatusOnly = true;
			BeHurt(null, atkColl);
		}

		return buffStatus;
	}

	private void MoveToSpawnPoint( int spawnid )
	{
		// A missing spawn point leaves the boss where it is.
		EnemySpawnPoint targetSpawn =  Singleton<StageManager>.I.GetEnemySpawnPoint(spawnid);
		if( targetSpawn == null ){
			return;
		}

		MoveToTargetImmediately_Impl( () =>{
			Vector3 toTarget = targetSpawn.transform.position - myTransform.position;
			// The vertical difference is dropped, so the move stays horizontal.
			toTarget.y = 0;
			return toTarget;
		} );
	}
	
    private void CheckPlayerCatch( int nextSkillId ) // 状態＋掴み判定の後に使う
	{
        if ( catchParams.Count == 0 ){
            return;
        }

		// Only the first catch entry is checked, and the flag is updated even while dead.
		bool isCatch = ( catchParams[0].Characters.Count == 0 ? false : true );
		SetParameterBool(PARAMETER_KEY_CATCH, isCatch);
		
        if(isCatch)
        {
			// 掴んでいる場合は掴みモーションを再生する。
			if( this.IsOriginal || this.IsStandalone ){
            	// Only the original or standalone instance forces the next action.
            	ForcePlayEnemyAction( nextSkillId );
			}
        }
	}

    /// <summary>
    /// 敵の行動終了：状態＋掴み判定の後に使うので気をつける
    /// </summary>
    /// <param name="skill">行動スキル</param>
    public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		// 掴みから戻しの変更
		if( this.GetParameter<bool>(PARAMETER_KEY_CATCH)
		 && IsInvaliedActionEnd( skill.skillId ) )
		{
			// 掴みモーションに入っても追従攻撃中は次の行動を継続する
			return;
		}

		// Skipped while the catch flag is set and the ending skill is the Catch action, so the
		// catch continues.
		base.OnActionEnd( skill );
    }

    
    /// <summary>
    /// 状態異常付与ブロックの設定
    /// </summary>
    private void SetAddStatusGainBlocks()
    {
        if( this.statusAilments == null )
        {
            return;
        }

        this.statusAilments.SetAddHoardingBlocks( NOT_BLOCK_TYPE, false);
    }


    /// <summary>
    /// 状態異常付与ブロックの解除
    /// </summary>
    private void ResetAddStatusGainBlock()
    {
        if( this.statusAilments == null )
        {
            return;
        }

        this.statusAilments.ResetAddHoardingBlocks();
    }


	private void ModeChange( int mode )
	{
		SetParameterInt(PARAMETER_KEY_MODE, mode);
	}

	private void ResetHitCount( )
	{
		this.m_hitNum = 0;
	}

	private void DownModeChange( bool isDown )
	{
		this.SetParameterBool( PARAMETERKEY_ISDOWN, isDown );
	}


}
