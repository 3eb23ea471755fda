/*
 * Adds behaviour helpers to Monster that action scripts call. Many come in Ordering variants that
 * cast each slot of an object[] by position and then forward to a typed method. The largest group
 * looks up a PopEnemyParam by integer key and acts on its popped enemies. The HP-rate pair keeps
 * two thresholds in the parameter store, so each call resumes from the last one. Other helpers
 * force movement through a reused CharacterSimpleMove, fire bullets from currentAttack hit data,
 * hurt the players found by DrawRoulette, and swap a stoppable BGM.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// モンスター
/// </summary>
public partial class Monster : Character, ICatchable
{
    /// <summary>
    /// Keys for damage-related data, numbered from 1000 upward; only the numeric values are defined
    /// here.
    /// </summary>
    public enum DamageDataParamKey
    {
        Fat = 1000,
        ExtremeBlock = 1001,
        ExtremeBlockBarrier = 1002,
        InvalidSkillDamage = 1003,
    }

    /// <summary>
    /// [デフォルト] モーションID
    /// </summary>
    public enum DefaultMotionId
    {
        Idle = 0,
        Walk = 1,
        Damage = 2, //怯み
        IdleStan = 3,
        Die = 4,
        Idle1 = 5,
        Idle2 = 6,
        Flight = 7,
        Run = 8,
        Guard = 9,
        Standing = 10,
    }

    /// <summary>
    /// Named effect IDs. MonsterEffectIdFactory passes the same numbers as ElementFire, ElementIce
    /// and ElementThunder (2137, 2136, 2138) as its default IDs.
    /// </summary>
    public enum Effect
    {
        TwStarBarrier = 81694,
        TwAlantisCatch = 81414,
        Barrier = 1395,
        InvalidDamage = 461,
        CoilCharge = 1351,
        MonsterAbsorbBuffSkill1 = 2065,
        MonsterAbsorbBuffSkill2 = 2833,
        StomachDamage = 143,
        PreKnockDown = 144,
        QueenBeeCaution = 711,
        QueenBeeBarrier = 712,
        QueenBeeBarrierDamage = 715,
        CastlemanSummonsEffect = 2650,
        CastlemanBroken1 = 2658,
        CastlemanBroken2 = 2661,
        CastlemanBroken3 = 2662,
        ElementFire = 2137,
        ElementIce = 2136,
        ElementThunder = 2138,
        DagurasuZoonEye = 3024,
        GreenGuard = 1950,
        YellowGuard = 1951,
        RedGuard = 1952,
        DarkTeacherWarpStart = 1866,
        GuardBreak = 1869,
        FlameSkinBarrier = 2598,
        AsuramanWeaponEffectSword = 3460,
        AsuramanWeaponEffectFist = 3461,
        AsuramanWeaponEffectVajra = 3462,
        AsuramanVajraCounterBarrier = 2940,
        AsuramanVajraCounterBarrierAttack = 3535,
        AsuramanFookShotHit = 3336,
        MacaroonBarrier = 4176,
        ReturnBlackDog = 4337,
        YagitaurosuAngry = 4600,
        GyojyuQuizCorrectly = 4797,
        GyojyuBarrier = 4900,
        GyojyuBarrierBreak = 4901,
        GyojyuQuizMistake = 4902,
        LightninhDamage = 4899,
        GinrouAngry = 5034,
        DevilsSnakeAngry = 4985,
        DevilsSnakeBarrier = 4988,
        DevilsBreakBarrier = 4989,
        DevilsCounterEffect = 5355,
        LizardManBarrier = 5190,
        LizardManBarrierBreak = 5191,
        IceSkinBarrier = 5089,
        ThunderSkinBarrier = 5495,
        KirinBarrier = 5477,
        KirinBarrierBreak = 5478,
        KirinDangerousAura = 5750,
        ShinigamiAppearGauge = 5703,
        ShinigamiDanger = 5340,
        OmegaRunawayAura = 5644,
        OmegaDangerousRunawayAura = 5657,
        MagicKnightLongRangeBarrier = 5951,
        DragonBreastWeakMaker = 6152,
        BehemothHornWeakMaker = 6153,
        RegionDamage = 6219,
        CrystalIdle = 6201,
        DarkKightAura = 6260,
        DarkKightPowerUp = 5927,
        GashadokuroAura = 6444,
        ShikigamiAura = 7281,
        BafoDtBarrierGreen = 6730,
        BafoDtBarrierYellow = 6731,
        BafoDtBarrierRed = 6732,
        DarkKightArrowAura = 7682,
        MonkeyAsuramanWeaponEffectSword = 8156,
        MonkeyAsuramanWeaponEffectFist = 8157,
        MonkeyAsuramanWeaponEffectVajra = 8158,
        AquaSmokeCounter = 8373,
        MinotaAngry = 8531,
        DarkSkinBarrier = 9172,
        ValuasBarrierBreak = 9422,
        HeadLessForceMovePlayerEffect = 9018,
        DeathSkyAngryEffect = 8858,
        FatCounter = 9650,
        SkillBarrier = 9757,
        IronGear_FixationLine = 10482,
        IronGear_LockOn = 10483,
        IronGear_Angry = 10491,
        GashadokuroAura_Dark = 10743,
        DarkTezcatlipocaEffect = 10841,
        KajaAura = 10749,
        OusuiAura = 10942,
        RaidasAura = 10288,
        DarkKingHidingEffect = 11223,
        PoodleArmSmoke = 11349,
        SetupPuppet = 1247,
        PrePuppet = 1248,
        ClearPuppt = 1249,
        RZBossPuppet_Loop = 11775,
        RZBossPuppet_Pre = 11776,
        RZBossPuppet_Clear = 11777,
        RZBossRunEffect = 11902,
        WildCastleAngry = 12259,
        WaterVeilLoop = 12225,
        WaterVeilFinish = 12226,
        ExtremDefenseDamage_Kachikochi00 = 12271,
        ExtremDefenseDamage_Moray00 = 12272,
        ExtremDefenseDamage_JellyFish00 = 12273,
        SeraSummonAura = 12287,
        RedVariantRunOutOfControl = 12586,
        ExtraLargeTitanAngry = 13773,
        FootFlameArea = 13809,
        DarkVeilLoop = 14280,
        SqrtBarrier = 14281,
        GravityFieldSign = 14429,
        BigDarkVeilLoop = 14728,
        BigDarkVeilLoop_2 = 14960,
        ItemBurstEffect = 14974,
        DarkVeilLoopEp4 = 15145,
        KingWarriorAngryEffect = 15469,
        RobotBarrier = 15520,
        SqrtBarrierWh2 = 15471,
        SetupPuppetPt = 15560,
        PrePuppetPt = 15561,
        ClearPupptPt = 15562,
        MagicStoneGuard = 15737,
        TeoHoldAreaAura = 16048,
        KingCastleBroken = 16479,
        KingCastleMeteoNotice = 16483,
        ArnoldPumpkinBombBurst = 16123,
        ArnoldEnhanceOriginal = 16554,
        FunnelShield = 16540,
        FunnelShieldBreak = 16541,
        MetalEffect = 16853,
        BigAttackBuffEffect = 16850,
        BigDefenseBuffEffect = 16857,
        AddBigBuffEffect = 16858,
        RemoveBigBuffEffect = 16859,
        DamageOneEffect = 17634,
        LongRangeBarrier = 17837,
        LongRangeBarrierHit = 17838,
        LongRangeBarrierBreak = 18010,
    }

    public enum SizeType
    {
        Small = 0,
        Middle,
        Large,

        /// <summary>
        /// Max comes after Large and equals 3, the count of the real sizes.
        /// </summary>
        Max
    }

    // ---------------------
    // プロパティ
    // ---------------------

    public delegate void ParameterChangedEvent<T>(string key, T value);

    //
    // HP を参照する割合（何%単位でﾂﾌﾞれていっているかのスタート値）
    //
    private int popEnemyHPRate
    {
        // Both HP-rate properties are stored with SetParameter/GetParameter under their keys
        // rather than in fields. SetupPopEnemyDependHPRate and PopEnemyDependHPRateRandom share
        // them through that store.
        set { SetParameter<int>(POP_ENEMY_HP_RATE_PARAM_KEY, value); }

        get { return GetParameter<int>(POP_ENEMY_HP_RATE_PARAM_KEY); }
    }

    //
    // HP を参照する割合（何%単位でﾂﾌﾞれていっているか）
    // 0以下になると割合で留まる事を示す
    //
    public int popEnemyCheckHPRate
    {
        // Holds the next HP percentage threshold to check. PopEnemyDependHPRateRandom lowers it as
        // thresholds are crossed and sets it to 0 once none remain.
        set { SetParameter<int>(POP_ENEMY_HP_CHECK_PARAM_KEY, value); }

        get { return GetParameter<int>(POP_ENEMY_HP_CHECK_PARAM_KEY); }
    }


    // ---------------------
    // メンバー関数
    // ---------------------

    // ---------------------
    // ビヘイビア用
    // ---------------------

    /// <summary>
    /// 可視／不可視コールバック設定
    /// </summary>
    protected void PopEnemyParamVisible(int key, bool enable)
    {
        // A missing param for the key makes the call do nothing.
        PopEnemyParam enemyParam = GetPopEnemyParam(key);
        if (enemyParam != null)
        {
            // The callback gets a Character. It casts it to Monster and skips anything that isn't
            // one, so only monsters have their visibility changed.
            enemyParam.GetPopEnemyCallBack( (c) =>
                {
                    Monster monster = c as Monster;
                    if (monster == null) { return; }

                    monster.Visible(enable);
                }
            );
        }
    }


    protected void PopEnemyParamVisibleOrdering(object[] args)
    {
        // Slot 0 must be a boxed int key and slot 1 a boxed bool; another type throws
        // InvalidCastException, and a shorter array throws IndexOutOfRangeException.
        int key = (int)args[0];
        bool enable = (bool)args[1];

        PopEnemyParamVisible(key, enable);
    }


    /// <summary>
    /// コントローラーのThink()しない処理を設定
    /// </summary>
    protected void PopEnemyParamSetThinking(int key, bool enable)
    {
        PopEnemyParam enemyParam = GetPopEnemyParam(key);
        if (enemyParam != null)
        {
            // Characters without a controller are skipped. For the rest, isStopThinking is set to
            // the inverse of enable, so passing false stops thinking.
            enemyParam.GetPopEnemyCallBack((c) =>
                {
                    if (c.controller == null)
                    {
                        return;
                    }

                    c.controller.isStopThinking = !enable;

                });

        }
    }

    protected void PopEnemyParamSetThinkingOrdering(object[] args)
    {
        int key = (int)args[0];
        bool enable = (bool)args[1];

        PopEnemyParamSetThinking(key, enable);
    }



    /// <summary>
    /// 待機
    /// </summary>
    protected void PopEnemyParamIdle(int key)
    {
        PopEnemyParam enemyParam = GetPopEnemyParam(key);
        if (enemyParam != null)
        {
            enemyParam.GetPopEnemyCallBack((c) =>
                {
                    // Dead characters are left alone, so a dead enemy is not pushed back into
                    // idle.
                    if (c.IsDeathState())
                    {
                        return;
                    }

                    c.Idle(false);
                }
            );

        }
    }

    /// <summary>
    /// ポップした敵の親設定
    /// </summary>
    public virtual bool SetParentMonster(Monster parent, Transform parentTransform)
    {
        // The base version refuses every parent and returns false; overriding monsters decide
        // their own handling.
        return false;
    }

    /// <summary>
    /// ポップした敵のリスト取得
    /// </summary>
    protected List<Character> GetPopEnemyParamPopedEnemy(int key)
    {
        // Returns null, not an empty list, when no param exists for the key; callers must check
        // for that.
        List<Character> characters = null;
        PopEnemyParam enemyParam = GetPopEnemyParam(key);
        if(enemyParam != null)
        {
            characters = enemyParam.GetPopEnemy();
        }
        return characters;
    }
    /// <summary>
    /// 全滅したかのチェック
    /// </summary>
    /// <param name="key"></param>
    /// <param name="paramKey"></param>
    protected void CheckPopEnemyParamPopedMonster(int key, string paramKey)
    {
        // A null list means no param for the key, and the stored flag is left unchanged.
        List<Character> characters = GetPopEnemyParamPopedEnemy(key);
        if (characters == null)
        {
            return;
        }

        // Starts false, so an empty list also stores false, the same result as every popped enemy
        // being dead.
        bool isPopedMonster = false;
        for (int i = 0; i < characters.Count; ++i)
        {
            Character chara = characters[i];
            if (!chara.IsDeathState())
            {
                isPopedMonster = true;
                break;
            }
        }

        // Stores true when at least one popped enemy is still alive, so behaviour scripts can read
        // the flag under paramKey.
        SetParameter<bool>( paramKey, isPopedMonster );
    }

    /// <summary>
    /// 全滅したかのチェック(オーダリング経由)
    /// </summary>
    /// <param name="args"></param>
    protected void CheckPopEnemyParamPopedMonsterOrdering( object[] args )
    {
        int key = (int) args[ 0 ];
        string paramKey = (string) args[ 1 ];

        CheckPopEnemyParamPopedMonster( key, paramKey );
    }

    /// <summary>
    /// 攻撃を受けて場所を指定してポップ。PopEnemyAtPositionと違うのは、ポップ場所が動的に変わる所（これはアタック用）
    /// </summary>
    public override void PopEnemyFromAttack(int key, Transform t)
    {
        // Forwards the transform as the pop position. The transform is read when the call runs, so
        // the spawn point follows wherever the attack sets it.
        PopEnemyAtPosition(key, t);
    }

    /// <summary>
    /// 攻撃を受けて場所を指定してポップした後の処理作成
    /// </summary>
    public virtual void OnPopedEnemyAtPosition(Transform t)
    {

    }

    /// <summary>
    /// 範囲内のランダムな位置に指定した数だけをポップさせる（オーダリング付き）
    /// PopEnemyRandomPositionXZOrder( int key, int effectId, int rangeX, int rangeZ )
    /// </summary>
    protected void PopEnemyRandomPositionXZ(object[] args)
    {
        // Expects four boxed ints in this order: key, effectId, rangeX, rangeZ.
        int key = (int)args[0];
        int effectId = (int)args[1];
        int rangeX = (int)args[2];
        int rangeZ = (int)args[3];
        PopEnemyParam enemyParam = GetPopEnemyParam(key);
        if (enemyParam == null) { return; }

        PopEnemyRandomPosition(enemyParam, rangeX, rangeZ, effectId);
    }

    /// <summary>
    /// 範囲内のランダムな位置に指定した数だけをポップさせる
    /// </summary>
    private void PopEnemyRandomPosition(PopEnemyParam enemyParam, int rangeX, int rangeZ, int effectId)
    {
        // Spawning happens inside PopEnemyParam. This method only adds a spawn effect on each
        // returned character's transform, and only when effectId is positive, so 0 or below pops
        // with no effect.
        List<Character> characters = enemyParam.PopEnemyRandomPosition(rangeX, rangeZ, effectId);
        for (int i = 0; i < characters.Count; ++i)
        {
            if (effectId > 0)
            {
                Singleton<EffectManager>.I.Create(effectId, characters[i].myTransform);
            }
        }
    }


    /// <summary>
    /// 範囲内のランダムな位置に指定した数だけをポップさせる（オーダリング版）
    /// PopEnemyRandomPositionOrder( int key, int range, int effectId )
    /// </summary>
    protected void PopEnemyRandomPositionOrdering(object[] args)
    {
        int key = (int)args[0];
        int range = (int)args[1];
        int effectId = (int)args[2];

        PopEnemyParam enemyParam = GetPopEnemyParam(key);
        if (enemyParam != null)
        {
            // The single range value is used for both X and Z, giving a square area, unlike
            // PopEnemyRandomPositionXZ.
            PopEnemyRandomPosition(enemyParam, range, range, effectId);
        }
    }


    /// <summary>
    /// HP が一定割合減る毎に指定した数を範囲内のランダムな位置に指定した数だけをポップさせる
    /// PopEnemyDependHPRateRandom(int key, int range ,int effectId)
    /// </summary>
    protected void PopEnemyDependHPRateRandomOrdering(object[] args)
    {
        // Argument order here is key, range, effectId, which differs from the XZ variant where
        // effectId comes second.
        int key = (int)args[0];
        int range = (int)args[1];
        int effectId = (int)args[2];

        PopEnemyDependHPRateRandom(key, range, effectId);
    }

    /// <summary>
    /// HP が一定割合減る毎に指定した数を範囲内のランダムな位置に指定した数だけをポップさせる
    /// PopEnemyDependHPRateRandom(int key, int range ,int effectId)
    /// PopEnemyDependHPRateRandomOrdering経由でこの関数
    /// </summary>
    private void PopEnemyDependHPRateRandom(int key, int range ,int effectId)
    {
        PopEnemyParam enemyParam = GetPopEnemyParam(key);
        if (enemyParam == null) { return; }

        // rate is the step in percent between thresholds, and checkRate is the next threshold
        // still to cross.
        int rate = popEnemyHPRate;      //減少率
        int checkRate = popEnemyCheckHPRate;
        int keepValue = 0;
        int popCount = 0;
        // Walks down the thresholds until one is above current HP. Example with MaxHp 1000, rate
        // 25, checkRate 75 and Hp 400: 750 and 500 are not below 400, so popCount becomes 2. At 25
        // the value 250 is below 400, so 25 is stored and the loop ends.
        while( checkRate > 0 )
        {
            // The percentage is turned into absolute HP and truncated to int. Because the test is
            // strict, HP exactly on a threshold counts as crossed.
            keepValue = (int)(checkRate * 0.01f * MaxHp);
            if( keepValue < Hp )
            {
                popEnemyCheckHPRate = checkRate;
                break;
            }

            ++popCount;
            checkRate -= rate;  //次の閾値をセット
        }

        // The crossed-threshold count is clamped by the param before being used as this pop's
        // count. When no threshold was crossed the count is 0, and the pop call still runs with
        // that value.
        enemyParam.OncePopCount = enemyParam.GetPopEnemyCountMaxClamp(popCount);
        PopEnemyRandomPosition(enemyParam, range, range, effectId);

        //終了チェック
        if (checkRate <= 0)
        {
            popEnemyCheckHPRate = 0;
        }
    }

    /// <summary>
    /// HP POP の準備(ポップ密度とかの準備、開始地点セット)
    /// hp===============開始点
    /// rate===============１回あたりの減少量
    /// </summary>
    private void SetupPopEnemyDependHPRate(int rate)
    {
        // With rate 25 the search starts at 75 percent, not 100, since 100 would always be reached
        // at full HP.
        popEnemyHPRate = rate;
        popEnemyCheckHPRate = GetNextPopEnemyHPRate(rate, 100 - rate);
    }

    /// <summary>
    /// HP POP の最初のHP　テストの hpRate 引数を開始地点に指定したい時
    /// </summary>
    private int GetNextPopEnemyHPRate(int rate, int startCheckHpRate)
    {
        int keepValue = 0;
        int checkRate = startCheckHpRate;
        // Same threshold walk as PopEnemyDependHPRateRandom, but it only finds the first threshold
        // still below current HP and counts nothing. With MaxHp 1000 and Hp 600 from 75 at step
        // 25, it returns 50. A result of 0 or below means none remain.
        while (checkRate > 0)
        {
            keepValue = (int)(checkRate * 0.01f * MaxHp);
            if (keepValue < Hp)
            {
                break;
            }

            checkRate -= rate;  //次の閾値をセット
        }

        return checkRate;
    }

    /// <summary>
    /// ポップした敵が死んだとき
    /// </summary>
    public virtual void OnDeadPopedEnemy()
    {

    }

    /// <summary>
    /// センサーエリア範囲内にいるプレイヤーを取得
    /// </summary>
    private List<Character> GetPlayersInsideSensorArea()
    {
        // Without a sensor area this returns an empty list instead of null, so callers can iterate
        // without a check.
        if (SensorArea == null) { return new List<Character>(); }

        List<Character> characters = GetCharactersInsideSensorArea();
        List<Character> ret = new List<Character>();
        foreach (Character chara in characters)
        {
            // Keeps everything whose IsEnemy() is not true, so anything not flagged as an enemy is
            // collected along with players.
            if (chara.IsEnemy() != true)
            {
                ret.Add(chara);
            }
        }
        return ret;
    }

	// ルール適用 
	public void	ApplyRule()
	{
		// Nothing happens outside a valid in-game session or without a current attack with a
		// positive ID, since that ID indexes AttackTable.Datas.
		if( ! Singleton<InGameManager>.IsValid() )	{ return; }
		if( currentAttack == null )	{ return; }
		if( currentAttack.attackId <= 0 )	{ return; }

		// Normally filled by DrawRoulette, so damage hits the players shown in the roulette at
		// that moment. The list is only gathered here if DrawRoulette never ran. It is not cleared
		// afterwards, so a later ApplyRule reuses it until DrawRoulette runs again.
		if( ruleApplyCharas == null )
		{
			ruleApplyCharas = GetPlayersInsideSensorArea();
		}

		AttackTable.Data	attackTableData = AttackTable.Datas[ currentAttack.attackId ];

		float widthScale = 1.0f;
		foreach( var chara in ruleApplyCharas )
		{
			// Builds a box collision per player from the attack table data with zero offsets and
			// width scale 1, and applies it directly through BeHurt. This skips any real overlap
			// test.
			AttackCollision attackCollision = AttackCollision.CreateAttackBoxCollision( this, chara.gameObject, attackTableData, 0, Vector3.zero, Vector3.zero, string.Empty, widthScale );
			chara.BeHurt( chara.gameObject, attackCollision );
		}

		// 範囲表示エフェクト削除
		DeleteRouletteEffect();
	}

	// ルール範囲表示エフェクト描画
	public void	DrawRoulette( int effId )
	{
		if( effId <= 0 )	{ return; }

		// Captures the current sensor-area players. ApplyRule later damages this same list, even
		// if players have since left the area.
		ruleApplyCharas = GetPlayersInsideSensorArea();

		foreach( var chara in ruleApplyCharas )
		{
			Transform	parentTransform = chara.statusTransform;
			// One effect per player, parented to the player's status transform. Effects that fail
			// to create are skipped, so the list may hold fewer entries than there are players.
			EffectController	effect = Singleton<EffectManager>.I.Create( effId, parentTransform );
			if( effect == null )	{ continue; }

			effect.Parent			= parentTransform;
			effect.LocalPosition	= Vector3.zero;
			effect.LocalScale		= Vector3.one;
			// Centred on the parent at unit scale with isDependRotation set to false, and kept in
			// rouletteEffectList so DeleteRouletteEffect can stop them.
			effect.isDependRotation	= false;

			rouletteEffectList.Add( effect );
		}
	}

	/// <summary>
	/// Stops every tracked roulette effect and empties the list, so repeated calls are harmless.
	/// </summary>
	protected	void	DeleteRouletteEffect()
	{
		foreach( EffectController effect in rouletteEffectList )
		{
			StopEffect( effect );
		}
		rouletteEffectList.Clear();
	}

    /// <summary>
    /// 爆弾ばらまき攻撃。
    /// 必ず[0]:index, [1]:speed, [2]:num, [3]:shootAreaOffset (shootAreaOffsetはnullの場合があるので配列長判定からの読み込み))その順であること
    /// </summary>
    public void DropBullet(object[] args)
    {
        int index          = (int)args[0];
        float speed        = (float)args[1];
        int num            = (int)args[2];
        // The offset slot is optional: with three or fewer arguments the drop height defaults to
        // 5.
        float shootAreaOffset = (args.Length <= 3) ? 5.0f : (float)args[3];

        // The drop point defaults to 2 units in front of the monster and is replaced by the
        // target's position when there is a target. It is then raised by the offset, so bullets
        // fall straight down from above that spot.
        Vector3 pos = myTransform.position + myTransform.rotation * (Vector3.forward * 2);
        if(this.TargetObject != null)
        {
            pos = this.TargetObject.myTransform.position;
        }

        pos += (Vector3.up * shootAreaOffset);

        // Stays -1 unless the current state is a CharacterStateAction. The ID is copied onto the
        // bullet's collision so its hits are tied to the skill.
        int skillId = -1;
        if(this.StateContext != null && this.StateContext.CurrentState != null)
        {
            CharacterStateAction action = this.StateContext.CurrentState as CharacterStateAction;
            if(action != null)
            {
                skillId = action.SkillId;
            }
        }

        // index selects an entry in currentAttack.hitDatas, which supplies both the bullet data
        // and its damage.
        int damage=GetAttackValue(currentAttack.hitDatas[index]);
        BulletController bullet = Shoot(
                                     currentAttack.hitDatas[index],
                                     num,
                                     speed,
                                     pos,
                                     Util.LookRotation(Vector3.down),
                                     damage,
                                     Hit,
                                     myTransform,
                                     false,
                                     0.0f,
                                     DEFAULT_WARP_MOVE_RATE,
                                     false,
                                     false);
        if(bullet.attackCollision != null)
        {
            bullet.attackCollision.skillId = skillId;
        }

    }

    #region 操作系

    /// <summary>
    ///      タイムスケールを変えます
    /// </summary>
    protected void SetTimeScale(float scale)
    {
        Singleton<TimeManager>.I.SetTimeScale(scale);
    }

    /// <summary>
    ///      プレイヤー操作(有効/無効)
    /// </summary>
    private void SetPlayerControl(bool enable)
    {
        // Only the local player's character is affected; other players' controllers are untouched.
        Character chara = Singleton<CharacterManager>.I.myChara;
        if (chara == null)
        {
            return;
        }
        UserController uc = (chara.controller as UserController);
        if (uc != null)
        {
            // Disabling also resets the normal-attack combo index and clears a queued roll, so the
            // player resumes from a neutral state when control returns.
            uc.enabled = enable;
            if( enable == false )
            {
                uc.NormalAttackIndex = 0;
                uc.IsInvokeNextRolling = false;
            }
        }
    }

    #endregion //操作系


    /// <summary>
    /// 全プレイヤーを強制的に移動させる
    /// </summary>
	public void ForceMoveAllPlayerToStartPos( object[] args )
	{
        // Expects float speed, float time, float near distance and bool isPromise, in that order.
        float moveSpeed = (float)args[0];
        float time = (float)args[1];
        float nearDist = (float)args[2];
        bool isPromise = (bool)args[3];

        List<Character> playerList = Singleton<CharacterManager>.I.GetUserPlayers();
        for (int i = 0, Max = playerList.Count; i < Max; ++i)
        {
            // Players that are not Player instances, are inactive in the hierarchy, lack a
            // CharacterController, or are ghosts are not moved.
            Player player = playerList[i] as Player;
            if (player == null)
            {
                continue;
            }

            if (!player.gameObject.activeInHierarchy)
            {
                continue;
            }

            if (player.characterController == null)
            {
                continue;
            }

            if (player.IsGhost)
            {
                continue;
            }

            Vector3 destination = Singleton<StageManager>.I.GetResetPosition(player);
            Character parentChara = null;
            // A player parented under another Character moves that parent instead, so the player
            // travels with it. Otherwise the player itself is moved.
            if (player.myTransform.parent != null)
            {
                parentChara = player.myTransform.parent.GetComponentInParent<Character>();

                if (parentChara != null)
                {
                    SimpleMoveCharacter(parentChara, destination, moveSpeed, time, nearDist, isPromise);
                }
            }

            if (parentChara == null)
            {
                SimpleMoveCharacter(player, destination, moveSpeed, time, nearDist, isPromise);
            }
        }
	}

    /// <summary>
    /// 指定したキャラクターを指定した座標まで強制的に移動させます
    /// </summary>
    private void SimpleMoveCharacter(Character chara, Vector3 targetPos, float moveSpeed, float time, float nearDist, bool isPromise)
    {
        // Reuses an existing mover component or adds one. Every setting is overwritten, so a new
        // call replaces any move already in progress on that character.
        CharacterSimpleMove simpleMover = chara.GetComponent<CharacterSimpleMove>();
        if (simpleMover == null)
        {
            simpleMover = chara.gameObject.AddComponent<CharacterSimpleMove>() as CharacterSimpleMove;
        }

        simpleMover.Owner = chara;
        simpleMover.TargetPosition = targetPos;
        simpleMover.MoveSpeed = moveSpeed;
        simpleMover.Timer = time;
        simpleMover.NearDistance = nearDist;
        simpleMover.IsPromise = isPromise;
    }

    private void SimpleMoveCharacterTargetForward(Character chara, float angleY, float distance, float moveSpeed, float time, float nearDist, bool isPromise)
    {
        if (this.TargetObject == null)
        {
            return;
        }

        CharacterSimpleMove simpleMover = chara.GetComponent<CharacterSimpleMove>();
        if (simpleMover == null)
        {
            simpleMover = chara.gameObject.AddComponent<CharacterSimpleMove>() as CharacterSimpleMove;
        }

        // The offset is turned by the target's rotation plus angleY around Y. For example, angleY
        // 0 and distance 3 give a point 3 units in front of the target, and angleY 180 one behind
        // it.
        Vector3 targetPos = this.TargetObject.myTransform.position
                             + this.TargetObject.myTransform.rotation * Quaternion.Euler(0.0f, angleY, 0.0f)
                             * Vector3.forward * distance;
        // The raw point is passed to CharacterUtility.CorrectPosition with the target's position
        // and this monster before use.
        targetPos = CharacterUtility.CorrectPosition(targetPos, this.TargetObject.myTransform.position, this);

        simpleMover.Owner = chara;
        simpleMover.TargetPosition = targetPos;
        simpleMover.MoveSpeed = moveSpeed;
        simpleMover.Timer = time;
        simpleMover.NearDistance = nearDist;
        simpleMover.IsPromise = isPromise;
    }

    
    /// <summary>
    /// 自身を指定した座標まで強制的に移動させます
    /// </summary>
    protected void SimpleMoveCharacterOrdering(object[] args)
    {
        // Slot 0 is an "x,y,z" string parsed with int.Parse, so only whole numbers work. "10,0,-5"
        // becomes (10, 0, -5), while "1.5,0,0" throws FormatException.
        string[] posStr = ((string)args[0]).Split( new char[] { ',' } );
        Vector3 targetPos = new Vector3(int.Parse(posStr[0]),
                                        int.Parse(posStr[1]),
                                        int.Parse(posStr[2]));

        float moveSpeed = (float)args[1];
        float time = (float)args[2];
        float nearDist = (float)args[3];
        bool isPromise = (bool)args[4];

        SimpleMoveCharacter(this, targetPos, moveSpeed, time, nearDist, isPromise);
    }

    /// <summary>
    /// ターゲットから指定した距離移動させます
    /// </summary>
    /// <param name="args"></param>
    protected void SimpleMoveCharacterTargetForwardOrdering(object[] args)
    {
        // Expects floats angleY, distance, moveSpeed, time and nearDist, then a bool isPromise.
        // Nothing moves if there is no target.
        float angleY = (float)args[0];
        float distance = (float)args[1];

        float moveSpeed = (float)args[2];
        float time = (float)args[3];
        float nearDist = (float)args[4];
        bool isPromise = (bool)args[5];

        SimpleMoveCharacterTargetForward(this, angleY, distance, moveSpeed, time, nearDist, isPromise);
    }

    public void ResetHitScoreAttackGauge()
    {
        // Skipped when no in-game manager is valid.
        if (!Singleton<InGameManager>.IsValid())
        {
            return;
        }

        Singleton<InGameManager>.I.QuestTypeEventController.ResetHitScoreAttackGauge();
    }


    protected void SetColliderSize(object[] args)
    {
        // Slot 0 chooses reset or resize; slot 1 is the new radius and is ignored on reset.
        bool reset = (bool)args[0];
        float offset = (float)args[1];

        if (characterController != null)
        {
            if (reset)
            {
                // コライダーの大きさをゲーム開始時点に再設定する.
                characterController.radius = m_DefaultControllerRadius;
                characterController.center = m_DefaultControllerCenterPos;
            }
            else
            {
                // ゲ-ム開始時点のコライダーの大きさを保存する.
                m_DefaultControllerRadius = characterController.radius;
                m_DefaultControllerCenterPos = characterController.center;

                // コライダーの大きさの設定.
                characterController.radius = offset;

                // The height is never changed. When the new diameter exceeds it, the center is
                // raised by half the excess. With height 2 and radius 1.5 the diameter is 3, so
                // the center rises by 0.5.
                float newHeight = offset * 2;
                if (newHeight > characterController.height)
                {
                    characterController.center += new Vector3(0, (newHeight - characterController.height) * 0.5f, 0);
                }
            }
        }
    }

    protected void EndBarrierSafely()
    {
        // Does nothing unless that status exists and is the barrier type. Otherwise it ends the
        // barrier through its own timeout path.
        CharacterStatusDefenceChangeDamageBarrier barrier = GetStatus(Refer.Status.DefenceChangeDamageBarrier) as CharacterStatusDefenceChangeDamageBarrier;
        if (barrier != null)
        {
            barrier.OnTimeupStatus();
        }
    }


    /// <summary>
    /// HP割合ダメージによるHit反応を無効化する
    /// </summary>
    public void SetDisableHpRateDamageHit()
    {
        // Only sets the flag on stageEnemyData; its effect depends on code that reads
        // isHpRateDamageHit.
        stageEnemyData.isHpRateDamageHit = true;
    }

    /// <summary>
    /// 現在位置をセーブする。Yの入力は無効
    /// </summary>
    private void SavePosition()
    {
        // All three axes are stored, but GoBackToSavePosition ignores the stored Y.
        this.savedPosition = this.myTransform.position;
    }

    /// <summary>
    /// セーブしてあった位置に戻る。Yの入力は無効
    /// </summary>
    private void GoBackToSavePosition()
    {
        // Keeps the current height, so only X and Z return to the saved spot.
        this.savedPosition.y = this.myTransform.position.y;
        this.myTransform.position = this.savedPosition;
    }


	#region ”弾丸発射”を隠すだけのラッパー群
	/// <summary>
	/// ターゲットに向けて弾を発射します
	/// </summary>
	/// <param name="args"></param>
	/// <returns></returns>
	public virtual BulletController OmegaShootBulletAtTarget(object[] args)
	{
		// Expects eight arguments in order: int index, int count, float speed, float range, string
		// muzzle name, Vector3 offset, float show time and float hide time.
		int bulletIndex = (int)args[ 0 ];
		int shootCount = (int)args[ 1 ];
		float speed = (float)args[ 2 ];
		float shootAreaRange = (float)args[ 3 ];
		string muzzleObjectName = (string)args[ 4 ];
		Vector3 offset = (Vector3)args[ 5 ];
		float showTime = (float)args[ 6 ];
		float hideTime = (float)args[ 7 ];

		// Returns null when no attack is active, so callers must handle a null result.
		if( currentAttack == null )
		{
			return null;
		}

		BulletController bulletController = Shoot(
			bulletIndex,
			shootCount,
			speed,
			shootAreaRange,
			muzzleObjectName,
			offset,
			true,
			0.0f,
			DEFAULT_WARP_MOVE_RATE,
			false,
			false );

		// Only curve bullets get an end point, aimed at the target position with ease-in-sine over
		// the show and hide times. Other bullet types fly unchanged.
		CurveBulletController pCurve = bulletController as CurveBulletController;
		if( pCurve != null )
		{
			pCurve.SetupEndPosition(
				GetTargetPosition(),
				iTween.EaseType.easeInSine,
				showTime,
				hideTime
			);
		}

		return bulletController;
	}

    public void SetMoveUniformlyToTarget(object[] args)
    {
        float time = (float)args[0];
        float moveTargetUniformlyRange = (float)args[1];
        float nearDistance = (float)args[2];

        if (TargetObject != null && time > 0.0f)
        {
            // Needs a target and a positive time; otherwise uniform movement is not set.
            Vector3 direction = Vector3.Normalize(TargetObject.myTransform.position - myTransform.position);
            float distance = Vector3.Distance(TargetObject.myTransform.position, myTransform.position) - nearDistance;

            distance = (distance > moveTargetUniformlyRange) ? moveTargetUniformlyRange : distance;

            // The distance is reduced by nearDistance, capped at the range, and divided by time. A
            // target 12 away with near distance 2, range 8 and time 2 gives 10, capped to 8, so
            // the value is 4.
            float stateTime = distance / time;
            SetMoveUniformly(stateTime);
        }
    }
	#endregion

    public void PlayBgmStoppableFromAction(string name)
    {
        // 同じ中断可能BGMが流れていなければ再生

        bool isChange = false;

        // Asking for the BGM already playing changes nothing. A different name resets the current
        // one first. With nothing playing, the new one starts straight away.
        if (m_playingBGM != null)    // nullでなければ流れているBGMを取得
        {
            if (!m_playingBGM.name.Equals(name))
            {
                Singleton<StageManager>.I.ResetBGM(m_playingBGM);
                m_playingBGM = null;
                isChange = true;
            }
        }
        else
        {
            isChange = true;
        }

        if (isChange)
        {
            // Started at stage-event priority; the returned object is kept so
            // StopBgmStoppableFromAction can reset it later.
            m_playingBGM = Singleton<StageManager>.I.ChangeBGM(name, StageManager.BgmObject.Priority.StageEvent, true);
        }
    }


    public void StopBgmStoppableFromAction()
    {
        // 中断可能BGM終了
        if (m_playingBGM != null)    // nullでなければ流れているBGMを終了、nullにする
        {
            // Clearing the reference lets the next PlayBgmStoppableFromAction start music again.
            Singleton<StageManager>.I.ResetBGM(m_playingBGM);
            m_playingBGM = null;
        }
    }

    private void OnHolderAreaVanished()
    {
        // The hold area vanishes only when the count reaches exactly zero. Calls after that push
        // it below zero and do not vanish it again.
        -- restHoldEnemyNum;
        if (restHoldEnemyNum == 0)
        {
            m_holdArea.Vanish();
        }
    }
}
