/*
 * A boss that can enter a skill-counter state, catch players, and swap its death handling. In the
 * skill-counter state, action-skill hits heal it instead of hurting it. The flags live in the
 * shared parameter store. The skill-counter flag gates every damage override below: ReceiveDamage,
 * the three damage calculations, the damage reaction and the damage effect. The catch flag links
 * CheckPlayerCatch with OnActionEnd. The death-change flag redirects Death, the die-loop motion
 * and the death skill id. Start clears all flags and reads the heal rate from the attack table, so
 * each spawn begins with every flag false.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class Monster_2118 : BossMonster {

	private const string PARAMETER_KEY_SKILLHEAL = "ParameterKey_SkillHeal";
	private const string PARAMETER_KEY_CATCH = "ParameterKey_IsCatch";
    private const string PARAMETER_KEY_MODE = "ParameterKey_Mode";
    private const string PARAMETER_KEY_DEATH_CHANGE = "ParameterKey_DeathChange";

    private enum MonsterAction
    {
		Catch = 7,
        SkillCounter = 9,
        Death = 11,
    }

    /// <summary>
    /// Status ailment types passed to SetAddHoardingBlocks; only Faint is listed.
    /// </summary>
    private readonly StatusAilments.StatusAilmentsType[] NOT_BLOCK_TYPE = new StatusAilments.StatusAilmentsType[] { StatusAilments.StatusAilmentsType.Faint };

    /// <summary>
    /// Fraction of reflected damage that is healed; starts at 1.0 and is replaced in Start by the
    /// counter attack's first hit value divided by 100.
    /// </summary>
    private float m_HealRate = 1.0f;

    /// <summary>
    /// Returned by ForceExecActionObjectName; entries such as CheckPlayerCatch,
    /// ResetSkillCounterFlag and ResetPlayerStatus match method names in this class, so renaming
    /// either side breaks the match.
    /// </summary>
    private string[] execActionObjectName = new string[] {
		"SetTargetable",
		"SetHitMode",
        "ResetAddStatusGainBlock",
		"CheckPlayerCatch",
        "ResetSkillCounterFlag",
        "SetSkillCounterFlag",
        "ResetPlayerStatus",
    };


    // 速度変化
    public override string[] GetSpeedUpMotionNameList()
    {
        // Uses motion-list slots 9 and 11 through 16; slot 10 is not included.
        return new string[]{
            GetMotionNameWithMotionList(9),
            GetMotionNameWithMotionList(11),
            GetMotionNameWithMotionList(12),
            GetMotionNameWithMotionList(13),
            GetMotionNameWithMotionList(14),
            GetMotionNameWithMotionList(15),
            GetMotionNameWithMotionList(16)
        };
    }

    private bool IsActionEnd( int id, MonsterAction act )
	{
		// The enum value is a slot that GetEnemySkillId maps to this monster's skill id before the
		// comparison.
		return id == GetEnemySkillId((int)act );
	}

	private bool IsSkillCounter(int skillid = -1)
	{
		// A hit counts as reflected only while the flag is set and its skill id is an action
		// skill; every damage override below tests this same condition, so they all switch
		// together.
		return this.GetParameter<bool>( PARAMETER_KEY_SKILLHEAL ) && InGameUtility.IsActionSkill( skillid );
	}

	public override string[] ForceExecActionObjectName()
	{
		return this.execActionObjectName;
	}


    protected override void Start()
	{
		base.Start();
		
        this.InitParameterData();

        SetSkillCounterHealRate();
	}

	public override void SetupBehaviour()
	{
		base.SetupBehaviour();

		behaviourAtkSpeed = CreateBehaviour(MonsterBehaviour.BehaviourType.AtkSpeed) as MonsterBehaviourAtkSpeed;
		behaviourMoveSpeed = CreateBehaviour(MonsterBehaviour.BehaviourType.MoveSpeed) as MonsterBehaviourMoveSpeed;
	}

    private void SetEnemyDeathSkillChange(bool isChange)
    {
        this.SetParameterBool(PARAMETER_KEY_DEATH_CHANGE, isChange);
    }

	private void InitParameterData()
	{
		this.SetParameter(PARAMETER_KEY_SKILLHEAL, false);
		this.SetParameter(PARAMETER_KEY_CATCH, false);
        this.SetParameter(PARAMETER_KEY_DEATH_CHANGE, false);
        this.SetParameter(PARAMETER_KEY_MODE, 0);
	}

    private void SetSkillCounterHealRate()
    {
        int attackID = GetEnemySkillId( (int)MonsterAction.SkillCounter );
        AttackTable.Data attackData = AttackTable.Datas[ attackID ];
        // Example: a first hit value of 50 gives a heal rate of 0.5. The counter attack must have
        // at least one hit entry for this index to succeed.
        this.m_HealRate = attackData.hitDatas[0].value / 100f;
    }

	public override void ShowExplamationMark()
	{}


	private void SetupAIParameter()
	{
		this.SetParameter(PARAMETER_KEY_SKILLHEAL, false);
		this.SetParameter(PARAMETER_KEY_CATCH, false);
	}


    protected override void SetupShadow()
    {
        // Shadows under the Root transform are searched only when none are registered yet.
        if( shadows.Count == 0 )
        {
            string[] compRootStr = new string[] { "Root" };
            SearchShadows( compRootStr, myTransform, ref shadows );
        }

        base.SetupShadow( 0.9f, false, false );
    }

    override public void PlayMotionDieLoop()
	{
        // Without the death-change flag the base loop plays; with it, a fixed clip name is
        // cross-faded instead.
        if( !this.GetParameter<bool>( PARAMETER_KEY_DEATH_CHANGE ) )
        {
            base.PlayMotionDieLoop();
            return;
        }
        currentAnimationName = "anm_12118006_l";
        Motion.CrossFade(this.animation, currentAnimationName);
    }

    public override void Death()
    {
        if( this.GetParameter<bool>( PARAMETER_KEY_DEATH_CHANGE ) )
        {
            // With the death-change flag set, the dead state is entered directly instead of
            // running base.Death.
            this.StateContext.SetState( new CharacterStateDead( this ), true );
        }
        else
        {
        base.Death();
        }
    }

    override public int GetEnemySkillId_Death()
    {
        if( this.GetParameter<bool>( PARAMETER_KEY_DEATH_CHANGE ) )
        {
			return GetEnemySkillId( (int)MonsterAction.Death );
        }

        return base.GetEnemySkillId_Death();
    }

    private void DestroyTargetEffect( int targetEffectId )
    {
        // A missing effect is ignored; otherwise it is destroyed through the same manager.
        var effect = Singleton<EffectManager>.I.SearchEffect( targetEffectId );
        if( effect == null )
        {
            return;
        }

        Singleton<EffectManager>.I.Destroy( effect, true );
    }

    // ダメージ出来るか
    override protected bool IsDamageableState(GameObject hitObj, AttackCollision ac)
    {
        // Outside hit mode no hit can damage it, whatever the base checks would say.
        if( !IsHitMode() )
        {
            return false;
        }

        return base.IsDamageableState(hitObj, ac);
    }

    // ダメージ受付
    override protected void ReceiveDamage( DamageData damage, int damageValue, int elementDamageValue)
	{
        if( IsSkillCounter(damage.SkillId) )
        {
            // The heal is computed and applied only without synchronization or on the room owner;
            // the effect call and the zeroing below run on every client.
            if( !CoopManager.IsSynchronize || Singleton<CoopManager>.I.IsRoomOwner() )
            {
			    // Example: 1000 physical plus 200 element damage at a heal rate of 0.5 heals 600;
			    // the int cast truncates any fraction.
			    int healValue = (int)( (damage.DamageValue + damage.ElementDamageValue) * this.m_HealRate );
			    HealData healData = new HealData( healValue, true, this, Refer.AttackTarget.Myself, false, false, true );
			    Heal(healData);
            }

			CreateSkillCounterDamageEffect(damage.Attacker);

            // 反射なのでダメージ０
			damage.DamageValue = 0;
			damage.ElementDamageValue = 0;
            // The local arguments are cleared as well as the DamageData fields, because
            // base.ReceiveDamage receives both.
            damageValue = 0;
            elementDamageValue = 0;
        }
        base.ReceiveDamage(damage, damageValue, elementDamageValue);
    }

    // HP割合ダメージ
    override protected void EvaluateHpRateDamage( DamageData damage )
	{
        // スキルリフレクトは、HP割合ダメージ０にする
        if( IsSkillCounter(damage.SkillId) )
        {
			damage.HpRateDamageValue = 0;
		}

        base.EvaluateHpRateDamage(damage);
	}

    // ダメージ計算
    override protected int CalculateDamage( DamageData damage )
    {
        int damageValue = base.CalculateDamage(damage);

        // スキルリフレクトは、通常攻撃ダメージ(0固定値で算出されるが)０にする

        if ( IsSkillCounter(damage.SkillId) )
        {
            damageValue = 0;
        }

        return damageValue;
    }

    // 属性ダメージ
    override protected int CalculateElementDamage( DamageData damage )
	{
        int damageValue = base.CalculateElementDamage(damage);

        // スキルリフレクトは、属性ダメージ０にする
        if ( IsSkillCounter(damage.SkillId) )
        {
            damageValue = 0;
        }

        return damageValue;
   }

    // スキル吸収ダメージエフェクトの生成
    private void CreateSkillCounterDamageEffect( StageObject attacker )
    {
        if( Singleton<GlobalDataManager>.IsValid()
         && Singleton<GlobalDataManager>.I.m_Config.IsRenderingAll ) {
        }

        if( Singleton<InGameManager>.I.IsLowMultiMode( attacker ) )
        {
            return;
        }
    }


    // 被ダメージ反応
    override protected void OnDamageReaction( DamageData damage )
    {
        // スキル吸収はダメージ反応させない
        if( IsSkillCounter(damage.SkillId) )
        {
            return;
        }

        base.OnDamageReaction( damage );
    }

    /// <summary>
    /// ダメージエフェクト演出をする
    /// </summary>
    /// <param name="hitObj"> ダメージを受けるオブジェクト</param>
    /// <param name="damage">  ダメージ</param>
	protected override DamageFont PlayDamageEffect(StageObject hitObj, DamageData damage, int damageValue, int elementDamageValue, Vector3 attackerPosition)
	{
        // スキル吸収はダメージ演出をしない
        if( IsSkillCounter(damage.SkillId) )
        {
            // Returning null means no damage font is produced for a reflected hit.
            return null;
        }

		return base.PlayDamageEffect(hitObj, damage, damageValue, elementDamageValue, attackerPosition);
	}



    // 状態異常付与ブロックの設定
    private void SetAddStatusGainBlocks()
    {
        if( this.statusAilments == null )
        {
            return;
        }

        this.statusAilments.SetAddHoardingBlocks( NOT_BLOCK_TYPE , true);
    }


    // 状態異常付与ブロックの解除
    private void ResetAddStatusGainBlock()
    {
        if( this.statusAilments == null )
        {
            return;
        }

        this.statusAilments.ResetAddHoardingBlocks();
    }

    private void SetSkillCounterFlag(bool isEnable)
    {
        SetParameterBool(PARAMETER_KEY_SKILLHEAL, isEnable);
    }

    private void ResetSkillCounterFlag()
    {
        SetParameterBool(PARAMETER_KEY_SKILLHEAL, false);
    }

    private void CheckPlayerCatch( int nextSkillId ) // 状態＋掴み判定の後に使う
	{
        // A dead boss leaves the catch flag unchanged.
        if( IsDead() ){
            return;
        }

        if ( catchParams.Count == 0 ){
            return;
        }

		// Only the first catch entry is checked: any caught character there sets the flag true,
		// and none sets it false.
		bool isCatch = ( catchParams[0].Characters.Count == 0 ? false : true );
		SetParameterBool(PARAMETER_KEY_CATCH, isCatch);
		
        if(isCatch)
        {
			// 掴んでいる場合は掴みモーションを再生する。
			if( this.IsOriginal || this.IsStandalone ){
            	// The flag is updated on every instance, but only the original or standalone one
            	// forces nextSkillId.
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
		 && IsActionEnd( skill.skillId, MonsterAction.Catch ) )
		{
			// 掴みモーションに入っても追従攻撃中は次の行動を継続する
			return;
		}

		// Reached unless the catch flag is set and the ending skill is the Catch action; in that
		// case the base end handling is skipped, so the catch keeps running.
		base.OnActionEnd( skill );
    }



    /// <summary>
    /// プレイヤーのステータスを変更
    /// </summary>
    private void ResetPlayerStatus()
    {
        // Every user player has all statuses and bullets removed and is forced idle; null entries
        // are skipped.
        List<Character> players = Singleton<CharacterManager>.I.GetUserPlayers();
        for( int i = 0; i < players.Count; i++ )
        {
            Character player = players[i];
            if( player == null ) {
                continue;
            }

            player.RemoveStatusAll();
            player.RemoveAllBullets(false);
            player.Idle(false);
        }
    }

	public override void ShowHpBar(float time)
	{ 
	    // While IsVisible is false the HP bar stays hidden.
	    if(!this.IsVisible){
    	    return;
    	}
        
	    base.ShowHpBar(time);
	}
	

    /// <summary>
    /// ワープ開始アニメーションの終了通知
    /// </summary>
    public override void OnWarpStartAnimationFinish()
    {
        // Hides the boss once the warp-out animation ends; OnWarpEndAnimationBegin shows it again.
        Visible(false);
    }

    /// <summary>
    /// ワープ終了アニメーションの開始通知
    /// </summary>
    public override void OnWarpEndAnimationBegin()
    {
        // The position is synced first; then movement stops and rendering, hit mode and visibility
        // are turned back on.
        this.SyncWarpPosition();
        MoveSpeed = 0;
        SetShowRender(true);
        SetHitMode(true);
        Visible(true);
    }


    /// <summary>
    /// 状態異常エフェクト表示
    /// </summary>
    /// <param name="visible"> 表示・非表示 </param>
    override protected void SetStatusEffectVisible(bool visible)
    {
        // スキル吸収バフのエフェクトは表示しない
        foreach( CharacterStatus status in this.GetStatusList() )
        {
            // Null entries and the ForcedCancelAttack status are skipped, so that status's effect
            // is neither played nor destroyed here. Base is not called.
            if( status == null ) {
                continue;
            }
            if( status == this.GetStatus( Refer.Status.ForcedCancelAttack ) ) {
                continue;
            }

            if( visible == true )
            {
                status.PlayEffectByOwner();
            }
            else
            {
                status.DestroyEffectByOwner();
            }
        }
    }
}
