/*
 * Runs a middle-sized monster that can swallow its target, spawn vines and placement objects in a
 * forward fan, and raise a timed barrier. Update pins caught characters to CatchTransform, then
 * advances a single timer that counts either the barrier's remaining time or its cooldown.
 * possibleBarrier, isBarrier and the AI's IsPossibleBarrier flag change together through
 * SetPossibleBarrier, SetupBarrier and DestroyBarrier. Catching a character writes it into the
 * AI's Hold parameter, and status effects are ignored while Hold is set. While the barrier is up,
 * hits that are not slip damage and do not come from behind become zero-damage guards.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// マカロンビーン
public class Monster_1002 : MiddleMonster
{
	/// <summary>
	/// SproutDeathFlowers uses this as the limit on how many flower events may exist at once.
	/// </summary>
	private const int ENEMY_SKILLID_BARRIER 			= 10;
	private const float BARRIER_ACTIVE_TIME_MAX 		= 60f;  	// バリアの効果が持続する時間.
	private const float BARRIER_POSSIBLE_TIME_MAX 		= 10f;    	// 次にバリアが使用できるまでの時間.

	private Transform	weakTransform;		// WeakTransform.
	private Transform 	mouseTransform;		// 口のトランスフォーム
	private AttackTable.Data attackDataCatchStart;	// 捕縛開始攻撃設定.
	private AttackTable.Data attackDataPushUpDamage;// スッドンのダメージ設定.
	private AttackTable.Data attackDataCatchEnd;// 捕縛終了攻撃設定.

	/// <summary>
	/// Serves two phases: remaining barrier time while isBarrier is true, and cooldown until the
	/// barrier can be used again while it is false.
	/// </summary>
	private float barrierTimer = 0f;     	// バリアの効果が継続する時間の管理。
	private AISystem.BoolParameter isBarrierParameter;	// Aiで使用する、バリアが使用できるかのフラグ値.
	private bool possibleBarrier = false;              	// バリアを使えるかどうか。
	private bool isBarrier = false;                    	// バリアの効果を得ているかどうか。
	private EffectController m_barrierEffect;           // バリアエフェクト。

	public override bool IsDebuffEnabled
	{
        get { return false; }
	}

	protected override void SetupShadow()
    {
        if (shadows.Count == 0)
        {
            string[] names = {
                "Root",
                "Head",
                "Hand_L",
                "Hand_R",
                "Arm3_L",
                "Arm3_R",
            };
            SearchShadows(names, this.myTransform, ref shadows);
        }
        
        const float HalfExtentsXZ = 0.75f;
        base.SetupShadow(HalfExtentsXZ);
    }
    
    // ワードエリア効果.
    private static int DeathFlowerEventID = 128;

	protected override void Awake()
    {
        base.Awake();

		this.RotateSpeed = 1f;
		// Both lookups happen once; GetWeakPointTransform and EatPlayer depend on them.
		this.weakTransform = this.SearchTransform("Spine1");
		this.mouseTransform = this.SearchTransform("Mouth_pos");
	}

	protected override void Start()
    {
        base.Start();

        // Fetched in Start by skill number. EatDamage, CreatePile's vine and EatRelease use them
        // later, and OnActionEndRelease reads the catch-start attack ID.
        this.attackDataCatchStart = this.GetEnemyAttackDataWithEnemySkillNo((int)eSkillNoType.CatchStart);
		this.attackDataPushUpDamage = this.GetEnemyAttackDataWithEnemySkillNo((int)eSkillNoType.PushUpDamage);
		this.attackDataCatchEnd = this.GetEnemyAttackDataWithEnemySkillNo((int)eSkillNoType.CatchEnd);
	}

    protected override void Update()
    {
        base.Update();

		Character[] catchCharacters = this.GetCatchCharacters();

		// Each frame moves caught characters to the catch point, so they follow the mouth once
		// EatPlayer has set it.
		if(catchCharacters != null && null != CatchTransform)
		{
			foreach(Character targetCharacter in catchCharacters)
			{
				targetCharacter.myTransform.position = this.CatchTransform.position;
			}
		}

		this.UpdateBarrier();
	}

	// キャラクターの状態管理を行う
	public override void Status(StatusData status)
	{
		EnemyAIController aiController = controller as EnemyAIController;
		// When the AI's Hold parameter names an object, the status is dropped entirely.
		if(null != aiController && null != aiController.aiRuntimeController)
		{
			AISystem.GameObjectParameter holdCharacterParameter = aiController.aiRuntimeController.controller.GetParameter("Hold") as AISystem.GameObjectParameter;
			if(null != holdCharacterParameter && null != holdCharacterParameter.Value)
			{
				return;
			}
		}

		// 捕縛中以外は状態異常にかかる.
		base.Status(status);
	}

    protected override void EvaluateStatusData(StatusData status)
    {
        base.EvaluateStatusData(status);

		// Stun, time stop or any bad status breaks the barrier, which also starts its cooldown.
		if(this.isBarrier)
		{
			if(null != GetStatus(Refer.Status.Stun) || this.IsStatusActive(Refer.Status.TimeStop) || SufferFromBadStatuses())
            {
				// バリア破壊.
                DestroyBarrier();
            }
		}
    }

	// WeakTransform はダメージポイントの位置を示しています。
	public override Transform GetWeakPointTransform(StageObject attacker)
	{
		// Always returns the Spine1 transform, whatever the attacker.
		return this.weakTransform;
	}

    // UIエリア生成.
    public void CreateSeedAngleArea(object[] args)
    {
        float uiRadius = (float)args[0];
        float uiAngle = (float)args[1];
        float delayTime = (float)args[2];
        // Stored in effectArea so SproutDeathFlowers can read its radius and degree and then erase
        // it. This method must therefore run before that one.
        this.effectArea = this.CreateAngleArea(uiRadius, uiAngle, delayTime, Color.white);
        this.effectArea.gameObject.name = "SeedArea";
    }

    // ワードエリア発生.
    public void SproutDeathFlowers()
    {
        List<StageEvent> searchEvent = Singleton<StageManager>.I.SearchEvents(DeathFlowerEventID);

        // Spawns only the missing flowers. With 7 existing events, i runs 7, 8 and 9, so three are
        // placed.
        int nowMax = ENEMY_SKILLID_BARRIER - searchEvent.Count;
        if(nowMax > 0)
        {
            int delayCount = 0;
            for (int i = searchEvent.Count; i < ENEMY_SKILLID_BARRIER; ++i)
            {
				// Each flower lands at a random distance from a quarter of the radius to the full
				// radius, at a random angle inside the fan around the monster's facing. A radius
				// of 8 gives 2 to 8 units.
				Vector3 createPosVec = Vector3.forward * Random.Range(this.effectArea.radius * 0.25f, this.effectArea.radius);
				Vector3 position = this.myTransform.position + (this.myTransform.rotation * Quaternion.Euler(0f, Random.Range(-this.effectArea.degree * 0.5f, this.effectArea.degree * 0.5f), 0f)) * createPosVec;

				Vector3 up = position - this.myTransform.position;
				up.y = 0f;
				// Each flower faces outward from the monster with up to 15 degrees of random yaw
				// and starts at zero scale. It then pops to full size, each tween starting 0.2 s
				// after the previous one.
				StageObject createObject = Singleton<StageManager>.I.PopPlacementObject(10013, position, Util.LookRotation(up) * Quaternion.Euler(0f, Random.Range(-15f, 15f), 0f), new Vector3(0, 0, 0), DeathFlowerEventID, -1);

                iTween.ScaleTo(createObject.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.5f, "delay", delayCount * 0.2f, "easetype", iTween.EaseType.easeOutBack));
                delayCount++;
            }
        }

        // The fan area is erased even when no flower was needed.
        this.EraseAngleArea(this.effectArea, 0.5f);
    }

    // ツタ出現.
    public void CreatePile(object[] args)
    {
		if(null == TargetObject)
			return;

		float wait = (float)args[0];
		string objectName = (string)args[1];

		// The target's position is captured now, so the vine appears where the target stood at
		// this call, after wait seconds.
		StartCoroutine(this.ProcessPilie(TargetObject.myTransform.position, wait, objectName));
    }

    IEnumerator ProcessPilie(Vector3 pos, float wait, string objectName)
    {
        yield return new WaitForSeconds(wait);

		Singleton<SoundManager>.I.PlaySplitSE(SoundManager.DirectActionSe.se_as_11002202_e, false);

		// Characters 4 to 11 of objectName are parsed as the placement ID. The result is cast to
		// AgaveVine and given this monster as owner and the push-up hit data.
		AgaveVine vineObject = (AgaveVine)Singleton<StageManager>.I.PopPlacementObject(int.Parse(objectName.Substring(4, 8)), pos, Quaternion.identity, Vector3.one, -1, -1);
        vineObject.Owner = this;
		vineObject.HitData = this.attackDataPushUpDamage.hitDatas[0];
	}

	// ベースキャラクターを食べる.
	public void EatPlayer(float radius)
	{
		// The catch transform is set to the mouth before any check, so it stays set even when
		// nothing is caught.
		this.SetCatchTransform(this.mouseTransform);

		// ターゲットがnullもしくは死亡している場合は食う対象にはならない.
		if(null == TargetObject || TargetObject.IsDead() == true)
			return;

		// リンク時とスタンドアロンでない場合（救出などされた他スレッド　）は食うことが出来ない.
		if(TargetObject.IsOriginal == false && TargetObject.IsStandalone == false)
			return;

		// 捕獲座標が用意できない場合は食うことが出来ない.
		if(null == this.mouseTransform)
			return;

		// 捕食範囲外の場合は食うことが出来ない.
		if((TargetObject.myTransform.position - this.mouseTransform.position).sqrMagnitude >= radius * radius)
			return;

		// キャラクター以外は食うことが出来ない（ステージオブジェクトや破片は食えない）.
		Character targetCharacter = TargetObject as Character;
		if(null == targetCharacter)
			return;

		// 上記の条件をくぐりぬけたら食える.
		this.CatchCharacter(targetCharacter);
	}

	// 離す
	public void EatRelease(int attackId)
	{
		Character[] targetCharacters = GetCatchCharacters();
		if(null == targetCharacters)
			return;

		foreach(Character targetCharacter in targetCharacters)
		{
			// Each caught character takes a catch-end hit from a unit box collision lasting 0.1
			// before all are released.
			AttackCollision ac = AttackCollision.CreateAttackBoxCollision(this, gameObject, this.attackDataCatchEnd, attackId, Vector3.zero, Vector3.one, string.Empty, 0.1f);
			targetCharacter.BeHurt(targetCharacter.GetWeakPointTransform(this).gameObject, ac);
		}

		// ステージにリリースする.
		ReleaseAllCatchCharacter(true);
	}

	// ダメージ
	public void EatDamage(int attackId)
	{
		Character[] targetCharacters = this.GetCatchCharacters();
		if(null == targetCharacters)
			return;

		foreach(Character targetCharacter in targetCharacters)
		{
			// Same as EatRelease but with catch-start settings and no release, so it can repeat
			// while holding.
			AttackCollision ac = AttackCollision.CreateAttackBoxCollision(this, gameObject, attackDataCatchStart, attackId, Vector3.zero, Vector3.one, string.Empty, 0.1f);
			targetCharacter.BeHurt(targetCharacter.GetWeakPointTransform(this).gameObject, ac);
		}
	}

	// 捕縛開始
	protected override void OnCatchCharacter(Character target)
	{
		base.OnCatchCharacter(target);

		// 捕食中の対象はScaleを0にしちゃうぜ ﾋｬﾊｯ☆
		target.myTransform.localScale = Vector3.zero;

		// Only the first caught character is stored in Hold, and InvokeVariableSet notifies the AI
		// runtime of the change.
		EnemyAIController aiController = controller as EnemyAIController;
		if(null != aiController && null != aiController.aiRuntimeController)
		{
			AISystem.GameObjectParameter holdCharacterParameter = aiController.aiRuntimeController.controller.GetParameter("Hold") as AISystem.GameObjectParameter;
			if(holdCharacterParameter != null)
			{
				Character[] targets = GetCatchCharacters();
				if(targets != null && 0 < targets.Length)
				{
					holdCharacterParameter.Value = targets[0].gameObject;
					// パラメータの値が変更されたのでコールバックする
					aiController.aiRuntimeController.InvokeVariableSet( );
				}
			}
		}
	}

	// 捕縛終了
	protected override void OnReleaseCatchCharacter(Character target)
	{
		base.OnReleaseCatchCharacter(target);

		EnemyAIController aiController = controller as EnemyAIController;
		if(null != aiController && null != aiController.aiRuntimeController)
		{
			AISystem.GameObjectParameter holdCharacterParameter = aiController.aiRuntimeController.controller.GetParameter("Hold") as AISystem.GameObjectParameter;
			if(holdCharacterParameter != null)
			{
				// Clearing Hold lets Status apply effects again.
				holdCharacterParameter.Value = null;
			}
		}
	}

	// アクション終了（Override）
    protected override void OnActionEndRelease(ActionSkillTable.Data skill)
    {
	    // 捕食状態の時はStun/Freeze/Sleepにかかることがあるので、次の行動に移行させない.
	    if(IsActingAction() == false && skill != null && skill.attackIds.Contains(this.attackDataCatchStart.attackId))
		    return;

		base.OnActionEndRelease(skill);
    }

	// ダメージを受けた際の処理.
	public override int Damage(DamageData damage)
	{
		// バリア状態の場合はガードノックバックになるよ💛 ﾋｬﾊｯ☆
		if(this.isBarrier == true && damage.IsSlipDamage == false && CharacterUtility.IsBack(damage.Attacker, this) == false)
        {
			// ジャスト回避できないので、クリティカルはガードノックバックとみなす.
			if(!damage.IsCritical || !Singleton<GlobalDataManager>.I.m_Player.info.isNewHitSpecification)
			{
				// A guarded hit plays the guard sound and zeroes both damage values, but still
				// passes through base.Damage with IsGuard set. Critical hits are guarded only
				// while the player's isNewHitSpecification flag is off.
				Singleton<SoundManager>.I.Play(SoundManager.SE.guard, false);

				damage.IsGuard = true;
				damage.DamageValue = 0;
				damage.ElementDamageValue = 0;
			}
        }

		return base.Damage(damage);
	}

	// 存在が消えるときに呼ばれる.
	protected override void OnDestroy()
	{
		// エフェクトを止める.
		this.StopBarrierEffect();

		base.OnDestroy();
	}

	// バリアを使えるかどうか設定する。AI から呼ばれます。
	public void SetPossibleBarrier(bool enable)
	{
		// The AI flag is looked up once. Until it is found, calls change nothing, possibleBarrier
		// included.
		if(null == this.isBarrierParameter)
		{
			EnemyAIController ai = this.controller as EnemyAIController;
			if(null != ai)
			{
				AIRuntimeController runtimeAi = ai.aiRuntimeController;
				if(null != runtimeAi)
				{
					this.isBarrierParameter = runtimeAi.controller.GetParameter("IsPossibleBarrier") as AISystem.BoolParameter;
				}
			}
		}

		if(null != this.isBarrierParameter)
		{
			// バリアを使えるかどうか設定.
			this.possibleBarrier = enable;
			this.isBarrierParameter.Value = enable;
		}
	}

	// バリア状態更新.
	public void UpdateBarrier()
	{
		if(this.isBarrier == false)
		{
			// バリア状態じゃない・・・でクールタイムが終わっていない場合はクールタイムを進める.
			if(this.possibleBarrier == false)
			{
				// Cooldown: after DestroyBarrier sets 10, about 10 seconds of 3D time pass before
				// SetPossibleBarrier(true). If the AI flag cannot be found, possibleBarrier stays
				// false and this retries every frame.
				if(0f < this.barrierTimer)
				{
					this.barrierTimer -= Singleton<TimeManager>.I.DeltaTime3D;
				}

				// クールタイムが終わったら復帰.
				if(this.barrierTimer <= 0f)
				{
					this.SetPossibleBarrier(true);
				}
			}
		}
		else
		{
			// バリア状態は効果時間を更新.
			if(0f < this.barrierTimer)
			{
				// The barrier lasts BARRIER_ACTIVE_TIME_MAX, 60 seconds, unless a status breaks it
				// earlier.
				this.barrierTimer -= Singleton<TimeManager>.I.DeltaTime3D;
				if(this.barrierTimer <= 0f)
				{
					this.DestroyBarrier();
				}
			}
		}
	}

	// バリア開始 ( AI から実行されます )
	public void StartBarrier(int skillId)
	{
		// Returns early when the lookup gives 0.
		int enemySkillId = this.GetEnemySkillId(skillId);
		if(enemySkillId == 0)
			return;

		MonsterStateModeChange modeChange = new MonsterStateModeChange(this);
		// BarrierStart is the id OnModeChange checks before calling SetupBarrier.
		modeChange.Setup((int)eMode.BarrierStart, enemySkillId, 0);
		StateContext.SetState(modeChange);
	}

	// SetMode (Barrier チェック用)
    private enum eMode
    {
        BarrierStart = 0,
        BarrierEnd   = 1,
    }

	// バリア生成.
	private void SetupBarrier()
	{
		// Ignored while already active, so the timer is not refilled.
		if(this.isBarrier == true)
			return;

    	this.isBarrier = true;

    	// Blocks further barrier use, then replaces any old effect with a new one scaled to the
    	// monster.
    	this.SetPossibleBarrier(false);

        this.StopBarrierEffect();
        this.m_barrierEffect = PlayEffect(Monster.Effect.MacaroonBarrier, string.Empty, Vector3.zero);
        if(null != m_barrierEffect)
        {
            this.m_barrierEffect.LocalScale = this.myTransform.localScale;
            this.m_barrierEffect.PlayDefault();
        }

		this.barrierTimer = BARRIER_ACTIVE_TIME_MAX;
	}

	// バリア 破壊.
	private void DestroyBarrier()
	{
		// Sets a 10-second cooldown without touching possibleBarrier; UpdateBarrier restores that
		// flag when the timer runs out.
		this.isBarrier = false;

		// エフェクトを止める.
		this.StopBarrierEffect();

		// クールタイムに入る.
		this.barrierTimer = BARRIER_POSSIBLE_TIME_MAX;
	}

	// バリアエフェクト停止.
	private void StopBarrierEffect()
	{
		if(this.m_barrierEffect == null)
        {
            return;
		}

        this.StopEffect(this.m_barrierEffect);
        this.m_barrierEffect = null;
	}

	// モードを変更する.
	public override void OnModeChange(int id)
	{
		if(id == (int)eMode.BarrierStart)
	    {
		    // バリア開始.
		    this.SetupBarrier();
	    }
	}

	// スキルNoを指定して、攻撃設定を取得する
	private enum eSkillNoType
	{
		/// <summary>
		/// Skill numbers passed to GetEnemyAttackDataWithEnemySkillNo in Start.
		/// </summary>
		CatchStart = 4,	// 捕縛開始.
		PushUpDamage = 5,	// 拳のダメージ.
		CatchEnd = 6,	// 捕縛終了.
	}
}
