/*
 * Gives this monster two attack modes, normal and bomb, and copies the current mode into the AI's
 * "AttackMode" integer parameter. CreateDamageData settles each hit in order. A hit that passes
 * m_qualifiedChecker deals damage equal to the current Hp. A hit during enemy skill 4 is
 * nullified. A guardable hit during enemy skill 3 is guarded. Any other hit has a 30% chance to
 * request bomb mode. ModeChange pushes a MonsterStateModeChange, and OnModeChange then stores the
 * new mode, turns on forced attack in bomb mode and syncs the AI. Ending skill 10031104 kills the
 * monster.
 */
using System;
using UnityEngine;
using AISystem;

/// <summary>
/// モブモードで起爆状態
/// </summary>
public class Monster_0031 : LowMonster
{
	/// <summary>
	/// These values are written as plain ints into the AI parameter, so the AI graph must use 0 for
	/// normal and 1 for bomb.
	/// </summary>
	private enum AttackModeRefer
	{
		NORMAL	= 0,
		BOM		= 1
	}

	/// <summary>
	/// Stays null until the AI runtime controller exists; Start tries to fetch it, and Update
	/// retries every frame after that.
	/// </summary>
	private IntParameter attackModeParameter	= null;
	private int attackMode						= (int)AttackModeRefer.NORMAL;
	//条件判定
	private ConditionalChecker m_qualifiedChecker = null;	//有効な攻撃条件チェッカー
	/// <summary>
	/// Percent out of 100; it is compared with a roll from 0 to 99 in CreateDamageData.
	/// </summary>
	private int bombModeRate = 30;
	protected override void Awake()
	{
		base.Awake();
	}
	protected override void Start()
	{
		base.Start();
		EnemyAIController enemyer = controller as EnemyAIController;
		// The AI runtime may not be ready at Start; when it isn't, the lookup is left to Update.
		if(null != enemyer && null != enemyer.aiRuntimeController)
		{
			attackModeParameter = enemyer.aiRuntimeController.controller.GetParameter("AttackMode") as IntParameter;
			if(null != attackModeParameter)
			{
				attackModeParameter.Value = attackMode;
			}
		}

		// Applies the starting mode directly, without a mode-change state, so the mode flags and
		// AI value are set from the first frame.
		OnModeChange(attackMode);

		// Built from the stage's enemy parameters; CreateDamageData uses it to pick out hits that
		// deal full-Hp damage.
		m_qualifiedChecker = new ConditionalChecker(stageEnemyData.param);
	}

	protected override void Update()
	{
		base.Update();
		// This block runs only while the parameter is missing. If the runtime exists but has no
		// "AttackMode" parameter, the hit-mode and idle reset below repeat every frame.
		if(null == attackModeParameter)
		{
			EnemyAIController enemyer = controller as EnemyAIController;
			if(null != enemyer && null != enemyer.aiRuntimeController)
			{
				attackModeParameter = enemyer.aiRuntimeController.controller.GetParameter("AttackMode") as IntParameter;
				if(null != attackModeParameter)
				{
					attackModeParameter.Value = attackMode;
				}
				//画像原点を修正
				SetHitMode(true);
				Idle(false);
			}
		}
	}

	public override void Death(int skillId, StageObject attacker)
	{
		base.Death(skillId, attacker);
	}
	//爆死
	public void Dead()
	{
		// Calls the base class's parameterless Death, not the override above that takes a skill id
		// and an attacker.
		base.Death();
	}
	//モード切り替え
	public void ModeChange(int modeParam)
	{
		// Ignores requests while a mode change is already running, so repeated hits that roll bomb
		// mode don't stack change states.
		if (StateContext.CurrentState is MonsterStateModeChange) return;
		string actionName = string.Empty;

		// A change starts only for a different mode; the state gets the new mode, an empty action
		// name and 0.
		if(attackMode != modeParam)
		{
			var state = new MonsterStateModeChange(this);
			state.Setup(modeParam, actionName, 0);
			StateContext.SetState(state, true);
		}
	}
	//モードチェンジ終了
	public override void OnModeChange (int id)
	{
		// Called at the end of a mode change and once from Start; it stores the mode that later
		// picks idle motions and guards repeat requests.
		attackMode = id;
		//攻撃時を自爆モードに
		if (id == (int)AttackModeRefer.BOM)
		{
			// This method only ever sets the flag to true; nothing here sets it back.
			IsForceAttackMode = true;
		}
		//ステートモードの数値セット
		if(null != attackModeParameter)
		{
			attackModeParameter.Value = attackMode;
		}
	}

    public override void OnActionEnd(ActionSkillTable.Data skill)
    {
        base.OnActionEnd(skill);

        if ( skill == null ) return;

        switch(skill.skillId)
        {
        case 10031104://爆死
            // Ending this skill kills the monster through the parameterless Death.
            Death();
            break;
        }
    }
	//以下アニメーション制御
	/// <summary>
	/// 待機モーション再生
	/// </summary>
	public override void PlayMotionIdle()
	{
		// Idle uses motion 0 in normal mode and motion 5 in bomb mode.
		currentAnimationName = GetMotionName(attackMode == (int)AttackModeRefer.NORMAL ? 0 : 5);
		Motion.CrossFade( animation, currentAnimationName, -1 );
	}
	/// <summary>
	/// 歩行モーション再生
	/// </summary>
    public override void PlayMotionWalk()
	{
		currentAnimationName = GetMotionName( 1 );
		Motion.CrossFade( animation, currentAnimationName, -1 );
	}
	/// <summary>
	/// 走行モーション再生
	/// </summary>
	public override void PlayMotionRun()
	{
		currentAnimationName = GetMotionName( 1 );
		Motion.CrossFade( animation, currentAnimationName, -1 );
	}
	/// <summary>
	/// ダメージモーション再生
	/// </summary>
	public override void PlayMotionDamage()
	{
		currentAnimationName = GetMotionName(attackMode == (int)AttackModeRefer.NORMAL ? 2 : 2);
		animation.CrossFade( currentAnimationName );
	}
	/// <summary>
	/// 気絶待機モーション再生
	/// </summary>
	public override void PlayMotionIdleStun()
	{
		currentAnimationName = GetMotionName( 3 );
		Motion.CrossFade( animation, currentAnimationName, -1 );
	}
	/// <summary>
	/// 死亡モーション再生
	/// </summary>
	public override void PlayMotionDie()
	{
		currentAnimationName = GetMotionName( 4 );
		Motion.CrossFade( animation, currentAnimationName, -1 );
	}

	public override void PlayMotionGuard()
	{
		// Runs the base damage motion first, then plays clip 7 at once with Play instead of a
		// cross-fade.
		base.PlayMotionDamage ();
		currentAnimationName = GetMotionName(7);
		animation.Play(currentAnimationName);
	}
	public override void Guard()
	{
		base.Guard ();
	}

	public override void OnGuardEnd()
	{
		base.OnGuardEnd ();
	}



	protected override DamageData CreateDamageData( GameObject hitObj, AttackCollision ac, bool isBackAttack )
	{
		// A qualifying attack does damage equal to the current Hp, so a monster with 120 Hp takes
		// 120 and all its HP is removed.
		if (m_qualifiedChecker.IsValidAttackable(ac))
		{
			var damage = base.CreateDamageData(hitObj, ac, isBackAttack);
			damage.DamageValue = Hp;
			return damage;
		}

		//アクション回避
		if (IsActingAction() && GetEnemySkillId( 4 ) == GetCurrentSkillId()) {
			DamageData res = new DamageData();
			res.IsGuard = true;
			res.DamageValue = 0;
			res.ElementDamageValue = 0;
			return res;
		}

		//チェック
		var data = base.CreateDamageData( hitObj, ac, isBackAttack );
		// The guard replaces the base data with zero damage only when GuardDamageCheck passes and
		// enemy skill 3 is the current skill.
		if ( GuardDamageCheck(data) && GetEnemySkillId( 3 ) == GetCurrentSkillId() ) {
			data = new DamageData();
			data.IsGuard = true;
			data.DamageValue = 0;
			data.ElementDamageValue = 0;
			Guard();
		} else {
			//自爆モードチェック
			int notGuardRate = UnityEngine.Random.Range(0, 100);
			if(notGuardRate < bombModeRate)
			{
				ModeChange((int)AttackModeRefer.BOM);
			}
		}

		return data;
	}


	// ガード判定.
	public bool GuardDamageCheck(DamageData damage)
	{
		bool result = false;

		// A hit can be guarded only if it is a projectile, is not an action skill, and is not a
		// skill that ignores weapon type.
		if ( damage.IsProjectileWeapon && !IsActionSkill( damage.SkillId ) && !IsIgnoreWeoponTypeSkill( damage.SkillId ) ) {
			// ダメージを受けて怯まない状態
			if ( StateContext.CurrentState is CharacterStateIdle
				|| StateContext.CurrentState is CharacterStateMoveToTarget
				|| StateContext.CurrentState is CharacterStateMoveToPos
				|| StateContext.CurrentState is MonsterStateCautionIdle
				|| StateContext.CurrentState is CharacterStateGuard
				|| StateContext.CurrentState is CharacterStateAction )
			{
				// The attacker must be a Character holding a Rod or a Bow, and the hit must come
				// from the front.
				Character c = damage.Attacker as Character;
				if ( null != c && c.EquipWeapon != null ) {
					if ( c.EquipWeapon.type == Refer.WeaponType.Rod
						|| c.EquipWeapon.type == Refer.WeaponType.Bow) {
						if ( !damage.IsBackAttack ) {
							//被ヒットを受け付けない状態以外はノックバック
							result = true;
						}
					}
				}
			}
		}

		//バインド状態であれば通常をガードさせない
		if(IsBindStatus()) result = false;
		//クリティカルヒットであればガードさせない
		if (damage.IsCritical && GlobalDataManager.I.m_Player.info.isNewHitSpecification) result = false;
		
		// A bound monster never guards, and critical hits aren't guarded when the player's new hit
		// rules are on, whatever the checks above decided.
		return result;
	}
}
