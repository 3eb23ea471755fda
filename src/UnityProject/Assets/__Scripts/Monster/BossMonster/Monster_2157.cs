/*
 * A boss with a damage barrier, mode changes and timed checks for shocked characters on other
 * teams. While the barrier bool parameter is true, normal, element and HP-rate damage are clamped
 * between zero and an int parameter filled at Start from GetMonsterBarrierLife. Reported monster
 * data comes from the active defence parameter set when one exists, and the idle, stun and
 * exclamation behaviour is gated on bool parameters. Each Update counts down a check interval;
 * when it lapses, the sensor area is scanned and a trigger message is sent if anyone matches.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Monster_2157 : BossMonster
{
	/// <summary>
	/// Skill index handed to the mode-change behaviour created in SetupBehaviour.
	/// </summary>
	private const int ATTACK_ID_INDEX_CHANGE_MODE = 9;
	/// <summary>
	/// Receives the value of CountSummonEnemies whenever OnDeadPopedEnemy runs.
	/// </summary>
	private const string PARAM_KEY_SUMMON_ENEMIES = "PK_SumCount";
	private const string PARAM_KEY_HAS_BARRIER = "PK_HasBarrier";
	private const string PARAM_KEY_CLAMP_DAMAGE = "PK_ClampDamage";
	private const string PARAM_KEY_IS_DOWN = "PK_IsDown";
	private const string PARAM_KEY_IS_SHOW_MARK = "PK_IsShowMark";

	private static readonly string[] execActionObjectName =
	{
		"SetTargetable",
		"SetHitMode",
		"SetNodeActive",
		"Visible",
		"SetupRotateSpeed",
		"SetupDefenceDataParam",
		"EndBarrierSafely",
		"MoveToSpawnPoint",
		"DestroyAngryEffect",
		"ResumeAngryEffect",
		"エフェクト再生",
		"エフェクト停止",
		"モンスターパラメータBool設定",
		"モンスターパラメータInt設定"
	};
	
	/// <summary>
	/// Countdown to the next sensor check and the period between checks; both start at 0, and a
	/// period of 0 turns checking off.
	/// </summary>
	private float m_penaltyCheckInterval;
	private float m_penaltyCheckIntervalMax;

	/// <summary>
	/// Looked up once in Awake; when absent, weak-point requests fall back to the base transform.
	/// </summary>
	private Transform m_weakPointTrans;

	/// <summary>
	/// Reused list, cleared and refilled on each sensor check with the characters that passed the
	/// filter.
	/// </summary>
	private List<Character> m_penaltyTargets = new List<Character>();
	
	public override string[] ForceExecActionObjectName()
	{
		return execActionObjectName;
	}

	protected override void Awake()
	{
		base.Awake();
		m_weakPointTrans = SearchTransform( "WeakPoint", false );
	}
	
	protected override void Start()
	{
		base.Start();
		Setup();
	}

	protected override void Update()
	{
		base.Update();
		CheckPenaltyTarget();
	}

	//---------------------------------------------

	public override void SetupBehaviour()
	{
		base.SetupBehaviour();
		// Both behaviours are added after the base set, and the mode-change one is given the skill
		// index it uses.
		behaviourAvoidInstantDeath = CreateBehaviour( MonsterBehaviour.BehaviourType.AvoidInstantDeath ) as MonsterBehaviourAvoidInstantDeath;

		behaviourChangeMode = CreateBehaviour( MonsterBehaviour.BehaviourType.ChangeMode ) as MonsterBehaviourChangeMode;
		behaviourChangeMode.SkillNo = ATTACK_ID_INDEX_CHANGE_MODE;
	}

	// 死ぬ予定のダメージを受けた。即死を回避するために内部的にHPを回復している。
	// "死ぬ予定のダメージを受けた処理"をトリガさせるためメッセージを送る。
	public override void OnAvoidInstantDeath()
	{
		OnMessageTrriger( "OnAvoidInstantDeath" );
	}

	// アタッチする攻撃で使用しているIDをPlayer に知られないよう、現在のデータのIDに変更する。
	public override MonsterTable.Data GetMonsterData()
	{
		// defenceDataParamCurrentKey selects the active parameter set; without one, the base data
		// is returned.
		DefenceDataParam param = GetDefenceDataParam( defenceDataParamCurrentKey );
		if ( param != null ) {
			return param.MonsterData;
		}
		return base.GetMonsterData();
	}

	protected override int CalculateDamage( DamageData damage )
	{
		int value = base.CalculateDamage( damage );
		// Example: with the barrier on and a clamp of 500, a computed 1200 becomes 500 and a
		// negative value becomes 0; with the barrier off the value passes unchanged.
		if ( this.GetParameter<bool>( PARAM_KEY_HAS_BARRIER ) == true ) {
			value = GetClampDamage( value );
		}
		return value;
	}

	protected override int CalculateElementDamage( DamageData damage )
	{
		int value = base.CalculateElementDamage( damage );
		if ( this.GetParameter<bool>( PARAM_KEY_HAS_BARRIER ) == true ) {
			value = GetClampDamage( value );
		}
		return value;
	}

	protected override void EvaluateHpRateDamage( DamageData damage )
	{
		if ( this.GetParameter<bool>( PARAM_KEY_HAS_BARRIER ) == true ) {
			// HP-rate damage is clamped before the base applies it, while normal and element
			// damage are clamped after the base computes them.
			damage.HpRateDamageValue = GetClampDamage( damage.HpRateDamageValue );
		}
		base.EvaluateHpRateDamage( damage );
	}

	// レイドボスが死んだ時召喚した敵を数えて、それに応じてHP を決める。
	public override void OnDeadPopedEnemy()
	{
		SetParameterInt( PARAM_KEY_SUMMON_ENEMIES, CountSummonEnemies() );
	}

	public override StageObject GetHandlingTargetObject()
	{
		return TargetObject;
	}

	public override bool IsCatchTarget()
	{
		// Delegates to the overload with 0.
		return IsCatchTarget( 0 );
	}

	// 弱点座標にエフェクトを出す。
	public override Transform GetWeakPointTransform( StageObject attacker )
	{
		if ( m_weakPointTrans != null ) {
			return m_weakPointTrans;
		}
		return base.GetWeakPointTransform( attacker );
	}
	
	// モーション
	public override void PlayMotionIdle()
	{
		if ( this.GetParameter<bool>( PARAM_KEY_IS_DOWN ) == true ) {
			// ダウン抽出はアニメーションイベントでやる。
			return;
		}
		base.PlayMotionIdle();
	}
	public override void PlayMotionIdleStun()
	{
		if ( this.GetParameter<bool>( PARAM_KEY_IS_DOWN ) == true ) {
			// ダウン攻撃をスタンすると、アニメーションイベントでensureAprAnimeForced == true にされているのにスタンする。
			return;
		}
		base.PlayMotionIdleStun();
	}
	//--------------------------------------------------
	// @override:StageObject

	// ！！
	public override void ShowExplamationMark()
	{
		if ( this.GetParameter<bool>( PARAM_KEY_IS_SHOW_MARK ) == false ) {
			return;
		}
		base.ShowExplamationMark();
	}

	public override void SetTargetMode( int mode )
	{
		if ( controller != null ) {
			// The int is cast straight to the enum, so callers must pass a defined TargetMode
			// value.
			controller.targetMode = (ControllerBase.TargetMode)mode;
		}
	}

	protected override void PlayEffectAction( object[] args )
	{
		// args needs at least an int effect id, a bone name string and a Vector3 position; later
		// entries are optional, with rotation defaulting to zero, scale to one and the three
		// depend flags to true. Example: a four-entry array takes rotation from args[3] and keeps
		// default scale and flags.
		int id = (int)args[ 0 ];
		string bone = (string)args[ 1 ];
		Vector3 position = (Vector3)args[ 2 ];
		Vector3 rotation = ( args.Length > 3 ? (Vector3)args[ 3 ] : Vector3.zero );
		Vector3 scale    = ( args.Length > 4 ? (Vector3)args[ 4 ] : Vector3.one );
		bool isDependPosition = ( args.Length > 5 ? (bool)args[ 5 ] : true );
		bool isDependRotation = ( args.Length > 6 ? (bool)args[ 6 ] : true );
		bool isDependScale    = ( args.Length > 7 ? (bool)args[ 7 ] : true );

		EffectController effectController = PlayEffect( id, bone, position );
		if ( effectController != null ) {
			effectController.isDependPosition = isDependPosition;
			effectController.isDependRotation = isDependRotation;
			effectController.isDependScale    = isDependScale;
			// The position is applied again as the local position once the depend flags are set,
			// and rotation is converted from Euler degrees.
			effectController.LocalPosition    = position;
			effectController.LocalRotation    = Quaternion.Euler( rotation );
			effectController.LocalScale       = scale;
		}
	}
	
	private void Setup()
	{
		m_penaltyCheckInterval = 0.0f;
		m_penaltyCheckIntervalMax = 0.0f;
		if ( controller != null ) {
			// Records the controller's target mode as it stands at Start.
			tempTargetMode = controller.targetMode;
		}
		
		// BOSS の膜切れ挙動に使用する。
		SetParameter( PARAM_KEY_CLAMP_DAMAGE, GetMonsterBarrierLife() );		// プレイヤーが傷つけられない量の設定。
		// The barrier starts on, and the damage clamps stay in force until something sets this
		// parameter to false.
		SetParameter( PARAM_KEY_HAS_BARRIER, true );
	}
	
	private void SetupRandom()
	{
		int coinSeed = UnityEngine.Random.Range( 0 , System.Int32.MaxValue -1 );
		InitRandom( coinSeed );
		SetRandomSeedParameter( coinSeed );
	}

	// アタッチした攻撃終了時でのモード変更用
	// Behavior 使わないので判定はほぼ飛ばす
	public void ModeChange(int mode)
	{
		ModeChangeImpl( mode );
	}
	
	// 怒り中のみ、アニメーションイベントでこれを呼ぶ。
	private void HealHpMax()
	{
		Heal( new HealData( MaxHp, false, null, Refer.AttackTarget.Myself, false, false, true ) );
	}

	private int CountSummonEnemies()
	{
		// Counts living enemies other than this boss; when GroupID isn't -1, only enemies whose
		// stage data names the same group are counted, and enemies without stage data are skipped.
		// Example: GroupID 3 with living enemies in groups 3, 3 and 5 gives 2.
		int alive_count = 0;
		List<Character> enemies = Singleton<CharacterManager>.I.GetEnemies( false );
		for ( int index = 0; index < enemies.Count; ++index ) {
			Character enemy = enemies[ index ];
			if ( enemy == this || enemy.IsDead() == true ) {
				continue;
			}
			if ( GroupID != -1 && (enemy.stageEnemyData == null || enemy.stageEnemyData.data.group != GroupID) ) {
				continue;
			}
			++alive_count;
		}
		return alive_count;
	}

	private int GetClampDamage( int value )
	{
		// The clamp parameter is read on every call, so a change takes effect on the next hit.
		return Mathf.Clamp( value, 0, this.GetParameter<int>( PARAM_KEY_CLAMP_DAMAGE ) );
	}

	private void SetPenaltyCheckIntervalMax(float interval)
	{
		m_penaltyCheckIntervalMax = interval;
	}

	private void CheckPenaltyTarget()
	{
		// Without a sensor area or with a zero period no check runs, and the countdown doesn't
		// advance either.
		if ( SensorArea == null )
		{
			return;
		}
		if ( m_penaltyCheckIntervalMax == 0.0f )
		{
			return;
		}
		
		m_penaltyCheckInterval -= Singleton<TimeManager>.I.DeltaTime3D;
		if ( m_penaltyCheckInterval > 0.0f )
		{
			return;
		}

		// The filter keeps only Characters that are not the owner, belong to another team and
		// currently have a Shock status.
		m_penaltyTargets.Clear();
		SensorArea.GetCharactersInside( ref m_penaltyTargets,
			( owner, chara ) => {
				Character character = chara as Character;
				if ( character == null ) {
					return false;
				}
				if ( character.gameObject == owner.gameObject || character.TeamID == owner.TeamID || character.GetStatus( Refer.Status.Shock ) == null ) {
					return false;
				}
				return true;
			} );
		if( m_penaltyTargets.Count > 0 )
		{
			OnMessageTrriger( "OnFindPenaltyTarget" );
		}


		// The period is added rather than assigned, so an overshoot carries over: with a period of
		// 1.0, a countdown that reached -0.05 restarts at 0.95.
		m_penaltyCheckInterval += m_penaltyCheckIntervalMax;
	}

	private void UpdatePenaltyTarget()
	{
		if ( m_penaltyTargets.Count == 0 )
		{
			return;
		}

		// 複数ターゲットがある場合は最も近いターゲットにする
		if ( m_penaltyTargets.Count > 1 )
		{
			m_penaltyTargets.Sort( ( a, b ) => {
				Vector3 diff = ( myTransform.position - a.myTransform.position );
				float adist = diff.sqrMagnitude;
				float bdist = ( myTransform.position - b.myTransform.position ).sqrMagnitude;
				return adist.CompareTo( bdist );
			} );
		}

		if( m_penaltyTargets[ 0 ] != TargetObject )
		{
			SetTargetObject( m_penaltyTargets[ 0 ] );
		}
	}
}
