/*
 * Tracks, for one character, a build-up value for each ailment and debuff type and turns it into
 * trigger decisions. Hits feed AddStatusGain, AddDebuffStatusGain, AddFaintGain and
 * AddKnockBackGain. These scale each gain by a per-type resistance factor and add it to
 * currentHoardings, unless that type is blocked or its status is already active on the character.
 * Update drains the build-up over time and runs the short pushed-knockback timer. The Is* checks
 * compare build-up against thresholds from the StatusAilmentsBlock or StatusDebuffBlock and reset
 * it when they fire. Each call to UpdateAilmentRegist for a type shrinks that type's factor, so
 * later gains of that type add less.
 */
using UnityEngine;

public class StatusAilments
{
	private StatusAilmentsBlock statusAilmentsBlock; // 状態異常系の耐性
	private StatusDebuffBlock statusDebuffBlock; // デバフの耐性


	/// <summary>
	/// Build-up per type, indexed by (int)StatusAilmentsType. It is raised by AddGainRegisted and
	/// drained by Update. It is zeroed when a check fires, or by ResetHarding or
	/// ClearKnockBackValue.
	/// </summary>
	private int[] currentHoardings; // 所持状態異常系の数値
	/// <summary>
	/// Multiplier applied to every incoming gain of a type. It starts at 1 and only falls, through
	/// UpdateAilmentRegist, down to GainRegistFacterMinimum; gainRegistFactors holds the ratio used
	/// for each step.
	/// </summary>
	private float[] currentRegistFactors; // 積み上げ耐性係数
	/// <summary>
	/// When true for a type, AddGainRegisted drops any gain for it. Set by SetAddHoardingBlocks and
	/// cleared by ResetAddHoardingBlocks.
	/// </summary>
	private bool[] m_AddHoardingBlocks = null; // 溜め込み無効

	// 状態異常系耐性係数蓄積率
	private float[] gainRegistFactors; // 状態異常係数
	/// <summary>
	/// Per-type seconds since that type's last decay step in Update.
	/// </summary>
	private float[] hoardingTimers; // 蓄積値を減らすまでのタイマー

	/// <summary>
	/// Length of every per-type array: the enum's name count minus one, so it covers each value
	/// before Undefined.
	/// </summary>
	private int statusAilmentsTypeNum; //Undefined以外の状態異常の数

	/// <summary>
	/// Seconds elapsed in the current pushed knockback; only advanced while IsDuringKnockBackPushed
	/// is true.
	/// </summary>
	private float knockBackPushedTimer; // ノックバック継続タイマー


	/// <summary>
	/// 状態異常系のロジッククラスの初期化
	/// </summary>
	/// <param name="statusAilmentsBlock">状態異常系の情報 Player</param>
	public StatusAilments( StatusAilmentsBlock statusAilmentsBlock, StatusDebuffBlock statusDebuffBlock )
	{
		// Arrays are indexed by the enum's integer value, so this count is right only while
		// Undefined stays the last member; a type added after it would fall outside every array.
		// Example: 29 ailment and debuff names plus Undefined give 30 names and arrays of length
		// 29.
		statusAilmentsTypeNum = System.Enum.GetNames( typeof( StatusAilmentsType ) ).Length - 1;  //Undefinedを除く
		currentHoardings = new  int[statusAilmentsTypeNum];
		currentRegistFactors = new float[statusAilmentsTypeNum];
		m_AddHoardingBlocks = new bool[statusAilmentsTypeNum];

		// The arrays must exist before InitRegistFactor fills them. It also allocates
		// gainRegistFactors and reads the player's GlobalDataManager data, so that data must be
		// loaded before construction.
		InitRegistFactor();
		InitAddHoardingBlock();

		hoardingTimers = new float[statusAilmentsTypeNum];

		this.statusAilmentsBlock = statusAilmentsBlock;
		this.statusDebuffBlock = statusDebuffBlock;
	}


	/// <summary>
	/// Tiers chosen by GetKnockBackType from the three knockBack thresholds, from the lowest
	/// threshold (Pushed) to the highest (KnockBack).
	/// </summary>
	public enum KnockBackType
	{
		None,
		Pushed,			// ダウンのけぞり
		BendBackward,	// のけぞり
		KnockBack,		// 怯み
	}

	/// <summary>
	/// ノックバックを起こしているか
	/// </summary>
	public bool IsDuringKnockBackPushed
	{
		// Set by KnockBackPushed and cleared by UpdateKnockBackPushed once more than 0.25 seconds
		// have passed.
		get;
		private set;
	}

	/// <summary>
	/// キャラクターがノックバックされる方向を取得する
	/// </summary>
	public Vector3 KnockBackPushedVelocity
	{
		// Twice the velocity passed to KnockBackPushed; it keeps its last value after the
		// knockback ends.
		get;
		private set;
	}

	/// <summary>
	/// Member order is the index into all per-type arrays, and Undefined must stay last because the
	/// constructor subtracts it from the count. ParseStatusAilmentsType returns Undefined for
	/// statuses with no entry.
	/// </summary>
	public enum StatusAilmentsType
	{
		/// <summary>
		/// 炎
		/// </summary>
		Flame,
		/// <summary>
		/// 鈍足
		/// </summary>
		Slow,
		/// <summary>
		/// 電撃
		/// </summary>
		Shock,
		/// <summary>
		/// 束縛
		/// </summary>
		DontMove,
		/// <summary>
		/// 催眠
		/// </summary>
		Sleep,

		/// <summary>
		/// 毒
		/// </summary>
		Poison,
		/// <summary>
		/// 猛毒
		/// </summary>
		SuperiorPoison,
		/// <summary>
		/// 暗闇
		/// </summary>
		Dark,
		/// <summary>
		/// 凍結
		/// </summary>
		Freeze,
		/// <summary>
		/// スタン
		/// </summary>
		Faint,
		/// <summary>
		/// ノックバック
		/// </summary>
		KnockBack,
		/// <summary>
		/// SP毒
		/// </summary>
		SpPoison,
		/// <summary>
		/// 混乱
		/// </summary>
		Confusion,
		/// <summary>
		/// デビルフリーズ
		/// </summary>
		DevilFreeze,
		/// <summary>
		/// チョコかけ[チョコ足し]
		/// </summary>
		ChocolateCovered,
		/// <summary>
		/// 感染
		/// </summary>
		Infect,
		/// <summary>
		/// 粘着
		/// </summary>
		Stickiness,
		/// <summary>
		/// 熟睡
		/// </summary>
		SuperiorSleep,
		/// <summary>
		/// 猛炎
		/// </summary>
		SuperiorFlame,
		/// <summary>
		/// 獲物認識
		/// </summary>
		LockOn,
		/// <summary>
		/// 支配
		/// </summary>
		Dominant,

		/// <summary>
		/// 攻撃力低下
		/// </summary>
		debuffAtkDown,
		/// <summary>
		/// 防御力低下
		/// </summary>
		debuffDefDown,
		/// <summary>
		/// 全属性低下
		/// </summary>
		debuffAllElementDown,
		/// <summary>
		/// 能力値低下
		/// </summary>
		debuffSprDown,
		/// <summary>
		/// 全ステータス低下
		/// </summary>
		debuffAllStatusDown,
		/// <summary>
		/// 命中と回避低下
		/// </summary>
		debuffParamDown,
		/// <summary>
		/// 回復効果低下
		/// </summary>
		debuffHealEnhanceBlock,
		/// <summary>
		/// 武器の破壊効果UP
		/// </summary>
		debuffWeakBlockDown,

		/// <summary>
		/// 不正
		/// </summary>
		Undefined,
	}

	/// <summary>
	/// 耐性係数の初期化
	/// </summary>
	private void InitRegistFactor()
	{
		// currentRegistFactors already exists from the constructor; gainRegistFactors is created
		// here on the first call.
		if( currentRegistFactors == null )
		{
			currentRegistFactors = new float[statusAilmentsTypeNum];
		}
		if( gainRegistFactors == null )
		{
			gainRegistFactors = new float[statusAilmentsTypeNum];
		}

		for( int i = 0; i < statusAilmentsTypeNum; ++i )
		{
			// A current factor of 1 means gains are applied at full size until UpdateAilmentRegist
			// lowers it.
			currentRegistFactors[i] = 1f;
			gainRegistFactors[i] = 1f;
		}

		// Each type's per-step shrink ratio comes from player info. These assignments, together
		// with the debuff ones below, cover all 29 non-Undefined types, replacing the 1 set above.
		UserInfoModel.Param.BadstatusGainDownRatio badRatio = Singleton<GlobalDataManager>.I.m_Player.info.badstatusGainDownRatio;
		gainRegistFactors[( int )StatusAilmentsType.Dark] = badRatio.dark;
		gainRegistFactors[( int )StatusAilmentsType.Faint] = badRatio.faint;
		gainRegistFactors[( int )StatusAilmentsType.Flame] = badRatio.flame;
		gainRegistFactors[( int )StatusAilmentsType.Freeze] = badRatio.freeze;
		gainRegistFactors[( int )StatusAilmentsType.KnockBack] = badRatio.knockback;
		gainRegistFactors[( int )StatusAilmentsType.Poison] = badRatio.poison;
		gainRegistFactors[( int )StatusAilmentsType.SuperiorPoison] = badRatio.superiorpoison;
		gainRegistFactors[( int )StatusAilmentsType.Shock] = badRatio.shock;
		gainRegistFactors[( int )StatusAilmentsType.DontMove] = badRatio.dontMove;
		gainRegistFactors[( int )StatusAilmentsType.Slow] = badRatio.slow;
		gainRegistFactors[( int )StatusAilmentsType.Sleep] = badRatio.sleep;
		gainRegistFactors[( int )StatusAilmentsType.SpPoison] = badRatio.sppoison;
		gainRegistFactors[( int )StatusAilmentsType.Confusion] = badRatio.confusion;
		gainRegistFactors[( int )StatusAilmentsType.DevilFreeze] = badRatio.devilFreeze;
		gainRegistFactors[( int )StatusAilmentsType.ChocolateCovered] = badRatio.chocolateCovered;
		gainRegistFactors[( int )StatusAilmentsType.Infect] = badRatio.infect;
		gainRegistFactors[( int )StatusAilmentsType.Stickiness] = badRatio.stickiness;
		gainRegistFactors[( int )StatusAilmentsType.SuperiorSleep] = badRatio.superiorsleep;
		gainRegistFactors[( int )StatusAilmentsType.SuperiorFlame] = badRatio.superiorflame;
		gainRegistFactors[( int )StatusAilmentsType.LockOn] = badRatio.lockOn;
		gainRegistFactors[( int )StatusAilmentsType.Dominant] = badRatio.dominant;

		UserInfoModel.Param.DebuffStatusGainDownRatio debuffRatio = Singleton<GlobalDataManager>.I.m_Player.info.debuffStatusGainDownRatio;
		gainRegistFactors[( int )StatusAilmentsType.debuffAtkDown] = debuffRatio.atkDown;
		gainRegistFactors[( int )StatusAilmentsType.debuffDefDown] = debuffRatio.defDown;
		gainRegistFactors[( int )StatusAilmentsType.debuffAllElementDown] = debuffRatio.allElementDown;
		gainRegistFactors[( int )StatusAilmentsType.debuffSprDown] = debuffRatio.sprDown;
		gainRegistFactors[( int )StatusAilmentsType.debuffAllStatusDown] = debuffRatio.allStatusDown;
		gainRegistFactors[( int )StatusAilmentsType.debuffParamDown] = debuffRatio.paramDown;
		gainRegistFactors[( int )StatusAilmentsType.debuffHealEnhanceBlock] = debuffRatio.healEnhanceBlock;
		gainRegistFactors[( int )StatusAilmentsType.debuffWeakBlockDown] = debuffRatio.weakBlockDown;
	}

	/// <summary>
	/// 溜めこみ無効の初期化
	/// </summary>
	private void InitAddHoardingBlock()
	{
		// All types start unblocked, so every gain counts until SetAddHoardingBlocks is called.
		for( int i = 0; i < m_AddHoardingBlocks.Length; ++i )
		{
			m_AddHoardingBlocks[ i ] = false;
		}
	}

	/// <summary>
	/// 蓄積値の時間経過による減少
	/// </summary>
	public void Update()
	{
		for( int i = 0; i < statusAilmentsTypeNum; ++i )
		{
			// Each type has its own timer, and all of them advance by the same 3D delta time.
			hoardingTimers[i] += Singleton<TimeManager>.I.DeltaTime3D;
			// 2秒ごとに蓄積値を2減らす
			if( hoardingTimers[i] > 2f )
			{
				// The timer restarts at zero instead of carrying over excess time, so a large
				// frame delta still yields only one decay step. Example: a build-up of 5 drops to
				// 3, then 1, then clamps to 0.
				hoardingTimers[i] = 0f;
				currentHoardings[i] -= 2;
				if( currentHoardings[i] < 0 )
				{
					currentHoardings[i] = 0;
				}
			}
		}

		// Knockback timing runs once per Update, after the decay loop.
		UpdateKnockBackPushed();
	}

	/// <summary>
	/// ノックバック状態の更新
	/// </summary>
	private void UpdateKnockBackPushed()
	{
		// Once more than 0.25 seconds accumulate, the flag drops. KnockBackPushed resets the
		// timer, so a new push restarts the full window.
		if( IsDuringKnockBackPushed )
		{
			knockBackPushedTimer += Singleton<TimeManager>.I.DeltaTime3D;
			if( knockBackPushedTimer > 0.25f )
			{
				IsDuringKnockBackPushed = false;
			}
		}
	}

	/// <summary>
	/// 蓄積値からノックバックの種類を取得する
	/// </summary>
	/// <returns></returns>
	public KnockBackType GetKnockBackType()
	{
		// Thresholds are checked from the highest tier down, so the strongest tier reached wins,
		// and a zero threshold disables that tier. Example: thresholds 10, 20, 30 and a build-up
		// of 25 return BendBackward. The build-up is not cleared here; ClearKnockBackValue does
		// that.
		int hoarding = currentHoardings[( int )StatusAilmentsType.KnockBack];

		if( hoarding >= statusAilmentsBlock.knockBack[2] && statusAilmentsBlock.knockBack[2] != 0 )
		{
			return KnockBackType.KnockBack;
		}
		if( hoarding >= statusAilmentsBlock.knockBack[1] && statusAilmentsBlock.knockBack[1] != 0 )
		{
			return KnockBackType.BendBackward;
		}
		if( hoarding >= statusAilmentsBlock.knockBack[0] && statusAilmentsBlock.knockBack[0] != 0 )
		{
			return KnockBackType.Pushed;
		}
		return KnockBackType.None;
	}

	/// <summary>
	/// ノックバックの蓄積値をクリアする
	/// </summary>
	/// <param name="type"></param>
	public void ClearKnockBackValue( KnockBackType type )
	{
		// Only the two stronger tiers clear the knockback build-up. Pushed and None leave it, so
		// it keeps growing toward a higher tier.
		switch( type )
		{
			case KnockBackType.BendBackward:
			case KnockBackType.KnockBack:
				currentHoardings[( int )StatusAilmentsType.KnockBack] = 0;
				break;
		}
	}

	/// <summary>
	/// ノックバックを開始する
	/// </summary>
	/// <param name="velocity"></param>
	public void KnockBackPushed( Vector3 velocity )
	{
		// Starts or restarts the 0.25 second pushed state tracked by UpdateKnockBackPushed,
		// storing the velocity doubled.
		IsDuringKnockBackPushed = true;
		KnockBackPushedVelocity = velocity * 2f;
		knockBackPushedTimer = 0f;
	}

	/// <summary>
	/// スタンの蓄積値+状態異常の蓄積率
	/// </summary>
	/// <param name="status"></param>
	public void AddFaintGain( Character character, StatusData status )
	{
		// Stun build-up only grows while the character has no active Stun status. Unlike
		// AddStatusGain, there is no attacker filter here.
		if( character.GetStatus( Refer.Status.Stun ) == null )
		{
			AddGainRegisted( StatusAilmentsType.Faint, status.FaintGain );
		}
	}


	/// <summary>
	/// ノックバックの蓄積値+状態異常の蓄積率
	/// </summary>
	/// <param name="status"></param>
	public void AddKnockBackGain( Character character, StatusData status )
	{
		// Same pattern as AddFaintGain: knockback build-up grows only while no KnockBack status is
		// active.
		if( character.GetStatus( Refer.Status.KnockBack ) == null )
		{
			AddGainRegisted( StatusAilmentsType.KnockBack, status.KnockBackGain );
		}
	}

	/// <summary>
	/// 状態異常の蓄積値*状態異常の蓄積率
	/// </summary>
	/// <param name="status"></param>
	public void AddStatusGain( Character character, StatusData status )
	{
		// 通常状態の場合と威嚇の場合は通常攻撃、必殺技を無視
		Character wrkChara = status.Attacker as Character;
		// The filters apply only when the attacker is a Character with a weapon and the skill is
		// not an action skill; any other source goes straight to accumulation. Within that case,
		// three kinds of hit add nothing: normal or special attacks from the character itself or a
		// friend, adventure skills, and hits flagged IsIgnoreDamage.
		if( wrkChara != null && wrkChara.EquipWeapon != null && !wrkChara.IsActionSkill( status.SkillId ) )
		{
			if( ( wrkChara == character || character.IsMatchedRerationShip( wrkChara, Relationship.Type.Friend ) ) )
			{
				// 自分か仲間の場合は無視
				if( InGameUtility.IsNormalAttack( status.SkillId ) || InGameUtility.IsSpecialAttack( status.SkillId ) )
				{
					return;
				}
			}
			if( InGameUtility.IsAdventureSkill( status.SkillId ) )
			{
				// 威嚇スキルは無視
				return;
			}
			if( status.IsIgnoreDamage )
			{
				// ダメージを与えない攻撃は無視
				return;
			}
		}

		// Each type accumulates only while its matching status is absent, so an ailment already in
		// effect does not keep building. Every call passes through AddGainRegisted, which applies
		// the block flags and the resistance factor.
		if( character.GetStatus( Refer.Status.Burning ) == null )
		{
			AddGainRegisted( StatusAilmentsType.Flame, status.FlameGain );
		}
		if( character.GetStatus( Refer.Status.SpeedDown ) == null )
		{
			AddGainRegisted( StatusAilmentsType.Slow, status.SlowGain );
		}
		if( character.GetStatus( Refer.Status.Shock ) == null )
		{
			AddGainRegisted( StatusAilmentsType.Shock, status.ShockGain );
		}
		if( character.GetStatus( Refer.Status.DontMove ) == null )
		{
			AddGainRegisted( StatusAilmentsType.DontMove, status.DontMoveGain );
		}
		if( character.GetStatus( Refer.Status.Poison ) == null )
		{
			AddGainRegisted( StatusAilmentsType.Poison, status.PoisonGain );
		}
		if( character.GetStatus( Refer.Status.SuperiorPoison ) == null )
		{
			AddGainRegisted( StatusAilmentsType.SuperiorPoison, status.SuperiorPoisonGain );
		}
		if( character.GetStatus( Refer.Status.Darkness ) == null )
		{
			AddGainRegisted( StatusAilmentsType.Dark, status.DarkGain );
		}
		if( character.GetStatus( Refer.Status.Freeze ) == null )
		{
			AddGainRegisted( StatusAilmentsType.Freeze, status.FreezeGain );
		}
		if( character.GetStatus( Refer.Status.SpPoison ) == null )
		{
			AddGainRegisted( StatusAilmentsType.SpPoison, status.SpPoisonGain );
		}
		if( character.GetStatus( Refer.Status.Sleep ) == null )
		{
			AddGainRegisted( StatusAilmentsType.Sleep, status.SleepGain );
		}
		if( character.GetStatus( Refer.Status.DevilFreeze ) == null )
		{
			AddGainRegisted( StatusAilmentsType.DevilFreeze, status.DevilFreezeGain );
		}
		if( character.GetStatus( Refer.Status.Confusion ) == null )
		{
			AddGainRegisted( StatusAilmentsType.Confusion, status.ConfusionGain );
		}
		if( character.GetStatus( Refer.Status.ChocolateCovered ) == null )
		{
			AddGainRegisted( StatusAilmentsType.ChocolateCovered, status.ChocolateGain );
		}
		if( character.GetStatus( Refer.Status.Infect ) == null )
		{
			AddGainRegisted( StatusAilmentsType.Infect, status.InfectGain );
		}
		if( character.GetStatus( Refer.Status.Stickiness ) == null )
		{
			AddGainRegisted( StatusAilmentsType.Stickiness, status.StickinessGain );
		}
		if( character.GetStatus( Refer.Status.SuperiorSleep ) == null )
		{
			AddGainRegisted( StatusAilmentsType.SuperiorSleep, status.SuperiorSleepGain );
		}
		if( character.GetStatus( Refer.Status.SuperiorBurning ) == null )
		{
			AddGainRegisted( StatusAilmentsType.SuperiorFlame, status.SuperiorFlameGain );
		}
		if( character.GetStatus( Refer.Status.LockOn ) == null )
		{
			AddGainRegisted( StatusAilmentsType.LockOn, status.LockOnGain );
		}
		// 支配されている敵がいない場合のみ蓄積する
		if( Singleton<InGameManager>.I.DominatedEnemy == null && character.GetStatus( Refer.Status.Dominant ) == null )
		{
			AddGainRegisted( StatusAilmentsType.Dominant, status.DominantGain );
		}
	}

	/// <summary>
	/// デバフの蓄積値+状態異常の蓄積率
	/// </summary>
	/// <param name="character"></param>
	/// <param name="status"></param>
	public void AddDebuffStatusGain( Character character, StatusData status )
	{
		// 通常状態の場合と威嚇の場合は通常攻撃、必殺技を無視
		Character wrkChara = status.Attacker as Character;
		// Same attacker filter as AddStatusGain, applied before any debuff build-up is added.
		if( wrkChara != null && wrkChara.EquipWeapon != null && !wrkChara.IsActionSkill( status.SkillId ) )
		{
			if( ( wrkChara == character || character.IsMatchedRerationShip( wrkChara, Relationship.Type.Friend ) ) )
			{
				// 自分か仲間の場合は無視
				if( InGameUtility.IsNormalAttack( status.SkillId ) || InGameUtility.IsSpecialAttack( status.SkillId ) )
				{
					return;
				}
			}
			if( InGameUtility.IsAdventureSkill( status.SkillId ) )
			{
				// 威嚇スキルは無視
				return;
			}
			if( status.IsIgnoreDamage )
			{
				// ダメージを与えない攻撃は無視
				return;
			}
		}

		// Each debuff accumulates only while its own status is absent on the character.
		if( character.GetStatus( Refer.Status.DebuffAtkDown ) == null )
		{
			AddGainRegisted( StatusAilmentsType.debuffAtkDown, status.DebuffAtkDownGain );
		}
		if( character.GetStatus( Refer.Status.DebuffDefDown ) == null )
		{
			AddGainRegisted( StatusAilmentsType.debuffDefDown, status.DebuffDefDownGain );
		}
		if( character.GetStatus( Refer.Status.DebuffAllElementDown ) == null )
		{
			AddGainRegisted( StatusAilmentsType.debuffAllElementDown, status.DebuffAllElementDownGain );
		}
		if( character.GetStatus( Refer.Status.DebuffSprDown ) == null )
		{
			AddGainRegisted( StatusAilmentsType.debuffSprDown, status.DebuffSprDownGain );
		}
		if( character.GetStatus( Refer.Status.DebuffAllStatusDown ) == null )
		{
			AddGainRegisted( StatusAilmentsType.debuffAllStatusDown, status.DebuffAllStatusDownGain );
		}
		if( character.GetStatus( Refer.Status.DebuffParamDown ) == null )
		{
			AddGainRegisted( StatusAilmentsType.debuffParamDown, status.DebuffParamDownGain );
		}
		if( character.GetStatus( Refer.Status.DebuffHealEnhanceBlock ) == null )
		{
			AddGainRegisted( StatusAilmentsType.debuffHealEnhanceBlock, status.DebuffHealEnhanceBlockGain );
		}
		if( character.GetStatus( Refer.Status.DebuffWeakBlockDown ) == null )
		{
			AddGainRegisted( StatusAilmentsType.debuffWeakBlockDown, status.DebuffWeakBlockDownGain );
		}
	}

	/// <summary>
	/// 状態異常耐性の更新
	/// </summary>
	/// <param name="statusId"></param>
	public void UpdateAilmentRegist( int statusId )
	{
		// Ids outside 0 to 289 are ignored. Inside the range, the id is cast to Refer.Status and
		// handled by the overload below, and any exception there ends the call with no change.
		if( 0 <= statusId && statusId < 290 )
		{
			try
			{
				Refer.Status stat = ( Refer.Status )statusId;
				UpdateAilmentRegist( stat );
			}
			catch( System.Exception )
			{
				return;
			}
		}
	}

	/// <summary>
	/// 状態異常耐性の更新
	/// </summary>
	/// <param name="status"></param>
	public void UpdateAilmentRegist( Refer.Status status )
	{
		// Statuses without a mapped type leave every factor unchanged.
		StatusAilmentsType type = ParseStatusAilmentsType( status );

		if( type != StatusAilmentsType.Undefined )
		{
			UpdateAilmentRegist( type );
		}
	}

	/// <summary>
	/// Maps a character status to its build-up slot. Several pairs differ in name: Stun to Faint,
	/// Burning to Flame, SpeedDown to Slow, Darkness to Dark and SuperiorBurning to SuperiorFlame.
	/// Anything not listed returns Undefined, which both callers treat as nothing to do.
	/// </summary>
	private StatusAilmentsType ParseStatusAilmentsType( Refer.Status status )
	{
		StatusAilmentsType type = StatusAilmentsType.Undefined;
		switch( status )
		{
			case Refer.Status.Stun:
				type = StatusAilmentsType.Faint;
				break;

			case Refer.Status.KnockBack:
				type = StatusAilmentsType.KnockBack;
				break;

			case Refer.Status.Burning:
				type = StatusAilmentsType.Flame;
				break;
			case Refer.Status.SpeedDown:
				type = StatusAilmentsType.Slow;
				break;
			case Refer.Status.Shock:
				type = StatusAilmentsType.Shock;
				break;
			case Refer.Status.DontMove:
				type = StatusAilmentsType.DontMove;
				break;
			case Refer.Status.Poison:
				type = StatusAilmentsType.Poison;
				break;
			case Refer.Status.Darkness:
				type = StatusAilmentsType.Dark;
				break;
			case Refer.Status.Freeze:
				type = StatusAilmentsType.Freeze;
				break;
			case Refer.Status.Sleep:
				type = StatusAilmentsType.Sleep;
				break;
			case Refer.Status.ChocolateCovered:
				type = StatusAilmentsType.ChocolateCovered;
				break;
			case Refer.Status.Stickiness:
				type = StatusAilmentsType.Stickiness;
				break;
			case Refer.Status.SuperiorBurning:
				type = StatusAilmentsType.SuperiorFlame;
				break;

			case Refer.Status.SuperiorPoison:
				type = StatusAilmentsType.SuperiorPoison;
				break;
			case Refer.Status.DevilFreeze:
				type = StatusAilmentsType.DevilFreeze;
				break;
			case Refer.Status.SpPoison:
				type = StatusAilmentsType.SpPoison;
				break;
			case Refer.Status.Confusion:
				type = StatusAilmentsType.Confusion;
				break;
			case Refer.Status.Infect:
				type = StatusAilmentsType.Infect;
				break;
			case Refer.Status.SuperiorSleep:
				type = StatusAilmentsType.SuperiorSleep;
				break;
			case Refer.Status.LockOn:
				type = StatusAilmentsType.LockOn;
				break;
			case Refer.Status.Dominant:
				type = StatusAilmentsType.Dominant;
				break;


			//デバフ関連
			case Refer.Status.DebuffAtkDown:
				type = StatusAilmentsType.debuffAtkDown;
				break;
			case Refer.Status.DebuffDefDown:
				type = StatusAilmentsType.debuffDefDown;
				break;
			case Refer.Status.DebuffAllElementDown:
				type = StatusAilmentsType.debuffAllElementDown;
				break;
			case Refer.Status.DebuffSprDown:
				type = StatusAilmentsType.debuffSprDown;
				break;
			case Refer.Status.DebuffAllStatusDown:
				type = StatusAilmentsType.debuffAllStatusDown;
				break;
			case Refer.Status.DebuffParamDown:
				type = StatusAilmentsType.debuffParamDown;
				break;
			case Refer.Status.DebuffHealEnhanceBlock:
				type = StatusAilmentsType.debuffHealEnhanceBlock;
				break;
			case Refer.Status.DebuffWeakBlockDown:
				type = StatusAilmentsType.debuffWeakBlockDown;
				break;
		}

		return type;
	}

	//積み上げ耐性係数下限値取得プロパティ
	public float GainRegistFacterMinimum {
		get {
			// Read from player info on each access, so it follows any change to that data. It is
			// the floor for currentRegistFactors.
			return Singleton<GlobalDataManager>.I.m_Player.info.badStatusGainMinimum;
		}
	}

	/// <summary>
	/// 状態異常耐性の更新
	/// </summary>
	/// <param name="type"></param>
	private void UpdateAilmentRegist( StatusAilmentsType type )
	{
		// Multiplies the type's current factor by its gain ratio and floors it at the minimum.
		// Example: factor 1, ratio 0.8 and minimum 0.5 give 0.8, 0.64, 0.512, then 0.5, since
		// 0.4096 is clamped.
		int typeNo = ( int )type;
		float val = currentRegistFactors[typeNo];
		val = Mathf.Max(val * gainRegistFactors[typeNo], GainRegistFacterMinimum);
		currentRegistFactors[typeNo] = val;
	}

	/// <summary>
	/// 耐性適正計算済みの蓄積値の取得
	/// </summary>
	/// <param name="type"></param>
	/// <param name="gain"></param>
	/// <returns></returns>
	private int GetGainRegisted( StatusAilmentsType type, int gain )
	{
		// A zero gain adds nothing, but any other gain adds at least 1, however low the factor.
		// Example: factor 0.5 and gain 3 give 1.5, truncated to 1; factor 0.3 and gain 1 give 0,
		// raised to 1.
		if( gain == 0 )
		{
			return 0;
		}
		int typeNo = ( int )type;
		int val = ( int )( currentRegistFactors[typeNo] * gain );

		return Mathf.Max( 1, val );
	}

	/// <summary>
	/// 耐性係数を適用した蓄積値を加算する
	/// </summary>
	/// <param name="type">状態異常のタイプ</param>
	/// <param name="gain">蓄積値</param>
	private void AddGainRegisted( StatusAilmentsType type, int gain )
	{
		// A blocked type drops the gain entirely, before the resistance factor is applied.
		if( m_AddHoardingBlocks[( int )type] )
		{
			return;
		}

		currentHoardings[( int )type] += GetGainRegisted( type, gain );
	}

	/// <summary>
	/// Zeroes the build-up for the type mapped from stat; unmapped statuses are ignored.
	/// </summary>
	public void ResetHarding(Refer.Status stat)
	{
		StatusAilmentsType type = ParseStatusAilmentsType(stat);

		if(type != StatusAilmentsType.Undefined)
		{
			currentHoardings[(int)type] = 0;
		}
	}

	/// <summary>
	/// 溜めこみ無効の設定
	/// </summary>
	/// <param name="targetType">対象ステータスタイプ</param>
	/// <param name="IsNotAplicable">targetTypeを除外するならtrue</param>
	public void SetAddHoardingBlocks(StatusAilmentsType[] targetType, bool IsNotAplicable = false)
	{
		// A null array leaves all flags as they are.
		if( targetType == null )
		{
			return;
		}

		// targetType以外を全部設定するならtrue
		if( IsNotAplicable )
		{
			// Exclusion mode blocks every type and then unblocks the listed ones, replacing all
			// earlier settings.
			for( int i = 0; i < m_AddHoardingBlocks.Length; ++i )
			{
				m_AddHoardingBlocks[i] = true;
			}

			for( int i = 0; i < targetType.Length; ++i )
			{
				m_AddHoardingBlocks[ ( int )targetType[i] ] = false;
			}
		}
		else
		{
			// Normal mode only adds blocks for the listed types. Types blocked before stay blocked
			// until ResetAddHoardingBlocks.
			for( int i = 0; i < targetType.Length; ++i )
			{
				m_AddHoardingBlocks[ ( int )targetType[i] ] = true;
			}
		}
	}

	/// <summary>
	/// 溜めこみ無効の設定をリセットする
	/// </summary>
	public void ResetAddHoardingBlocks()
	{
		// Unblocks every type, returning to the state set by the constructor.
		for( int i = 0; i < m_AddHoardingBlocks.Length; ++i )
		{
			m_AddHoardingBlocks[ i ] = false;
		}
	}

		

	/// <summary>
	/// Returns false only for an attacker Character with a weapon, using a non-action skill, whose
	/// StatusData has IsFromHitData false. Every other case returns true, including a non-Character
	/// attacker or one without a weapon.
	/// </summary>
	public bool IsFromHit( StatusData status )
	{
		Character wrkChara = status.Attacker as Character;
		if( wrkChara != null )
		{
			if( wrkChara.EquipWeapon != null )
			{
				if( wrkChara.IsActionSkill( status.SkillId ) )
				{
					return true;
				}
				return status.IsFromHitData;
			}
			return true;
		}

		return true;
	}

	/// <summary>
	/// スタン状態の判定を行う
	/// </summary>
	/// <returns></returns>
	public bool IsFaint()
	{
		// Stun uses the faint threshold with no reduction, so a zero threshold clears the build-up
		// and never triggers.
		return CheckStatusHoardings( StatusAilmentsType.Faint, statusAilmentsBlock.faint );
	}

	/// <summary>
	/// 炎状態の判定を行う
	/// </summary>
	/// <returns></returns>
	public bool IsFlame( int debuffStatusDownVal )
	{
		// The ailment Is* checks share this pattern: the threshold comes from GetBlockValue for
		// the matching AbnormalState, and a negative debuffStatusDownVal lowers it inside
		// CheckStatusHoardings. A true result also resets that type's build-up, so each check
		// consumes it.
		return CheckStatusHoardings( StatusAilmentsType.Flame, statusAilmentsBlock.GetBlockValue( Refer.AbnormalState.Flame ), debuffStatusDownVal );
	}

	/// <summary>
	/// 鈍足状態の判定を行う
	/// </summary>
	/// <returns></returns>
	public bool IsSlow( int debuffStatusDownVal )
	{
		return CheckStatusHoardings( StatusAilmentsType.Slow, statusAilmentsBlock.GetBlockValue( Refer.AbnormalState.Slow ), debuffStatusDownVal );
	}

	/// <summary>
	/// 電撃状態の判定を行う
	/// </summary>
	/// <returns></returns>
	public bool IsShock( int debuffStatusDownVal )
	{
		return CheckStatusHoardings( StatusAilmentsType.Shock, statusAilmentsBlock.GetBlockValue( Refer.AbnormalState.Shock ), debuffStatusDownVal );
	}

	/// <summary>
	/// 束縛状態の判定を行う
	/// </summary>
	/// <returns></returns>
	public bool IsDontMove( int debuffStatusDownVal )
	{
		return CheckStatusHoardings( StatusAilmentsType.DontMove, statusAilmentsBlock.GetBlockValue( Refer.AbnormalState.DontMove ), debuffStatusDownVal );
	}

	/// <summary>
	/// 毒状態の判定を行う
	/// </summary>
	/// <returns></returns>
	public bool IsPoison( int debuffStatusDownVal )
	{
		return CheckStatusHoardings( StatusAilmentsType.Poison, statusAilmentsBlock.GetBlockValue( Refer.AbnormalState.Poison ), debuffStatusDownVal );
	}

	/// <summary>
	/// 猛毒状態の判定を行う
	/// </summary>
	/// <returns></returns>
	public bool IsSuperiorPoison( int debuffStatusDownVal )
	{
		return CheckStatusHoardings( StatusAilmentsType.SuperiorPoison, statusAilmentsBlock.GetBlockValue( Refer.AbnormalState.SuperiorPoison ), debuffStatusDownVal );
	}

	/// <summary>
	/// 暗闇状態の判定を行う
	/// </summary>
	/// <returns></returns>
	public bool IsDark( int debuffStatusDownVal )
	{
		return CheckStatusHoardings( StatusAilmentsType.Dark, statusAilmentsBlock.GetBlockValue( Refer.AbnormalState.Dark ), debuffStatusDownVal );
	}

	/// <summary>
	/// 凍結状態の判定を行う
	/// </summary>
	/// <returns></returns>
	public bool IsFreeze( int debuffStatusDownVal )
	{
		return CheckStatusHoardings( StatusAilmentsType.Freeze, statusAilmentsBlock.GetBlockValue( Refer.AbnormalState.Freeze ), debuffStatusDownVal );
	}

	/// <summary>
	/// デビルフリーズ状態の判定を行う
	/// </summary>
	/// <returns></returns>
	public bool IsDevilFreeze( int debuffStatusDownVal )
	{
		// DevilFreeze is judged against the Freeze block value, while its build-up stays in its
		// own DevilFreeze slot.
		return CheckStatusHoardings( StatusAilmentsType.DevilFreeze, statusAilmentsBlock.GetBlockValue( Refer.AbnormalState.Freeze ), debuffStatusDownVal );
	}

	/// <summary>
	/// SP毒状態の判定を行う
	/// </summary>
	/// <returns></returns>
	public bool IsSpPoison( int debuffStatusDownVal )
	{
		return CheckStatusHoardings( StatusAilmentsType.SpPoison, statusAilmentsBlock.GetBlockValue( Refer.AbnormalState.SpPoison ), debuffStatusDownVal );
	}

	/// <summary>
	/// 催眠状態の判定を行う
	/// </summary>
	/// <returns></returns>
	public bool IsSleep( int debuffStatusDownVal )
	{
		return CheckStatusHoardings( StatusAilmentsType.Sleep, statusAilmentsBlock.GetBlockValue( Refer.AbnormalState.Sleep ), debuffStatusDownVal );
	}

	/// <summary>
	/// 混乱状態の判定を行う
	/// </summary>
	/// <returns></returns>
	public bool IsConfusion( int debuffStatusDownVal )
	{
		return CheckStatusHoardings( StatusAilmentsType.Confusion, statusAilmentsBlock.GetBlockValue( Refer.AbnormalState.Confusion ), debuffStatusDownVal );
	}

	/// <summary>
	/// チョコかけ状態の判定を行う
	/// </summary>
	/// <returns></returns>
	public bool IsChocoCovered( int debuffStatusDownVal )
	{
		return CheckStatusHoardings( StatusAilmentsType.ChocolateCovered, statusAilmentsBlock.GetBlockValue( Refer.AbnormalState.ChocolateCovered ), debuffStatusDownVal );
	}

	/// <summary>
	/// 感染状態の判定を行う
	/// </summary>
	/// <returns></returns>
	public bool IsInfect( int debuffStatusDownVal )
	{
		return CheckStatusHoardings( StatusAilmentsType.Infect, statusAilmentsBlock.GetBlockValue( Refer.AbnormalState.Infect ), debuffStatusDownVal );
	}

	/// <summary>
	/// 粘着状態の判定を行う
	/// </summary>
	/// <returns></returns>
	public bool IsStickiness( int debuffStatusDownVal )
	{
		return CheckStatusHoardings( StatusAilmentsType.Stickiness, statusAilmentsBlock.GetBlockValue( Refer.AbnormalState.Stickiness ), debuffStatusDownVal );
	}

	/// <summary>
	/// 熟睡状態の判定を行う
	/// </summary>
	/// <returns></returns>
	public bool IsSuperiorSleep( int debuffStatusDownVal )
	{
		return CheckStatusHoardings( StatusAilmentsType.SuperiorSleep, statusAilmentsBlock.GetBlockValue( Refer.AbnormalState.SuperiorSleep ), debuffStatusDownVal );
	}

	/// <summary>
	/// 猛炎状態の判定を行う
	/// </summary>
	/// <returns></returns>
	public bool IsSuperiorFlame( int debuffStatusDownVal )
	{
		return CheckStatusHoardings( StatusAilmentsType.SuperiorFlame, statusAilmentsBlock.GetBlockValue( Refer.AbnormalState.SuperiorFlame ), debuffStatusDownVal );
	}

	/// <summary>
	/// 獲物認識状態の判定を行う
	/// </summary>
	/// <returns></returns>
	public bool IsLockOn( int debuffStatusDownVal )
	{
		return CheckStatusHoardings( StatusAilmentsType.LockOn, statusAilmentsBlock.GetBlockValue( Refer.AbnormalState.LockOn ), debuffStatusDownVal );
	}

	/// <summary>
	/// 支配状態の判定を行う
	/// </summary>
	/// <returns></returns>
	public bool IsDominant( int debuffStatusDownVal )
	{
		return CheckStatusHoardings( StatusAilmentsType.Dominant, statusAilmentsBlock.GetBlockValue( Refer.AbnormalState.Dominant ), debuffStatusDownVal );
	}

	/// <summary>
	/// 攻撃力、防御力低下状態の判定を行う
	/// </summary>
	/// <returns></returns>
	public bool IsAtkDown()
	{
		// Debuff checks pass no reduction, so a zero threshold in StatusDebuffBlock clears that
		// debuff's build-up and returns false.
		return CheckStatusHoardings( StatusAilmentsType.debuffAtkDown, statusDebuffBlock.atkDown );
	}
	public bool IsDefDown()
	{
		return CheckStatusHoardings( StatusAilmentsType.debuffDefDown, statusDebuffBlock.defDown );
	}
	public bool IsAllElementDown()
	{
		return CheckStatusHoardings( StatusAilmentsType.debuffAllElementDown, statusDebuffBlock.allElementDown );
	}
	public bool IsSprDown()
	{
		return CheckStatusHoardings( StatusAilmentsType.debuffSprDown, statusDebuffBlock.sprDown );
	}
	public bool IsAllStatusDown()
	{
		return CheckStatusHoardings( StatusAilmentsType.debuffAllStatusDown, statusDebuffBlock.allStatusDown );
	}
	public bool IsParamDown()
	{
		return CheckStatusHoardings( StatusAilmentsType.debuffParamDown, statusDebuffBlock.paramDown );
	}
	public bool IsHealEnhanceBlock()
	{
		return CheckStatusHoardings( StatusAilmentsType.debuffHealEnhanceBlock, statusDebuffBlock.healAndEnhanceBlock );
	}
	public bool IsWeakBlockDown()
	{
		return CheckStatusHoardings( StatusAilmentsType.debuffWeakBlockDown, statusDebuffBlock.weakBlockDown );
	}

	/// <summary>
	/// 各状態異常、デバフの耐性
	/// </summary>
	/// <param name="type"></param>
	/// <returns></returns>
	private bool CheckStatusHoardings( StatusAilmentsType type, int statusAilmentsBlockVal, int debuffStatusDownVal = 0 )
	{
		// Decides whether a type's build-up has reached its threshold, consuming the build-up when
		// it has.
		int blockVal = statusAilmentsBlockVal;

		//状態異常減少value,blockValue安全処理
		if( debuffStatusDownVal < 0 )
		{
			// With a reduction, a zero threshold is replaced by the shared allStatusDownHoarding
			// value. Otherwise the reduction is added and the result is kept at least 1. Example:
			// threshold 10 and reduction -3 give 7; reduction -15 gives 1.
			if( blockVal == 0 )
			{
				//blockVal = 0の場合は全状態異常低下時の蓄積値を使う
				blockVal = Singleton<GlobalDataManager>.I.m_Player.info.allStatusDownHoarding;
			}
			else
			{
				blockVal = Mathf.Max( blockVal + debuffStatusDownVal, 1 );
			}
		}
		else if( blockVal == 0 )
		{
			// Without a reduction, a zero threshold means the type cannot trigger, and any
			// build-up is discarded. A positive reduction is treated like zero and does not raise
			// the threshold.
			currentHoardings[( int )type] = 0;
			return false;
		}

		// Reaching the threshold exactly counts. Because of the reset, the next trigger needs a
		// fresh build-up all the way to the threshold.
		if( currentHoardings[( int )type] >= blockVal )
		{
			// 状態異常になる判定がでたらリセットしちゃう
			currentHoardings[( int )type] = 0;
			return true;
		}

		return false;
	}

	/// <summary>
	/// 状態異常時の%のステータス低下、%の強化を無効化
	/// </summary>
	public static AttackTable.HitData GetWeakAbnormalStateHitData( AttackTable.HitData hitData, StatusAilmentsBlock block, Character chara )
	{
		// Works on a copy made with HitData's copy constructor, and the caller gets that copy
		// back.
		AttackTable.HitData setHitData = new AttackTable.HitData( hitData );

		// A statVal2 of 1 on the incoming hit is passed to GetWeakAbnormalState as the overwrite
		// flag.
		bool overwriteParam = (setHitData.statVal2 == 1) ? true : false;

		setHitData.stat = (int)block.GetWeakAbnormalState( chara, overwriteParam );

		// When no weak state applies, statVal1 becomes 0. Otherwise it is looked up in weakStat1
		// by the state's integer value.
		if( (int)Refer.AbnormalState.None == setHitData.stat )
		{
			setHitData.statVal1 = 0;
		}
		else
		{
			setHitData.statVal1 = Singleton<GlobalDataManager>.I.m_Player.info.weakStat1[setHitData.stat];
		}
		// statVal2 is taken from weakStat2 in both branches, so weakStat2 is also indexed by the
		// None value.
		setHitData.statVal2 = Singleton<GlobalDataManager>.I.m_Player.info.weakStat2[setHitData.stat];

		return setHitData;
	}

	/// <summary>
	/// デバフ状態の%のステータス低下、%の強化を無効化
	/// </summary>
	public static AttackTable.HitData GetWeakDebuffStateHitData( AttackTable.HitData hitData, StatusDebuffBlock block )
	{
		AttackTable.HitData setHitData = new AttackTable.HitData( hitData );

		// If the block reports no weak debuff, the copy is returned without further changes.
		setHitData.stat = (int)block.GetWeakDebuffState();

		if( (int)Refer.AbnormalState.None == setHitData.stat )
		{
			return setHitData;
		}

		// The search starts past the bad-state entries of AbnormalStateArray, so only the debuff
		// part is matched.
		int chengeStateCount = Singleton<InGameManager>.I.GetBadStateCount();
		int statNo = 0;
		for( int i = chengeStateCount; i < Singleton<InGameManager>.I.AbnormalStateArray.Length; ++i )
		{
			if( (int)Singleton<InGameManager>.I.AbnormalStateArray[i] == setHitData.stat )
			{
				statNo = i;
				break;
			}
		}

		// setStatNo is the found index relative to the start of the debuff part. Example: with 21
		// bad states and a match at index 23 it is 2, which selects the third entries of
		// weakDebuffStat1 and weakDebuffStat2.
		int setStatNo = statNo - chengeStateCount;
		// A slot beyond the list, or a non-positive value in it, turns the weak state off by
		// setting stat to None, leaving statVal1 and statVal2 as copied.
		if( Singleton<GlobalDataManager>.I.m_Player.info.weakDebuffStat1.Count <= setStatNo  || Singleton<GlobalDataManager>.I.m_Player.info.weakDebuffStat1[setStatNo] <= 0 )
		{
			setHitData.stat = (int)Refer.AbnormalState.None;
		}
		else
		{
			setHitData.statVal1 = Singleton<GlobalDataManager>.I.m_Player.info.weakDebuffStat1[setStatNo];
			setHitData.statVal2 = Singleton<GlobalDataManager>.I.m_Player.info.weakDebuffStat2[setStatNo];
		}

		return setHitData;
	}
}
