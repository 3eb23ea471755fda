/*
 * Runs a two-mode monster (mode 0 is near, any other value is far) plus a last-skill death
 * sequence. attackMode is mirrored into the AI controller's AttackMode parameter, which is looked
 * up in Start and again in Update while still null. On the first Death call isLastSkill is set,
 * items drop, and on the original or standalone instance a mode-specific death skill plays instead
 * of dying. While the flag is set, damage and status changes are ignored, and OnActionEnd calls
 * the base Death once one of those death skills finishes. Idle, damage, stun and die motions pick
 * near or far variants from the mode.
 */
using UnityEngine;

/// <summary>
/// 不良隊 ジャック・ザ・リッパー
/// 男版、女版、別キャラクターを混合して使用しています。
/// enemy_group_child_status.jsonのval1カラムで使用しているxxAIプロパティでどちらのAIを使用するか設定しています。
///  xxAI		男版	  女版
///  AI1		男版AI1
///  AI2		男版AI2
///  AI3		          女版AI1
///  AI4		          女版AI2
/// </summary>
public partial class Monster_0045 : LowMonster
{
    /// <summary>
    /// Found by name on the AI controller. It stays null while no controller exists, which keeps
    /// the Update lookup running.
    /// </summary>
    AISystem.IntParameter attackModeParameter;   // 攻撃モードパラメータ

	int attackMode;		// 攻撃モード
    AISystem.BoolParameter isLastSkillParameter;   // 最後のスキルフラグ(ステータス)
    /// <summary>
    /// Set on the first Death call; only the Update branch that re-fetches the parameters clears
    /// it.
    /// </summary>
    bool isLastSkill = false;       // 死亡したら-> 最後のスキルを入れる

	public Monster_0045() : base()
	{
	}

	protected override void Awake ()
	{
		base.Awake ();
	}

	protected override void Start()
	{
		base.Start();
		
		EnemyAIController enemyAi = controller as EnemyAIController;
		if (null != enemyAi && null != enemyAi.aiRuntimeController)
		{
            attackModeParameter = (AISystem.IntParameter)enemyAi.aiRuntimeController.controller.GetParameter("AttackMode");
            if (null != attackModeParameter)
            {
                // Pushes the stored mode so the AI starts in sync. attackMode is 0 unless
                // OnModeChange ran earlier.
                attackModeParameter.Value = attackMode;
            }

            isLastSkillParameter = (AISystem.BoolParameter)enemyAi.aiRuntimeController.controller.GetParameter("IsLastAttack");
            if (null != isLastSkillParameter)
            {
                isLastSkillParameter.Value = isLastSkill;
            }
		}

        OnModeChange(attackMode);
        Idle(false);
	}

	// Update is called once per frame
	protected override void Update ()
	{
		base.Update();

		EnemyAIController enemyAi = controller as EnemyAIController;
		// Runs only while the parameter is still null, for example when the AI controller was not
		// ready at Start. Once the parameter is found, the block is skipped. If AttackMode never
		// exists, it repeats every frame.
		if (null != enemyAi && null != enemyAi.aiRuntimeController && null == attackModeParameter)
		{
            isLastSkill = false;

            attackModeParameter = (AISystem.IntParameter)enemyAi.aiRuntimeController.controller.GetParameter("AttackMode");
            if (null != attackModeParameter)
            {
                attackModeParameter.Value = attackMode;
            }

            isLastSkillParameter = (AISystem.BoolParameter)enemyAi.aiRuntimeController.controller.GetParameter("IsLastAttack");
            if (null != isLastSkillParameter)
            {
                isLastSkillParameter.Value = isLastSkill;
            }

			SetHitMode(true);
			Idle(false);
		}
	}

    // ねらー発見時のセンサー距離を返す。
    // 通常時なら【CharacterMover.getSensorRadius】を継承

    public override float GetSensorRadius()
    {
        float sensor_distance = base.GetSensorRadius();

        // 近距離モードの時は接敵用にセンサーを1.0→2.0倍にしました。
        if (0 == attackMode)
        {
            // For example, a base radius of 5 becomes 10 in near mode.
            sensor_distance *= 2.0f;
        }
        return sensor_distance;
    }

	// ステータス変更.
	public override void Status(StatusData status)
	{
		// 最後のスキル判定.
		if (isLastSkill)
		{
			return;
		}
		
		// 基底クラス処理.
		base.Status(status);
	}
	
	// ダメージ.
	public override int Damage(DamageData damage)
	{
		// 最後のスキル判定.
		if (isLastSkill)
		{
			// Returning 0 while the last skill runs means no HP is taken.
			return 0;
		}
		
		// 基本クラス処理.
		return base.Damage(damage);
	}
    
    // 死亡処理(最終処理).
    public override void Death()
    {
		// 最後のスキル判定.
		if (isLastSkill)
		{
			// 2度通らない.
			return;
		}
    	
        // 最後のスキル処理. ※リザルト進行不可制御付き
		isLastSkill = true;
		
		// ここでアイテム判定.
		DropItems( items.ToArray() );
        // Items drop and the record is made before the original/standalone check, so copies that
        // return early also perform both.
        DeathEnemyRecode();

		// Copies that are neither original nor standalone stop here. Their flag is set, but they
		// play no death skill.
		if (!IsOriginal && !IsStandalone)
		{
			// モード切替はダミー.
			return;
		}
		
		// アイドル状態へ.
		Idle(false);
		
        // 最後のスキル追加.
        if (null != isLastSkillParameter)
        {
            // Lets the AI see that the last attack is under way before the death skill starts.
            isLastSkillParameter.Value = isLastSkill;
        }

		// 攻撃モード判定.
		if ( 0 == attackMode )
		{ 
			// 近距離の時.
			Skill( GetEnemySkillId((int)eEnemySkillType.DeadScreem) );
		}
		else
		{
			// 遠距離の時.
			Skill( GetEnemySkillId((int)eEnemySkillType.DeadStandMotion) );
		}
    }

    // アクションが終了したときに呼ばれる.
	public override void OnActionEnd( ActionSkillTable.Data skill )
	{
		// 基底クラス処理.
		base.OnActionEnd(skill);
		
		// 当たり判定.
		SetHitMode(true);

		// 最後のスキル判定.
		if (isLastSkill)
		{
            // node_ai.json　Conditioner: Condition.IsLastATTACK.オンにしたら
            // Playerから気付かれなくなるので、もうこれにある処理を直接実行する方向。 
			if ( skill != null && 
				 (GetEnemySkillId((int)eEnemySkillType.DeadScreem) == skill.skillId || GetEnemySkillId((int)eEnemySkillType.DeadStandMotion) == skill.skillId) )
			{
				// Calls the base Death directly, because this class's override returns early once
				// isLastSkill is true.
				base.Death();
			}
		}
	}
	
	// 位置移動.
	public override void UpdatePosition()
	{
		base.UpdatePosition();
	}
	
	// 攻撃モード(近距離、遠距離)切替.
	public void ModeChange(bool animation)
	{
		// 最後のスキル判定.
		if (isLastSkill)
		{
			return;
		}
		
		// モード切替(通常⇒異常).		
        var state = new MonsterStateModeChange(this);
		if (animation)
		{
            // Queues a mode-change state targeting mode 1. Without animation, an empty action path
            // is passed instead.
            state.Setup(1, "act_10045035", 0.0f);
		}
		else
		{
            state.Setup(1, string.Empty, 0.0f);
		}
		StateContext.SetState(state);
	}

	// 攻撃モード(近距離、遠距離)切替(元に戻す).
	public void ModeChangeBack(bool animation)
	{
		// 最後のスキル判定.
		if (isLastSkill)
		{
			return;
		}
		
		// モード切替(異常⇒通常).
        var state = new MonsterStateModeChange(this);
		if (animation)
		{
            state.Setup(0, "act_10045005", 0.0f);
		}
		else
		{
            state.Setup(0, string.Empty, 0.0f);
		}
		StateContext.SetState(state);
	}
	
	// 攻撃モード変更.
	// modeId 0:近距離,1:遠距離
	public override void OnModeChange(int id)
	{
		// 攻撃モード変更.
		attackMode = id;
        // attackMode updates even if the parameter is missing, so motions and the sensor radius
        // still follow the new mode.
        if (null != attackModeParameter)
        {
    		attackModeParameter.Value = attackMode;
        }
	}
	
	// 攻撃モードによって切り替わるモーション.
	// motion.待機.
	public override void PlayMotionIdle()
	{
		// Any non-zero mode uses the far motions; 0 uses the _NEAR variants.
		currentAnimationName = GetMotionName( (0 != attackMode) ? IDX.IDLE : IDX.IDLE_NEAR );

		Motion.CrossFade( animation, currentAnimationName );
	}

	// motion.ダメージ.
	public override void PlayMotionDamage()
	{
		currentAnimationName = GetMotionName( (0 != attackMode) ? IDX.DAMAGE : IDX.DAMAGE_NEAR );
		
		animation.CrossFade( currentAnimationName );
	}
	
	// motion.スタン.
	public override void PlayMotionIdleStun()
	{
		currentAnimationName = GetMotionName( (0 != attackMode) ? IDX.STUN : IDX.STUN_NEAR );
		
		Motion.CrossFade( animation, currentAnimationName );
	}
	
	// motion.死亡.
	public override void PlayMotionDie()
	{
		currentAnimationName = GetMotionName( (0 != attackMode) ? IDX.DIE : IDX.DIE_NEAR );
		
		Motion.CrossFade( animation, currentAnimationName );
	}

	// 各敵個別のスキルIDタイプ反映(未定).
	private enum eEnemySkillType
	{
		/// <summary>
		/// These values are passed to GetEnemySkillId. Death uses 4 in near mode and 1 in far mode,
		/// and OnActionEnd matches both.
		/// </summary>
		DeadStandMotion	= 1,	// 死ぬ時の立ちモーション.
		DeadScreem		= 4,	// 死亡時も叫ぶ.
	};
}
