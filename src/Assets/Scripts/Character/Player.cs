/*
 * Extends the player character with healing and SP rules, scene setup and teardown, action-end
 * cleanup, chain-count effects and the steps run when a character enters the field. HP heals pass
 * through debuff and handicap checks before the base class applies them. SP changes go through
 * GetSPHealCorrection and are then clamped to MaxSp plus any MaxOverSp. Awake looks up model
 * transforms and sets default values; OnDestroy releases effects and UI. The chara-change handlers
 * clean up the outgoing player first, then move control, camera, leader links and UI to this one,
 * and last may fire a pending baton-touch skill.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public partial class Player : Character
{
	/// <summary>
	/// Only a positive, non-forced heal goes through the debuff and handicap checks; damage and
	/// forced heals go straight to the recovery limiter. The block check comes first, so a blocked
	/// heal returns 0 even when a handicap would reverse it.
	/// </summary>
	public override int AddHp( int num , bool forceHeal = false , bool isStopRecoveryLimiter = false )
	{
		if( 0 < num && !forceHeal )
		{
			/*Debuff回復量低下*/
			CharacterStatusDebuffHealEnhanceBlock healEnhangeBlock = GetStatus( Refer.Status.DebuffHealEnhanceBlock ) as CharacterStatusDebuffHealEnhanceBlock;
			// When the heal-blocking debuff reports BlockableHeal, the heal is dropped entirely
			// and 0 is returned.
			if( healEnhangeBlock != null && healEnhangeBlock.BlockableHeal() )
			{
				return 0;
			}
			if( this.handicapParam != null )
			{
				if( handicapParam.ReverseHeal != null )
				{
					// A reverse-heal handicap ignores num and deals its own damage as a negative
					// HP change; this path returns before the recovery limiter runs.
					return base.AddHp( -handicapParam.ReverseHeal.GetDamage( this ) );
				}
				else if( handicapParam.IsHandicapNotHpRecover )
				{
					return 0;
				}

				//回復量増加を取り出す
				CharacterStatusHealUp statuHealUp = GetStatus( Refer.Status.HealUp ) as CharacterStatusHealUp;
				// The HealUp status rate is read here to offset the handicap's gain-down rate; it
				// is applied only when a handicap exists.
				float healUpRate = 0f;
				if( statuHealUp != null )
				{
					healUpRate = statuHealUp.GetRate();
				}

				if( 0 < handicapParam.GetHpGainDownRate )
				{
					// Heal-up can only cancel the reduction, never raise the heal: rate 0.2
					// against down-rate 0.5 gives Min(0, -0.3), so 100 becomes Ftoi(70); rate 0.6
					// gives Min(0, 0.1) = 0, so 100 stays 100.
					num = Util.Ftoi( num * (1f + Mathf.Min( 0f , healUpRate - handicapParam.GetHpGainDownRate )) );
					// A reduced heal never drops below 1 HP.
					num = Mathf.Max( 1 , num );
				}
			}
		}
		// The limiter runs on whatever num is now, including forced heals and negative values,
		// unless the caller stops it.
		if( false == isStopRecoveryLimiter )
		{
			num = this.GetMaxRecoveryHpByLimit( num );
		}

		return base.AddHp( num );
	}
	/// <summary>入場時SP</summary>
	public int spBeforeSkill
	{
		get;
		private set;
	}
	/// <summary>退場時SP</summary>
	public int spAfterSkill
	{
		get;
		private set;
	}

	/// <summary>スキル使用によるSP消費量</summary>
	public virtual int UsedSpBySkill
	{
		get
		{
			// Spent SP is the SP at skill entry minus the SP at exit, for example 80 before and 50
			// after gives 30.
			int desc = spBeforeSkill - spAfterSkill;

			/* SPを回復するスキルにSP消費量増加効果がかかっていないか確認する */
			if( GetStatus( Refer.Status.SpMax ) != null )
			{
				desc = 0;
			}

			// An SpMax status nested inside a MultiBuff counts the same as a direct one and also
			// zeroes the cost.
			if( GetStatus( Refer.Status.MultiBuff ) != null )
			{
				CharacterStatusMultiBuff statusMultiBuff = GetStatus( Refer.Status.MultiBuff ) as CharacterStatusMultiBuff;
				if( statusMultiBuff.GetStatus( Refer.Status.SpMax ) != null )
				{
					desc = 0;
				}
			}

			/* 戻り値のマイナス制限 */
			if( desc < 0 )
			{
				// A skill that gained SP, such as 30 before and 50 after giving -20, reports 0
				// instead of a negative cost.
				desc = 0;
			}

			return desc;
		}
	}
	public int UseActionSkillSpCount
	{
		get;
		private set;
	}
	/// <summary>SP最大値</summary>
	public XorInt MaxSp
	{
		get;
		private set;
	}
	public XorInt MaxOverSp
	{
		get;
		private set;
	}
	/// <summary>
	/// Sp can pass MaxSp only through the MaxSp + MaxOverSp ceiling in AddSp or AddMaxSp.
	/// </summary>
	public bool IsSpOverflow
	{
		get
		{
			return this.Sp > MaxSp;
		}
	}
	/// <summary>現在SP</summary>
	public XorInt Sp
	{
		get
		{
			return sp;
		}
		set
		{
			// The setter clamps only below at 0; any upper cap must be applied by the caller, as
			// AddSp does.
			sp = Mathf.Max( 0 , value );

			// DisplaySp is kept in step with every assignment so the shown value follows the real
			// one.
			DisplaySp = sp;
		}
	}
	public float SpRate
	{
		// During overflow Sp exceeds MaxSp, so this ratio can be above 1.
		get { return (float)Sp / (float)MaxSp; }
	}

	/// <summary>
	/// Works out the SP change actually applied. Handicap cuts apply only to positive, non-forced
	/// gains, while the SpGainDowns list and the limiter still apply to forced gains. A null player
	/// returns num unchanged.
	/// </summary>
	public static int GetSPHealCorrection( Player player , int num , bool fouceHeal , bool isStopRecoveryLimiter )
	{
		if( player == null )
		{
			return num;
		}

		if( player.handicapParam != null )
		{
			// The no-SP-recovery handicap cancels a positive gain outright, before any rate-based
			// cut.
			if( 0 < num && fouceHeal == false && player.handicapParam.IsHandicapNotSpRecover == true )
			{
				return 0;
			}

			if( 0 < num && fouceHeal == false && 0f < player.handicapParam.GetSpGainDownRate )
			{
				// Here a gain-down rate of 0.25 turns 40 into Ftoi(30), and the result is kept at
				// 1 or more.
				num = Util.Ftoi( num * (1f - player.handicapParam.GetSpGainDownRate) );
				num = Mathf.Max( 1 , num );
			}
		}

		if( 0 < player.GetSpGainDowns.Count && 0 < num )
		{
			// spMax keeps the gain as it stood after the handicap, so no down entry can push num
			// above that amount.
			int spMax = num;
			foreach( var down in player.GetSpGainDowns )
			{
				// Later entries are skipped once num is no longer positive, which can happen when
				// an entry's Min is zero or less.
				if( 0 < num )
				{
					// limit is the floor for this entry: with num 10 and Min 3, a CutValue of 20
					// gives Max(3, -10) = 3; with Min 15 the limit is Min(10, 15) = 10, so that
					// entry cuts nothing.
					int limit = Mathf.Min( spMax , down.Min );
					// A positive CutValue takes precedence, and CutRate is used only when CutValue
					// is not positive.
					if( 0 < down.CutValue )
					{
						num -= down.CutValue;
						num = Mathf.Max( limit , num );
					}
					else if( 0f < down.CutRate )
					{
						num = Util.Ftoi( num * (1f - down.CutRate) );
						num = Mathf.Max( limit , num );
					}
				}
			}
		}

		if( false == isStopRecoveryLimiter )
		{
			num = player.GetMaxRecoverySpByLimit( num );
		}

		return num;
	}

	public int AddSp( int num , bool fouceHeal = false , bool isStopRecoveryLimiter = false )
	{
		// While SpUnreduced is active, any SP loss is refused and reported as 0.
		if( num < 0 && GetStatus( Refer.Status.SpUnreduced ) != null )
		{
			return 0;
		}

		num = GetSPHealCorrection( this , num , fouceHeal , isStopRecoveryLimiter );

		// The return value is the corrected delta, not the change left after clamping: with MaxSp
		// 100, MaxOverSp 50, Sp 90 and num 80, n is 170, Sp becomes 150 and 80 is returned.
		int n = Sp + num;

		if( 0 < MaxOverSp )
		{
			Sp = Mathf.Clamp( n , 0 , MaxSp + MaxOverSp );
		}
		else
		{
			// With no overflow allowance, SP is capped at MaxSp.
			Sp = Mathf.Clamp( n , 0 , MaxSp );
		}

		return num;
	}
	public void AddMaxSp()
	{
		// Fills SP to the overflow ceiling directly, bypassing every correction, limiter and
		// SpUnreduced.
		Sp = MaxSp + MaxOverSp;
	}
	public void SetSpRate( float rate )
	{
		// rate is a percentage of MaxSp: 50 gives Ftoi(MaxSp * 0.5). Nothing caps the result
		// above, so a rate over 100 goes beyond MaxSp.
		Sp = Util.Ftoi( (int)MaxSp * (rate * 0.01f) );
	}
	public int GetMaxSpNow()
	{
		// While overflowing, the current Sp is returned as the effective maximum; otherwise MaxSp
		// is.
		if( this.IsSpOverflow )
		{
			return Sp;
		}

		return MaxSp;
	}
	/// <summary>最大SP上昇率</summary>
	private int sprUp { get; set; }
	private int sprMaxUp { get; set; }

	/// <summary>コンボ数</summary>
	public int ComboNum { get; set; }
	/// <summary>レーン入口へ向かい帰還中かどうか</summary>
	public bool IsReturning { get; set; }
	/// <summary>出撃中かどうか</summary>
	public bool IsAppearing { get; set; }
	/// <summary>ターゲット内に入っていない時間</summary>
	public float NonTargetingTimer { get; set; }
	/// <summary>キャラチェンジリキャストを無効化するタイマー</summary>
	private float invalidChangeRecastTimer { get; set; }
	/// <summary>キャラチェンジ出来ない状態か</summary>
	public bool IsInvalidChange
	{
		// Changing is blocked in three cases: predation in AI all-playable mode, an active auto
		// support skill, or a running change-recast timer.
		get
		{
			//全員プレイアブルの場合
			if( Singleton<InGameManager>.I.IsAllPlayableModeAI() &&
				IsPredation() )
				return true;

			if( IsAutoSupportSkillActive == true )
			{
				return true;
			}

			if( invalidChangeRecastTimer > 0f )
			{
				return true;
			}

			return false;
		}
	}

	/// <summary>モデルのレンダラーを保持したもの</summary>
	public ModelRendererUnit ModelRendererUnit { get { return m_ModelRendererUnit; } }

	/// <summary>移動禁止フラグ</summary>
	public bool IsIgnoreMove{ get; set; }

	/// <summary>今の武器種のサブタイプ</summary>
	public int CurrentWeaponSubType{ get; protected set; }
	/// <summary>武器サブタイプ無効化済みです</summary>
	public bool IsInvalidWeaponSubType
	{
		get
		{
			// A missing unit or card counts as invalidated, so callers skip subtype logic for it.
			if( unit == null ||
				unit.Card == null )
			{
				return true;
			}

			return unit.Card.IsInvalidWeaponSubType;
		}
	}

	public AttackHitParam PsAttackHitParam
	{
		get{ return this.psAttackHitParam; }
		set{ this.psAttackHitParam = value; }
	}
	/// <summary>
	/// タイムパラメータアップパラメータ
	/// </summary>
	public TimerUpParam TimerUpParam
	{
		get
		{
			return this.m_timerUpParam;
		}
	}
	/// <summary>
	/// ＰＳパラメータアップパッシブのリスト
	/// </summary>
	public List<PassiveSkill.ParamUpLvGap> GetPsParamUpLvGaps
	{
		get
		{
			return this.psParamUpLvGaps;
		}
	}

	public System.Collections.Generic.List<DeathDropBulletData> DeathDropBulletHitDatas
	{
		get{ return this.m_deathDropBulletHitDatas; }
	}
	public System.Collections.Generic.List<DeathDropBulletShoot> DeathDropBulletShoots
	{
		get{ return this.m_deathDropBulletShoots; }
	}
	
	public System.Collections.Generic.List<AutoAddBurstGaugeParam> AutoAddBurstGaugeDatas
	{
		get{ return this.m_AutoAddBurstGaugeDatas; }
	}
	
	public System.Collections.Generic.List<PassiveSkillSpellBurstEnd> SpellBurstEndPassiveList
	{
		get{ return this.m_SpellBurstEndPassiveList; }
	}
	public SkillDamageUpDashTime SkillDamageUpDashTime
	{
		get;
		private set;
	}

	public override float GetHealUpRate()
	{
		// Adds the kill-based bonus to the inherited rate; AddHp reads the HealUp status rate
		// instead of calling this method.
		float innerRate = base.GetHealUpRate();
		return innerRate + killHealUpRate;
	}

	protected override void Awake()
	{
		base.Awake();

		// Every player starts in the idle state under its own state context.
		StateContext = new PlayerStateContext();
		StateContext.SetState( new CharacterStateIdle( this ) );

		// The metamorphosis body starts hidden, and its hand anchors are looked up only when that
		// body exists, each falling back to an arm bone.
		metamorphoseTransform = SearchTransform("body_m",false);
		if( null != metamorphoseTransform )
		{
			metamorphoseTransform.gameObject.SetActive(false);

			attachHandR_m = SearchTransform( "Hand_R_m" , false );
			if( attachHandR_m == null )
			{
				attachHandR_m = SearchTransform( "R_Arm3_m" , false );
			}

			attachHandL_m = SearchTransform( "Hand_L_m" , false );
			if( attachHandL_m == null )
			{
				attachHandL_m = SearchTransform( "L_Arm3_m" , false );
			}

			// メタレベル別のメタモルフォーゼ形態
			metamorphoseTransformLevel.Clear();
			// Level bodies are found as body_m1, body_m2 and so on, stopping at the first missing
			// number, so a gap hides every level after it.
			int level = 1;
			while( true )
			{
				Transform levelTransform = SearchTransform( "body_m" + level , true );
				if( levelTransform != null )
				{
					levelTransform.gameObject.SetActive(false);
					metamorphoseTransformLevel.Add( levelTransform );
				}
				else
				{
					break;
				}
				++level;
			}
		}

		attachHandR = SearchTransform("WepPos_R", false);
		attachHandL = SearchTransform("WepPos_L", false);
		attachHandF = SearchTransform("WepPos_F",false);
		footR = SearchTransform("Foot_R",false);
		footL = SearchTransform("Foot_L",false);

		//HP表示位置
		statusTransform = SearchTransform( "Head" , false );
		// Without a Head bone, status display anchors to the root transform.
		if( statusTransform == null )
		{
			statusTransform = myTransform;
		}

		optionNode = myTransform.FindChild( "OptionNode" );

		// The renderer unit gets every skinned mesh renderer in the hierarchy, inactive ones
		// included.
		m_ModelRendererUnit = new ModelRendererUnit();
		m_ModelRendererUnit.Setup( GetComponentsInChildren<SkinnedMeshRenderer>(true) );

		IsFirstAttack = true;

		PassiveSkills = new System.Collections.Generic.List<PassiveSkill>();

		TeamID = 0;
		// Hp and MaxHp both start at int.MaxValue.
		Hp = MaxHp = int.MaxValue;
		SpCostReductionRate = 0f;
		changeCostReductionRate = 0f;
		changeSpCostReductionRateforStatus = 0f;
		HasPatience = false;
		Height = 1.0f;
		damageHpAbsorptionRate = 0f;
		damageHpAbsorptionRateWithChange = 0f;
		CounterRate = 0f;
		ActionSkillBuffRate = 0f;
		AddActionSkillBuffRate = 0f;
		IsReturning = false;
		IsAppearing = false;
		IsBatonTouchSkillActive = false;
		IsNoDamage = false;
		NoDamageTimer = 0f;
		NonTargetingTimer = 0f;			 
		invalidChangeRecastTimer = 0f;			 
		PlayerSlotNo = -1;
		HasInstantDeath = false;
		InstantDeathRate = 0f;
		IsTargetable = true;			
		IsIgnoreMove = false;
		IsPlayingStartUpSkill = false;
		// Starts the previous-frame position at the current one, so the first frame compares
		// against a real position.
		prevFramePosition = myTransform.position;
		CounterSpRecoverValue = 0;
		ReduceComboChargeNum = 0;
		justGuardHpRecoverRate = 0;
		justGuardSpRecoverRate = 0;
		DtBarrierAttackVal = 0;
		sensorUpValueForStatus = 0f;
		criticalDamageUpRateForStatusAilmentCondition = 0f;
		criticalActionDamageUpRate = 0f;
		criticalNormalDamageUpRate = 0f;

		stageObjectType = StageObject.StageObjectType.Player;

		// ShieldGuard is built with this player as its owner.
		shieldGuardData = new ShieldGuard( this );

		// シールド関係のメッセージ
		OnShowWeapon = () =>
		{
		};

		// The weapon handlers are empty delegates, so invoking them does nothing until they are
		// replaced.
		OnHideWeapon = () =>
		{
		};

		OnWeaponVisible = (view) =>
		{
		};
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		// This effect is released only while the EffectManager singleton is still valid.
		if( Singleton<EffectManager>.IsValid() && null != puppetEffectCtrl )
		{
			Singleton<EffectManager>.I.Destroy( puppetEffectCtrl );
			puppetEffectCtrl     = null;
		}

		DeleteShieldEffect();
		DeleteChargeEffect();
		DeleteJustGurdEffect();
		DeleteChatchGuardEffect();
		DeleteRivivalField();
		DeleteChangeSkillEffect();

		if( this.spReceiveEf != null )
		{
			Singleton<EffectManager>.I.Destroy( this.spReceiveEf );
		}

		if( this.m_spOverflowParam != null )
		{
			this.m_spOverflowParam.OnDestory();
		}

		// The gauge UI's game object is destroyed and the reference cleared.
		if( raysGaugeUI != null )
		{
			GameObject.Destroy( raysGaugeUI.gameObject );
			raysGaugeUI = null;
		}

		if( this.normalAtkChainDamageUp != null )
		{
			this.normalAtkChainDamageUp.DestoryEffect();
		}

		if( this.skillAtkChainDamageUp != null )
		{
			this.skillAtkChainDamageUp.DestoryEffect();
		}

		StopAllRegenerationEffect();

		// Overflow HP handling is ended with false as its argument.
		this.OverFlowHp.End( false );
	}
	/// <summary>
	/// 攻撃終了時
	/// </summary>
	/// <param name="skill"></param>
	public override void OnActionEnd( ActionSkillTable.Data skill )
	{
		// スキル毎に変動
		ActionUpRate = 0;
		ActionUpRateToTheEnd = 0;

		// Per-skill state is reset on every action end, whether or not a skill was given.
		isWaitPursuitOnHit = false;

		// Teleport and hit modes are restored before the base end handler runs.
		SetTelepoMode( true );
		SetPlayerHitMode( true );

		if( IsVisibleOAT == true )
		{
			SetPlayerVisible( true );
		}

		base.OnActionEnd(skill);

		// Chain count, soul boost, reject burst and charge-skill cleanup happen only when an
		// actual skill ended.
		if(skill != null)
		{
			Attracted(false);
			EndTapOnSkill2();

			ResetChainCount();

			EndSoulBoost();

			EndRejectBurst();

			if( null != this.chargeAttackSkill )
			{
				chargeAttackSkill.Reset();
			}
		}

		if( this.dragLockOnAttack != null )
		{
			this.dragLockOnAttack.Finish();
		}

		IsPlayingStartUpSkill = false;
		tapSuccessNumInOneSkill = 0;

		// For skills that ignore all units, the gain is counted only if the flag was already set;
		// the flag is then set, so one end is skipped when it started cleared.
		if( skill != null && InGameUtility.IsActionSkillIgnoreAllUnit( skill.skillId ) )
		{
			if( this.IsActionSkillGainCountUp )
			{
				this.OnActionSkillGain();
				this.OnActionHpConditionAndUseSkillGain();
			}

			this.IsActionSkillGainCountUp = true;
		}

		// After a roll on a stage with rule floors, a ray is cast backward along the roll path to
		// find which floor object was crossed.
		if( isRoll && Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.existRuleFloorObject)
		{
			isRoll = false;

			// dist is measured from beforeRollPos; a zero-length roll casts nothing.
			float dist = Vector3.Distance(myTransform.position, beforeRollPos);
			if(dist > 0f)
			{			
				Vector3 temp = myTransform.position;
				temp.y = 3f;
				// The ray starts 3 units up and hits only the StageObject layer, going opposite to
				// MoveDirection for the rolled distance.
				int layer = 1 << LayerMask.NameToLayer("StageObject");
				RaycastHit[] hits = Physics.RaycastAll(temp, -1f * MoveDirection, dist, layer);
				float minDist = 0f;
				RuleFloorObject ruleFloorObj = null;
				foreach( RaycastHit hit in hits )
				{
					RuleFloorObject ruleFloorObjAtOhter = hit.collider.gameObject.GetComponent<RuleFloorObject>();
					if( ruleFloorObjAtOhter == null )
					{
						continue;
					}
					
					Vector3 hitPos = hit.point;
					hitPos.y = 0f;
					Vector3 otherPos = myTransform.position;
					otherPos.y = 0f;
					float distRuleFloorObj = Vector3.Distance(otherPos, hitPos);
					// Hits within 0.32 horizontal units of the player are ignored: with hits at
					// 0.2 and 2.5, the 2.5 hit is chosen.
					if( distRuleFloorObj < 0.32f )
					{
						continue;
					}
					
					// Keeps the nearest remaining hit; minDist is only meaningful after the first
					// match is stored.
					if( ruleFloorObj == null || minDist > distRuleFloorObj)
					{
						ruleFloorObj = ruleFloorObjAtOhter;
						minDist = distRuleFloorObj;
					}
				}
				if(ruleFloorObj != null)
				{
					// The chosen floor object receives this player's character-to-character
					// collider.
					ruleFloorObj.AddCharaFromCollider(hitForOtherChara.collider);
				}
			}
		}

		EndSkillCamera();

		if(IsTargetMode)
		{
			LockonAttackFinish();
		}

		if( null != drawLineAttack )
		{
			drawLineAttack.Finish();
			GameObject.Destroy( drawLineAttack );
			drawLineAttack = null;
		}

		if(IsActivateStatusEffectOAT == true)
		{
			SetAllStatusEnabled(true);
		}
		ResetInvisibleTargetStatusEffects();
		//溜めたゲージを保持する
		if( true == EnableKeepCharge && -1 < chargeMode && m_ChargeEffect == null )
		{
			// A kept charge gets its effect back if none exists after the action.
			CreateChargeEffect( chargeMode , chargeMaxCount );
		}

		// Only the original or standalone instance reverts an Orb subtype, and only once SP
		// reaches 0.
		if( true == IsOriginal ||
			true == IsStandalone )
		{
			// 武器種スタイルがオーブで、サブタイプが1以上で、SPが0になったら武器種スタイルを戻す
			if( false == IsInvalidWeaponSubType &&
			  unit.Card.WeaponType == Refer.WeaponType.Orb &&
			  0 != CurrentWeaponSubType &&
			  Sp <= 0 )
			{
				ChaingeSubWeaponTypePlayEffect( 0 , true , 0 );
			}
		}

		// An override flight with time left is cut off when the action ends.
		if( true == isOverrideFlying && 0f < flyingTime )
		{
			flyingTime = 0f;
			isOverrideFlying = false;
		}

		EndAnimateReservePlayer();

		if( true == isPlayerDisable )
		{
			SetVisible( true );
			isPlayerDisable = false;
		}

		// Every special action is told about the end, with the same skill argument, which may be
		// null.
		for( int i=0; i<specialActions.Count; i++ )
		{
			specialActions[i].OnActionEnd( skill );
		}

		//引っ張り攻撃の終了
		EndTapAreaAttack();

		if( IsActiveRevengeAttack() )
		{
			this.m_revengeAttack.End();
		}
	}

	/// <summary>
	/// 発動可能なスキルを検索する
	/// </summary>
	/// <param name="unit"></param>
	private void InitWeaponActionSkill( UnitModel.Param unit )
	{
		// With no unit or weapon, the stored skill slots keep their old values.
		if( unit == null )
		{
			return;
		}
		if( unit.Weapon == null )
		{
			return;
		}

		// A type of 1 marks an action skill: both qualify, wsId1 and wsId2 fill slots 1 and 2;
		// only the second qualifies, wsId2 moves into slot 1.
		if( unit.Weapon.wsType1 == 1 )
		{
			weaponActionSkill1 = unit.Weapon.wsId1;
			if( unit.Weapon.wsType2 == 1 )
			{
				weaponActionSkill2 = unit.Weapon.wsId2;
			}
		}
		else if( unit.Weapon.wsType2 == 1 )
		{
			weaponActionSkill1 = unit.Weapon.wsId2;
		}

		// The equipped weapon is given only slot 1.
		if( this.EquipWeapon != null )
		{
			this.EquipWeapon.SetSkillData( this.weaponActionSkill1 );
		}
	}
	/// <summary>
	///	オーラブーストレイン開始時の呼び出し用
	/// </summary>
	/// <param name="args">
	///		最大コンボ数
	///		エフェクト情報
	///		拡大率
	///		縮小時間
	///	</param>
	public void ChainCountStart( object[] args )
	{
		// args order is max combo, effect id, expand rate, reduce time; unboxing needs these exact
		// types, such as a boxed float for the rate.
		maxChainCount = (int)args[ 0 ];
		isChainCount = true;
		ChainCount = 0;
		int effectId = (int)args[ 1 ];

		// 低画質モードならコンボカウントのエフェクトを再生しない
		if( false == Singleton<InGameManager>.I.IsLowMultiMode( this ) )
		{
			// In low multi mode no count effect is created, so chainCountEffect is not replaced
			// here.
			chainCountEffect = Singleton<EffectManager>.I.Create( effectId , rootTransform );
			ChainEffectSetParent( chainCountEffect );
			chainCountEffect.LocalScale = Vector3.one;				// エフェクトのスケールを1に戻しとく
			chainCountEffect.IsAutoDestroy = false;					// 自動破棄無効
		}
		
		// The count effect id is always the one after the expansion effect id, even when no effect
		// was created.
		chainEffectId = effectId + 1;							// エフェクトIDは、拡大エフェクトIDの次がチェーン数になる

		effectExpandRate = (float)args[ 2 ];
		isReduce = false;
		reduceScale = Vector3.zero;
		reduceTime = (float)args[ 3 ];
	}

	/// <summary>
	/// チェーンエンド
	/// </summary>
	public void ChainCountEnd()
	{
		// Shrinking starts here and runs each time ReduceChainEffect is called.
		isReduce = true;

		// 縮小スケール計算
		if( chainCountEffect != null )
		{
			// The per-call shrink step is scale times this frame's delta over reduceTime: scale 2,
			// delta 0.02 and reduceTime 0.5 give 0.08, about 25 steps.
			reduceScale = chainCountEffect.LocalScale * Singleton<TimeManager>.I.DeltaTime3D / reduceTime;
		}

		isChainCount = false;
	}

	public void ChainEffectSetParent( EffectController ec )
	{
		ec.Parent = rootTransform;
		ec.isDependRotation = false;
		ec.LocalRotation = Quaternion.Euler( Vector3.zero );
	}

	/// <summary>
	/// 拡大エフェクトを縮小させる
	/// </summary>
	private void ReduceChainEffect()
	{
		if( chainCountEffect == null || !isReduce )
		{
			return;
		}

		// Subtracts one step; only x is checked, and when it goes negative the whole scale becomes
		// zero.
		Vector3 default_size = chainCountEffect.LocalScale - reduceScale;
		// 一定以下のサイズになったらサイズ小になる
		if( default_size.x < 0 )
		{
			default_size = Vector3.zero;
		}
		// スケール再設定
		chainCountEffect.LocalScale = default_size;
	}

	/// <summary>
	/// オーラブーストのレイン追尾をリセットする
	/// チェーンカウントを戻す
	/// </summary>
	private void ResetChainCount()
	{
		// Unlike ChainCountEnd, this destroys the effect at once instead of shrinking it.
		if( chainCountEffect != null )
		{
			Singleton<EffectManager>.I.Destroy( chainCountEffect );
			chainCountEffect = null;
		}
		isReduce = false;
		isChainCount = false;
		ChainCount = 0;
	}
	
	/// <summary>
	/// パペットキャラへ切り替わった時
	/// </summary>
	public void OnPuppetCharaChangePacket( Player oldPlayer )
	{
		// The last operated player is recorded even when oldPlayer is null.
		Singleton<InGameManager>.I.LastOperatedBaddyPlayer = oldPlayer;
		if( oldPlayer != null )
		{
			oldPlayer.RemoveAllMentalUpsage( false );
			oldPlayer.RemoveShieldLevelBuff();

			if( oldPlayer.IsBurstDriving() )
			{
				oldPlayer.AbortBurstDrive();
			}

			oldPlayer.DestroyShieldDisableEffect();

			// 取り巻きバフ削除
			oldPlayer.RemoveSummonsMonsterBuff();

			// スタンプがオープンしていたら閉じる
			if( Singleton<StampManager>.IsValid() )
			{
				Singleton<StampManager>.I.CloseStampByPlayer( oldPlayer );
			}

			// The outgoing player's statuses hear about leaving before this player's statuses hear
			// about arriving.
			oldPlayer.ForEachStatus(
				(s) =>
				{
					s.OnPuppetCharaChangePacketDisppear();
				}
				);
		}
		// This player's passive buffs are cleared before its statuses are notified.
		this.ClearPassiveSkillBuff();

		ForEachStatus(
			(s) =>
			{
				s.OnPuppetCharaChangePacketAppear();
			}
			);
	}
	
	public void OnCompleteSummonPlayerAppear( bool isNeedVoice = true , bool isPlayEffect = true )
	{
		// キルエフェクトのカウントをリセット
		killCount = 0;
		// Unlike a chara change, a summon appearance does not touch controllers, camera or leader
		// links.
		ClearPassiveSkillBuff();

		IsFirstAttack = true;
		
		// コリジョンオン
		characterController.enabled = true;
		
		// メンタルレヴェル変動削除
		RemoveAllMentalUpsage( false );

		// 武器レベルシールドの削除
		RemoveShieldLevelBuff();

		// ボイスを再生する
		if( isNeedVoice )
		{
			PlayVoice( SoundManager.VoiceType.Appear );
		}
		
		LostTarget();
		if ( !IsBindOnlyCatch ) 
		{
			Idle();
		}
		
		// 演出用
		if( Singleton<GlobalDataManager>.I.m_Config.IsRenderingAll )
		{
			if( isPlayEffect )
			{
				EffectController effect1 = Singleton<EffectManager>.I.Create(	QuestGenerateModel.ActionSkill.ChargeChangeSkillPlayerEffectId,
					myTransform );
				effect1.Parent = myTransform;
				effect1.PlayDefault();
			}
		}
		
		IsAppearing = false;

		// 静止しているRigidbodyのスリープを解除し、他キャラクターと衝突させるようにする。
		hitForOtherChara.rigidbody.WakeUp();

		// Statuses are notified last, after collision is on and the rigidbody is awake.
		ForEachStatus(
			(s) =>
			{
				s.OnCompleteCharaChangeApper();
			}
			);
	}

	/// <summary>
	/// キャラチェンジ演出後にCharacterControllerを生成し、AIを組み込む
	/// </summary>
	public void OnCompleteCharaChangeApper( Character oldPlayer , bool isNeedVoice = true , bool isPlayEffect = true )
	{
		// The outgoing player is stored before the all-playable controller finishes its
		// appearance.
		Singleton<InGameManager>.I.LastOperatedPlayer = oldPlayer as Player;
		if( Singleton<InGameManager>.I.IsAllPlayableMode() )
		{
			Singleton<InGameManager>.I.GetAllPlayableController().EndAppearPlayer( oldPlayer as Player );
		}

		// キルエフェクトのカウントをリセット
		killCount = 0;

		ClearPassiveSkillBuff();

		if( OverFlowHp.IsHpOverflow() )
		{
			OverFlowHp.PlayBarrierEffect();
		}

		IsFirstAttack = true;
		
		// コリジョンオン
		characterController.enabled = true;

		// Any friend AI on this object is removed before a UserController is added below, so the
		// two never coexist.
		FriendAIController aiController = gameObject.GetComponent<FriendAIController>();
		if( aiController != null )
		{
			GameObject.Destroy( aiController );
		}
		
		// メンタルレヴェル変動削除
		RemoveAllMentalUpsage( false );

		// 武器レベルシールドの削除
		RemoveShieldLevelBuff();

		// ベルセルク系で降りる時は問答無用でサブタイプ0
		if( oldPlayer != null && oldPlayer.IsHoldingWeaponBerserker() )
		{
			oldPlayer.ChaingeSubWeaponType( 0 );
		}

		// Outgoing-player cleanup is skipped in AI all-playable mode.
		if( null != oldPlayer && Singleton<InGameManager>.I.IsAllPlayableModeAI() == false )
		{
			// 「精神統一」の削除
			CharacterStatus mental =  oldPlayer.GetStatus( Refer.Status.MentalConcentration );
			if( mental != null )
			{
				mental.End();
				oldPlayer.RemoveStatus( Refer.Status.MentalConcentration );
			}
			
			// バトンタッチ時の状態異常解除
			Player oldPlayerCharacter = oldPlayer as Player;
			if( oldPlayerCharacter != null )
			{
				// 「レヴェル変動」削除
				oldPlayerCharacter.RemoveAllMentalUpsage( false );

				// 武器レベルシールドの削除
				oldPlayerCharacter.RemoveShieldLevelBuff();

				// 取り巻きバフ削除
				oldPlayerCharacter.RemoveSummonsMonsterBuff();

				// 自動モードの終了
				oldPlayerCharacter.RemoveAutoMode();

				// バーストドライヴ(change中に殴られて怯む可能性あり)終了
				if( oldPlayerCharacter.IsBurstDriving() )
				{
					oldPlayerCharacter.AbortBurstDrive();
				}

				// OATシールドのデスエフェクト削除(ソウルブーストオーブエフェクトで代用)
				oldPlayerCharacter.DestroyShieldDisableEffect();
			}
			
			// The IgnoreAttack attack effect is enabled only on this path.
			GetAttackEffect( Refer.Status.IgnoreAttack ).IsEnabled = true;

			// SP分け合いがセットされていたらおす
			Player oldPlayerTemp = oldPlayer as Player;
			if( oldPlayerTemp != null &&
				0f < oldPlayerTemp.spDistributeRate )
			{
				// SP sharing happens only when the outgoing player's distribute rate is above 0.
				SpDistribute( oldPlayerTemp );
			}

			oldPlayer.ForEachStatus(
				(s) =>
				{
					s.OnCompleteCharaChangeDisapper();
				}
				);
		}
		
		// The new UserController takes the shared virtual stick, and the object joins the Player
		// layer.
		UserController uc = gameObject.AddComponent<UserController>();
		uc.AdjustmentChareAttackTimes();
		
		uc.virtualStick = Singleton<InGameManager>.I.virtualStick;
		gameObject.layer = LayerMask.NameToLayer( "Player" );

		Singleton<StageManager>.I.mainCamera.TargetCharacter = this;

		// ボイスを再生する
		if( isNeedVoice )
		{
			PlayVoice( SoundManager.VoiceType.Appear );
		}
		
		LostTarget();
		// A dead or catch-bound character is not forced into idle.
		if ( !IsBindOnlyCatch && !IsDead() ) 
		{
			Idle();
		}
		
		// 演出用
		if( Singleton<GlobalDataManager>.I.m_Config.IsRenderingAll )
		{
			if( isPlayEffect )
			{
				EffectController effect2 = Singleton<EffectManager>.I.Create( EffectManager.Effect.PlayerAppear , myTransform );
				effect2.Parent = myTransform;
				effect2.PlayDefault();
			}
		}

		// Every other Player with a controller is told to follow this one as leader.
		foreach( Character friend in Singleton<CharacterManager>.I.GetFriends( null ) )
		{
			if( friend is Player )
			{
				if( friend == this )
				{
					continue;
				}
				if( friend.controller == null )
				{
					continue;
				}

				friend.controller.SetLeaderCharacter( this );
			}
		}

		//キャラ変えた時にプロフィールサムネの有効化を行う
		int uiSlotNo = Singleton<InGameManager>.I.InGameUI.GetUISlotNo( PlayerSlotNo );
		// The player slot is mapped to a UI slot before the profile entry is marked changeable.
		Singleton<InGameManager>.I.InGameUI.playerInfos[ uiSlotNo ].IsPlayerChangeable = true;

		IsAppearing = false;
		
		// 静止しているRigidbodyのスリープを解除し、他キャラクターと衝突させるようにする。
		hitForOtherChara.rigidbody.WakeUp();
		// Clearing the timer lifts the recast part of IsInvalidChange.
		invalidChangeRecastTimer = 0f;

		ForEachStatus(
			(s) =>
			{
				s.OnCompleteCharaChangeApper();
			}
			);

		// A pending baton-touch skill fires once, from a non-crossfaded idle pose, then the flag
		// is cleared.
		if( IsBatonTouchSkillActive )
		{
			// バトンタッチスキルを発動する
			PlayMotionIdleNonCrossFade();
			PlayBatonTouchSkill();
			IsBatonTouchSkillActive = false;
		}

		ResetBatonTouchEnableWaitTime();

		// ルーンドライブ　キャラチェン値のリセット
		if( this.RuneDriveController != null )
			this.RuneDriveController.OnCompleteCharaChangeApper();

		if( Singleton<InGameManager>.I.InGameUI.RuneDriveMenu != null )
			Singleton<InGameManager>.I.InGameUI.RuneDriveMenu.OnChangeCharcter( this.RuneDriveController );
	}

	/// <summary>
	/// バトンタッチスキル発動
	/// </summary>
	private void PlayBatonTouchSkill()
	{
		// The recast timer starts only if PlaySkill accepts the skill.
		if( batonTouchSkill != null && 
			PlaySkill( batonTouchSkill.skillId, CharacterStateAction.SKILL_TYPE.NONE, true, true ) )
		{
			batonTouchRecastTimer = batonTouchSkill.skillRecastTime;

			// スキルの強制カメラワーク
			FieldCamera tmpFieldCamera = Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>();
			// A fixed stage camera suppresses the skill's forced camera motion.
			bool isFixtureStageCamera = (tmpFieldCamera != null && tmpFieldCamera.IsCameraFixStage());
			if( batonTouchSkill.IsForceCameraMotion && false == isFixtureStageCamera )
			{
				PlaySkillCamera( batonTouchSkill.cameraMotionName );
			}

			// カットインを出さない条件
			// ・タイムアタック
			if( Singleton<InGameManager>.I.IsTimeAttack )
			{
				return;
			}
			// ・塔式タワーアタック
			if( Singleton<InGameManager>.I.IsTowerAttack )
			{
				return;
			}
			// ・塔式タイムアタック
			if( Singleton<InGameManager>.I.IsTowerTimeAttack )
			{
				return;
			}
			// ・チャレンジレース
			if( Singleton<InGameManager>.I.IsRacing )
			{
				return;
			}
			// ・スコアアタック
			if( Singleton<InGameManager>.I.IsScoreAttack )
			{
				return;
			}
			// ・ダメージアタック
			if( Singleton<InGameManager>.I.IsDamageAttack )
			{
				return;
			}
			// ・防衛スコアアタック
			if( Singleton<InGameManager>.I.JudgeQuestGameType( Refer.QuestGameType.DefenceScoreAttack ) )
			{
				return;
			}

			// Without a valid CoopManager the game is treated as non-coop.
			bool isCoop = false;
			if( Singleton<CoopManager>.IsValid() )
			{
				isCoop = Singleton<CoopManager>.I.IsCoop;
			}

			// Cut-ins need visible UI, normal memory mode, skill production enabled and a non-coop
			// game.
			if( Singleton<InGameManager>.I.InGameUI.IsHideWithoutMap == false &&
				Singleton<GlobalDataManager>.I.m_Config.isLowMemoryMode == false &&
				Singleton<GlobalDataManager>.I.m_Config.isValidSkillProduction &&
				isCoop == false  )
			{
				// 演出カットイン
				if( batonTouchSkill.subType == 3 ||
					batonTouchSkill.subType == 4 )	// サブタイプにより、固定のカットイン演出 
				{
					Singleton<InGameManager>.I.InGameUI.RemoveForSkillCutIn();
					Singleton<InGameManager>.I.InGameUI.cutIn.PlayPrefabCutIn( this , batonTouchSkill , () =>
					{
						Singleton<InGameManager>.I.InGameUI.AppearForSkillCutInEnd();
					} ); 
				}
				else if( batonTouchSkill.subType != 0 )
				{
					Singleton<InGameManager>.I.InGameUI.RemoveForSkillCutIn();
					Singleton<InGameManager>.I.InGameUI.cutIn.Play( this , batonTouchSkill , () => 
					{
						Singleton<InGameManager>.I.InGameUI.AppearForSkillCutInEnd();
					} , null );
				}
			}
		}
	}

	/// <summary>
	/// 発着可能な浮きリング上にいた場合は再生しない
	/// </summary>
	private void PlayStartUpSkill()
	{
		// Checks run in order, and the first that fails ends the method without playing anything.
		if( startUpSkill == null )
		{
			return;
		}
		if( Singleton<InGameManager>.I.IsRacing )
		{
			return;
		}
		if( Singleton<InGameManager>.I.existMountableFloatRing )
		{
			return;
		}
		if( Singleton<InGameManager>.I.existMountableBoat )
		{
			return;
		}
		if( !gameObject.activeSelf )
		{
			return;
		}
		if( IsEnemy() || IsGhost )
		{
			return;
		}
		// カットインが被るので自分以外は再生しない
		if( Singleton<CoopManager>.I.IsCoop2p || Singleton<CoopManager>.I.IsCoop4 )
		{
			// In 2p or 4-player coop, only the local character plays its own startup skill among
			// original players.
			if( Singleton<CharacterManager>.I.myChara != this && IsOriginal)
			{
				return;
			}
		}
		
		// PlaySkill is called with the third flag false, where the baton-touch skill passes true.
		if( PlaySkill( startUpSkill.skillId, CharacterStateAction.SKILL_TYPE.NONE, false, true ) )
		{
			// An advanced job's own startup skill is not counted as playing, so
			// IsPlayingStartUpSkill ends up false.
			if( startUpSkill.skillId == unit.Card.advancedJobInfo.startUpSkillId )
			{
				IsSkillPlaying = false;
			}
			IsPlayingStartUpSkill = IsSkillPlaying;

			// 相手プレイヤー以外は即時強制カメラワーク
			if( !CoopManager.IsSynchronize && startUpSkill.IsForceCameraMotion && Singleton<CharacterManager>.I.myChara == this )
			{
				// The forced camera plays only for the local character when not synchronizing and
				// the stage camera is not fixed.
				FieldCamera fieldCamera = Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>();
				if( fieldCamera == null || !fieldCamera.IsCameraFixStage() )
				{
					PlaySkillCamera( startUpSkill.cameraMotionName );
				}
			}
		}
	}

	public void SetActiveAllCharacterStatusEffect( bool isActive )
	{
		ForEachStatus(
			(s) =>
			{
				// Active replays each status effect's default; inactive hides its game object
				// instead of destroying it.
				if( s != null && s.effect != null )
				{
					if( isActive )
						s.effect.PlayDefault();
					else
						s.effect.gameObject.SetActive( false );
				}
			}
			);
	}
}
