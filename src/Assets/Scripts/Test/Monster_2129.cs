/*
 * Implements a boss with a full mode and a counter to the player switching characters. Start and
 * FetchAIInfo turn AI rate parameters into HP thresholds. AddHp holds HP at the trigger threshold
 * until full mode is on, and in full mode each damage kind is capped. When the local player
 * switches characters outside synced play, the new character becomes the counter target. Update
 * then retargets that character and sends a trigger message, while CanUpdateTarget blocks any
 * other target. OnActionEnd clears the counter target. Thresholds and catch success move between
 * clients as parameter packets read in HandleCoopEvent.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// M_2129 タオウケン
/// </summary>
public class Monster_2129 : BossMonster
{
	/// <summary>
	/// 	 EnemyAI用便利機能：EnemyAIからアクションナイで呼び出されるGameObjectの名前の配列。
	/// </summary>
	private static readonly string[] execActionObjectName = new string[] {
		"タイマンフィールドを消し続ける",
		"SetNodeActive",
	};

	/// <summary>
	/// Returns one static array shared by every instance.
	/// </summary>
	public override string[] ForceExecActionObjectName()
	{
		return execActionObjectName;
	}

	/// <summary>
	/// 影調整データ
	/// </summary>
	protected override void SetupShadow()
	{
		if( shadows.Count == 0 )
		{
			 // Six joints carry the shadows, attached with the value 0.4.
			 string[] shadowNames = { "Foot_R", "Foot_L", "Spine", "Hand_L", "Hand_R", "Head" };
			// 影オブジェクトを取得
			SearchShadows( shadowNames, myTransform, ref shadows );
		}

		// 影を取り付け
		base.SetupShadow( 0.4f );
	}

	private const string TRIGGER_SEND_CHARA_CHANGE = "PlayerCharaChange";
	private const string TRIGGER_SEND_ACTION_CAHCEL = "ActionCancel";

	private const string KEY_FULLMODE_DONE_HP_TRIGGER = "DoneFullModeHarfHP";
	private const string KEY_FULLMODE_ENABLE	= "IsFullMode";
	private const string AI_PARAM_NAME_MODE_TRIGGER_HP_RATE = "modeTriggerHpRate";
	private const string AI_PARAM_NAME_MODE_DAMAGE_HP_RATE	= "modeDamageHpRate";

	private const string SEND_PARAM_KEY_MODE_TRIGGER_HP = "modeTriggerHp";
	private const string SEND_PARAM_KEY_MODE_DAMAGE_HP = "modeDamageHp";

	private const string SEND_PARAM_KEY_CATCH_SUCCESS = "catchSuccess";

	private const int SKILL_INDEX_FULL_MODE_START = 0;
	private const int SKILL_INDEX_FULL_MODE_END = 1;
	private const int SKILL_INDEX_NOT_RELEASE_ACTION_END = 4;// スキルを途中キャンセルすると、他のキャラスキルでモンスターが待機状態のままになることがあるのでスキル終了を進めない仕様のスキルIndex:4
	private const int SKILL_INDEX_CATCH_SUCCESS_ACTION = 5;
	private const int SKILL_INDEX_STAN_ACTIIN = 9;
	/// <summary>回復係数 割る1万で回復量に乗算する倍率を算出（例：回復量1に対し2％を表現する場合はval2に200を設定する） </summary>
	private const int HEAL_DENOMINATOR_ON_KILL = 10000;

	/// <summary>
	/// Null until FetchAIInfo finds the AI runtime; Update retries the fetch on the room owner
	/// while it is still null.
	/// </summary>
	private AIRuntimeController m_AiRuntimeController = null;

	/// <summary>
	/// Holds the character to counter after a switch. While it is non-null, CanUpdateTarget refuses
	/// every other target.
	/// </summary>
	private Player m_CounterTarget = null;
	/// <summary>
	/// True from the frame Update starts the counter until OnActionEnd ends it, which also stops
	/// Update from starting the counter again.
	/// </summary>
	private bool m_IsPlayingCounterSkill = false;

	/// <summary>倒した際の回復量</summary>
	private int m_HealValOnKill;

	/// <summary>
	/// Built lazily in HandleCoopEvent and shared by all instances; each maps a packet key to a
	/// switch case.
	/// </summary>
	private static Dictionary<string, int> sendParamIntegerKeys;
	private static Dictionary<string, int> sendParamBoolKeys;

	private int m_FullModeStartSkillId = -1;
	private int m_FullModeEndSkillId = -1;
	private int m_StanSkillId = -1;
	private int m_NotReleaseSkillId = -1;

	/// <summary>
	/// These are the defaults used when the AI has no matching float parameter: HP below 50%
	/// triggers the clamp, and damage is capped at 0.1% of MaxHp.
	/// </summary>
	private float m_FullModeTriggerHpRate = 0.5f;
	/// <summary>
	/// Stays -1 until Start. AddHp treats any value at or below 0 as having no trigger.
	/// </summary>
	private int m_FullModeTriggerHp = -1;

	private float m_FullModeDamageHpRate = 0.001f;
	private int m_FullModeDamageHp = -1;

	protected override void Start()
	{
		base.Start();

		// Computed from the default rates first, so the thresholds exist even when FetchAIInfo
		// finds no AI info.
		m_FullModeTriggerHp = Util.Ftoi( MaxHp * m_FullModeTriggerHpRate );
		m_FullModeDamageHp = Util.Ftoi( MaxHp * m_FullModeDamageHpRate );

		m_NotReleaseSkillId = GetEnemySkillId( SKILL_INDEX_NOT_RELEASE_ACTION_END );

		if( Singleton<InGameManager>.IsValid() )
		{
			// Paired with the removal in OnDestroy. Per its doc, the handler returns false to mark
			// a switch as failed when it starts a counter.
			Singleton<InGameManager>.I.onCharaChange += this.OnPlayerControlCharaChange;
		}

		// キャラを倒したときに回復する量の取得
		long recoverKillBossHp	= (long)MaxHp * (long)stageEnemyData.data.val2 / (long)HEAL_DENOMINATOR_ON_KILL;
		// The product is computed in long so that MaxHp times val2 cannot overflow int. For
		// example, MaxHp 1000000 and val2 200 give 200000000 / 10000 = 20000. A negative result
		// becomes 0, which turns off the heal in OnKill.
		m_HealValOnKill			= Mathf.Max( 0, (int)recoverKillBossHp );

		m_FullModeStartSkillId = GetEnemySkillId( SKILL_INDEX_FULL_MODE_START );
		m_FullModeEndSkillId = GetEnemySkillId( SKILL_INDEX_FULL_MODE_END );
		m_StanSkillId = GetEnemySkillId( SKILL_INDEX_STAN_ACTIIN );

		FetchAIInfo();

		// Recomputed because FetchAIInfo may have replaced the rates. For example, MaxHp 200000
		// gives a trigger of 100000 at rate 0.5 and a damage cap of 200 at rate 0.001.
		m_FullModeTriggerHp = Util.Ftoi( MaxHp * m_FullModeTriggerHpRate );
		m_FullModeDamageHp = Util.Ftoi( MaxHp * m_FullModeDamageHpRate );

		// Sent only in synced play from an original or standalone boss; receivers store the values
		// in HandleCoopEvent.
		SendParameterInt( SEND_PARAM_KEY_MODE_DAMAGE_HP, m_FullModeDamageHp );
		SendParameterInt( SEND_PARAM_KEY_MODE_TRIGGER_HP, m_FullModeTriggerHp );
	}

	protected override void OnDestroy()
	{
		if( Singleton<InGameManager>.IsValid() )
		{
			Singleton<InGameManager>.I.onCharaChange -= this.OnPlayerControlCharaChange;
		}

		base.OnDestroy();
	}

	protected override void Update()
	{
		base.Update();

		if( m_AiRuntimeController == null && Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsRoomOwner() )
		{
			FetchAIInfo();
		}

		// The counter runs only on the client whose local character is the counter target, only
		// once, and not while that character is appearing. These early returns keep the target for
		// a later frame.
		if( m_CounterTarget == null )
		{
			return;
		}

		if( Singleton<CharacterManager>.I.myChara != m_CounterTarget )
		{
			return;
		}

		if( m_IsPlayingCounterSkill )
		{
			return;
		}

		if( m_CounterTarget.IsAppearing )
		{
			return;
		}

		int nowPlayingSkillId = GetPlayingSkillId();

		// A dead target, or the boss playing its full-mode start, full-mode end or stun skill,
		// drops the counter entirely instead of waiting.
		if( m_CounterTarget.IsDead() || m_FullModeStartSkillId == nowPlayingSkillId || m_FullModeEndSkillId == nowPlayingSkillId || m_StanSkillId == nowPlayingSkillId )
		{
			// 死んだ or 暗転中 = キャンセルする気がないのでスキップ
			m_CounterTarget = null;
			return;
		}

		// SetTargetObject gets past CanUpdateTarget here because the new target equals
		// m_CounterTarget.
		Idle( false );
		SetTargetObject( m_CounterTarget );

		SendTriggerMessageCharaChange();

		// Set even on clients where SendTriggerMessageCharaChange did not fire the message, so
		// Update never restarts the counter before OnActionEnd.
		m_IsPlayingCounterSkill = true;
	}

	private void FetchAIInfo()
	{
		// The rates are left untouched when the controller is not an EnemyAIController, when the
		// runtime is missing, or when a parameter is absent or not a FloatParameter.
		EnemyAIController aiController = controller as EnemyAIController;

		if( aiController == null )
		{
			return;
		}

		m_AiRuntimeController = aiController.aiRuntimeController;

		if( m_AiRuntimeController == null )
		{
			return;
		}

		AISystem.FloatParameter triggerHpRateParam = m_AiRuntimeController.controller.GetParameter( AI_PARAM_NAME_MODE_TRIGGER_HP_RATE ) as AISystem.FloatParameter;

		if( triggerHpRateParam != null )
		{
			m_FullModeTriggerHpRate = triggerHpRateParam.Value;
		}

		AISystem.FloatParameter damageHpRateParam = m_AiRuntimeController.controller.GetParameter( AI_PARAM_NAME_MODE_DAMAGE_HP_RATE ) as AISystem.FloatParameter;

		if (damageHpRateParam != null )
		{
			m_FullModeDamageHpRate = damageHpRateParam.Value;
		}
	}

	public override int AddHp( int num, bool forceHeal = false, bool isStopRecoveryLimiter = false )
	{
		// Negating twice passes num to the base unchanged. The base updates Hp first, and the
		// checks below read the new value.
		int rectNum = -num;
		base.AddHp( rectNum * -1 , forceHeal, isStopRecoveryLimiter);

		// Once the done flag is set, the clamp below never applies again.
		if( IsDoneFullModeHalfHp() )
		{
			// 既に発動済み
			return num;
		}

		if( m_FullModeTriggerHp <= 0 )
		{
			// 値無し
			return num;
		}

		// Only damage (negative num) that takes Hp below the threshold counts. Outside full mode,
		// Hp is raised back to the threshold; inside it, the one-shot done flag is set. For
		// example, with threshold 100000 and Hp 105000, a -8000 hit leaves 97000, which is reset
		// to 100000.
		if( num < 0 && Hp < m_FullModeTriggerHp )
		{
			if( IsFullMode() )
			{
				// フルモード中なので発動済みフラグを立てる
				SetEnemyParamBool( KEY_FULLMODE_DONE_HP_TRIGGER, true );
			}
			else
			{
				// クランプしつつフルモードに入る
				Hp = m_FullModeTriggerHp;
			}
		}

		return num;
	}

	protected override int CalculateDamage( DamageData damage )
	{
		int baseDamageVal = base.CalculateDamage( damage );

		// CalculateDamage, CalculateElementDamage and EvaluateHpRateDamage each apply the same cap
		// separately.
		if( IsFullMode() )
		{
			baseDamageVal = GetFullModeClampDamage( baseDamageVal );
		}

		return baseDamageVal;
	}

	protected override int CalculateElementDamage( DamageData damage )
	{
		int baseElementDamageVal = base.CalculateElementDamage( damage );

		if( IsFullMode() )
		{
			baseElementDamageVal = GetFullModeClampDamage( baseElementDamageVal );
		}

		return baseElementDamageVal;
	}

	protected override void EvaluateHpRateDamage( DamageData damage )
	{
		if( IsFullMode() )
		{
			// The cap is applied before the base call, so the base evaluates the capped HP-rate
			// damage.
			damage.HpRateDamageValue = GetFullModeClampDamage( damage.HpRateDamageValue );
		}

		base.EvaluateHpRateDamage( damage );
	}

	private int GetFullModeClampDamage( int damVal )
	{
		int clampDamVal = damVal;

		// Values at or below the cap pass through unchanged. For example, with cap 200, 150 stays
		// 150 and 5000 becomes 200.
		if( m_FullModeDamageHp < damVal )
		{
			clampDamVal = m_FullModeDamageHp;
		}

		return clampDamVal;
	}

	public override void OnStartCatchTarget( Character target )
	{
		base.OnStartCatchTarget( target );

		if( target == null )
		{
			return;
		}

		// The direction runs from the caught target to the boss, flattened to the ground. It is
		// set as both the target's goal rotation and its current rotation, so the target faces the
		// boss at once.
		Vector3 nextDirXZ = myTransform.position - target.myTransform.position;
		nextDirXZ.y = 0;
		Transform targetTransform = target.myTransform;
		Quaternion nextQuaternion = Util.LookRotation( nextDirXZ );
		target.TargetRotate = nextQuaternion;
		targetTransform.rotation = nextQuaternion;
	}

	public override bool IsCatchTarget()
	{
		// Catch state is kept in catch slot 0.
		return IsCatchTarget( 0 );
	}

	protected override void SetTargetObjectImpl( StageObject target )
	{
		if( !CanUpdateTarget( target ) )
		{ 
			return;
		}

		base.SetTargetObjectImpl( target );
	}

	public override void LostTarget()
	{
		if( !CanUpdateTarget( null ) )
		{
			return;
		}

		base.LostTarget();
	}

	private bool CanUpdateTarget( StageObject nextTarget  )
	{
		// Without a counter target, any change is allowed. With one, only that character is
		// allowed, so a LostTarget call, which passes null, is refused as well.
		if( m_CounterTarget == null )
		{
			return true;
		}

		return ( nextTarget == m_CounterTarget );
	}

	protected override void OnActionEndRelease( ActionSkillTable.Data skill )
	{
		// Only the skill id from index 4 skips the base release. Null skills and negative ids
		// always reach the base.
		if( skill != null )
		{
			if( 0 <= skill.skillId )
			{
				if( m_NotReleaseSkillId == skill.skillId )
				{
					return;
				}
			}
		}

		base.OnActionEndRelease( skill );
	}

	public override void OnActionEnd( ActionSkillTable.Data skill )
	{
		// Any action that ends while a counter is playing ends the counter and clears the UI flag.
		if( m_IsPlayingCounterSkill )
		{
			m_CounterTarget = null;
			OnCharacterChangeCounterEnd();
		}		

		base.OnActionEnd( skill );
	}

	private void CheckPlayerCatch( int nextSkillId  )
	{
		// Nothing happens unless slot 0 is catching and holds at least one character.
		if( !IsCatchTarget() )
		{
			return;
		}

		bool isCatchPlayer = ( catchParams[ 0 ].Characters.Count == 0 ) ? false : true;

		if( !isCatchPlayer )
		{
			return;
		}

		// A synced non-owner copy that is not standalone sends catch success to the host. The
		// host's HandleCoopEvent then plays the catch-success skill, not nextSkillId.
		if( CoopManager.IsSynchronize && !Singleton<CoopManager>.I.IsRoomOwner() && !IsStandalone )
		{
			// ホストに送って処理してもらう
			SendParameterBoolToHost( SEND_PARAM_KEY_CATCH_SUCCESS, isCatchPlayer );
			return;
		}

		ForcePlayEnemyAction( nextSkillId );
	}

	private void SendTriggerMessageCharaChange()
	{
		// Fires only outside synced play or on the room owner.
		if( !CoopManager.IsSynchronize || Singleton<CoopManager>.I.IsRoomOwner() )
		{
			OnMessageTrriger( TRIGGER_SEND_CHARA_CHANGE );
		}
	}

	private void SetOwnAndTargetPos( object[] args )
	{
		// Unboxing needs the exact types, so passing a double for the distance throws
		// InvalidCastException.
		int spawnId = ( int )args[ 0 ];
		float disToPlayer = ( float )args[ 1 ];
		bool isFaceToFace = ( bool )args[ 2 ];

		SetOwnAndTargetPos( spawnId, disToPlayer, isFaceToFace );
	}

	private void SetOwnAndTargetPos( int spawnId, float disToPlayer, bool isFaceToFace )
	{
		Character target = TargetObject as Character;
		EnemySpawnPoint EnemySpawnPoint = Singleton<StageManager>.I.GetEnemySpawnPoint( spawnId );

		// Nothing moves unless both the spawn point and a Character target exist.
		if( EnemySpawnPoint != null && target != null )
		{
			myTransform.position = EnemySpawnPoint.myTransform.position;
			myTransform.rotation = Quaternion.identity;

			target.Idle( false );
			// The boss stands on the spawn point with identity rotation, so its forward is world
			// +Z and the target lands disToPlayer along +Z. For example, spawn (10,0,5) with
			// distance 3 puts the target at (10,0,8).
			Vector3 disDir = EnemySpawnPoint.myTransform.position + ( myTransform.forward * disToPlayer  );
			target.myTransform.position = disDir;

			if( isFaceToFace )
			{
				Vector3 nextDirXZ = myTransform.position - target.myTransform.position;
				nextDirXZ.y = 0;
				Transform targetTransform = target.myTransform;
				Quaternion nextQuaternion = Util.LookRotation( nextDirXZ );
				target.TargetRotate = nextQuaternion;
				targetTransform.rotation = nextQuaternion;
				SetTargetObject( target );
				FoceLookupTarget();
			}
		}
	}

	/// <summary>
	/// 操作キャラ変更（協力プレイ時は無視）
	/// </summary>
	/// <param name="prevPlayer">変更前キャラクター</param>
	/// <param name="nextPlayer">変更後キャラクター</param>
	/// <returns>trueで操作変更成功 falseで操作変更失敗</returns>
	public bool OnPlayerControlCharaChange( Player prevPlayer, Player nextPlayer )
	{
		// Returns true in synced play, when there is no previous player, when nothing actually
		// changes, or when the old character or the boss is dead. Only otherwise does it store the
		// counter target and return false.
		if( CoopManager.IsSynchronize )
		{
			return true;
		}

		if( prevPlayer == null || prevPlayer == nextPlayer )
		{
			return true;
		}

		if( prevPlayer.IsDead() )
		{
			return true;
		}

		if( IsDead() )
		{
			return true;
		}

		m_CounterTarget = nextPlayer;
		return false;
	}

	private void OnCharacterChangeCounterStart()
	{
		// Pushes the current counter-playing state to every player UI; StopAllCharacter calls
		// this.
		SetPlayerUiCounterFlag( m_IsPlayingCounterSkill );
	}

	private void OnCharacterChangeCounterEnd()
	{
		// The flag is cleared before it is pushed, so the UIs always receive false here.
		m_IsPlayingCounterSkill = false;
		SetPlayerUiCounterFlag( m_IsPlayingCounterSkill );
	}

	private void SetPlayerUiCounterFlag( bool enable )
	{
		var UIs = Singleton<InGameManager>.I.InGameUI.playerInfos;
		{
			// Null UI entries are skipped.
			for (int i = 0; i < Util.Size( UIs ); ++i) {
				UI_InGamePlayer UI = UIs [i];
				if (UI == null) {
					continue;
				}
				UI.isCharaChangeCounterPlaying = enable;
			}
		}
	}

	private bool IsFullMode()
	{
		// This class only reads the full-mode flag; it never writes it.
		return this.GetParameter<bool>( KEY_FULLMODE_ENABLE );
	}

	private bool IsDoneFullModeHalfHp()
	{
		return this.GetParameter<bool>( KEY_FULLMODE_DONE_HP_TRIGGER );
	}

	protected override void StopAllCharacter( float time )
	{
		// The stop timer runs for the given time, and the counter UI flag is pushed alongside it.
		StopCharacterTimer timer = new StopCharacterTimer( this, false, true );
		StartActionTimer( timer, time );

		OnCharacterChangeCounterStart();
	}

	public override CharacterStatusForceActionCancel SetForceActionCancel( AttackTable.HitData hit )
	{
		// Checked before the base call, so the cancel trigger fires only when the status is newly
		// applied, not when it was already present.
		bool hadStatus = ( GetStatus( Refer.Status.ForcedCancelAttack ) != null );

		CharacterStatusForceActionCancel status = base.SetForceActionCancel( hit );

		if( !hadStatus && status != null )
		{
			OnMessageTrriger( TRIGGER_SEND_ACTION_CAHCEL  );
		}
		return status;
	}

	/// <summary>
	/// 倒した
	/// </summary>
	/// <param name="chara">倒したキャラクター</param>
	public override void OnKill( Character chara )
	{
		// Heals outside synced play, when the killed character is original, or when this client is
		// room owner and the character is standalone. The check also needs the killed character to
		// be someone other than the boss and a positive heal amount.
		if ( chara != null && ( !CoopManager.IsSynchronize || chara.IsOriginal || ( Singleton<CoopManager>.I.IsRoomOwner() && chara.IsStandalone ) ) )
		{
			// 倒したキャラが自分自身で無いことと、回復量が0よりも大きいかのチェック
			if (chara != this && m_HealValOnKill > 0) {
				HealData data = new HealData( m_HealValOnKill, true, this, Refer.AttackTarget.Myself, false, false, true );
				Heal( data );
			}
		}

		base.OnKill( chara );
	}

	private void SetEnemyParamBool( string key, bool val )
	{
		// Only a real change writes the parameter and, in synced play from an original or
		// standalone boss, broadcasts it. Setting the same value again sends nothing.
		bool _val = this.GetParameter<bool>( key );

		if( _val != val )
		{
			this.SetParameter<bool>( key, val );

			if( CoopManager.IsSynchronize )
			{
				if( IsOriginal || IsStandalone )
				{
					if( stageEnemyData != null && stageEnemyData.data.IsBoss() )
					{
						Coop_Model_MonsterParameterBool model = new Coop_Model_MonsterParameterBool();
						model.dest_object_id	= Singleton<StageManager>.I.GetStageObjectId( this );
						model.Key				= key;
						model.BoolValue			= val;
						
						Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_MonsterParameterBool>( model, true );
					}
				}
			}
		}
	}

	private void SendParameterInt( string key, int val )
	{
		if( CoopManager.IsSynchronize )
		{
			if( IsOriginal || IsStandalone )
			{
				if( stageEnemyData != null && stageEnemyData.data.IsBoss() )
				{
					Coop_Model_MonsterParameterInt model = new Coop_Model_MonsterParameterInt();
					model.dest_object_id	= Singleton<StageManager>.I.GetStageObjectId( this );
					model.Key				= key;
					model.IntegerValue		= val;

					Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_MonsterParameterInt>( model, true );
				}
			}
		}
	}

	private void SendParameterBoolToHost( string key, bool val )
	{
		// Unlike SendParameterInt, this has no original or standalone check, so the non-owner path
		// in CheckPlayerCatch can send to the host.
		if( CoopManager.IsSynchronize && stageEnemyData != null && stageEnemyData.data.IsBoss() )
		{
			Coop_Model_MonsterParameterBool model = new Coop_Model_MonsterParameterBool();
			model.dest_object_id	= Singleton<StageManager>.I.GetStageObjectId( this );
			model.Key				= key;
			model.BoolValue			= val;

			Singleton<CoopManager>.I.SendInGameEventPacketToHost<Coop_Model_MonsterParameterBool>( model, true );
		}
	}

	public override bool HandleCoopEvent( Coop_Model_Base model )
	{
		bool ret = false;

		if( model != null )
		{
			if( model.packet_type == PACKET_TYPE.MONSTER_PARAMETER_INT )
			{
				Coop_Model_MonsterParameterInt targetModel = model as Coop_Model_MonsterParameterInt;

				if( targetModel != null )
				{
					int val = targetModel.IntegerValue;
					string key = targetModel.Key;

					if( key != null )
					{
						// The lookup table is built on the first packet and stays in a static
						// field for all instances.
						if( sendParamIntegerKeys == null )
						{
							sendParamIntegerKeys = new Dictionary<string, int>( 2 )
							{
								{ SEND_PARAM_KEY_MODE_DAMAGE_HP, 0 },
								{ SEND_PARAM_KEY_MODE_TRIGGER_HP, 1 },
							};
						}

						int valType;

						// Unknown keys leave ret false, so the packet falls through to the base
						// handler.
						if( sendParamIntegerKeys.TryGetValue( key, out valType )  )
						{
							switch( valType )
							{
								case 0:
									m_FullModeDamageHp = val;
									ret = true;
									break;

								case 1:
									m_FullModeTriggerHp = val;
									ret = true;
									break;
							}
						}
					}
				}
			}
			else if( model.packet_type == PACKET_TYPE.MONSTER_PARAMETER_BOOL )
			{
				Coop_Model_MonsterParameterBool targetModel = model as Coop_Model_MonsterParameterBool;

				if( targetModel != null )
				{
					bool val = targetModel.BoolValue;
					string key = targetModel.Key;

					if( key != null )
					{
						if( sendParamBoolKeys == null )
						{
							sendParamBoolKeys = new Dictionary<string, int>( 1 )
							{
								{ SEND_PARAM_KEY_CATCH_SUCCESS, 0 },
							};
						}

						int valType;

						if( sendParamBoolKeys.TryGetValue( key, out valType ) )
						{
							switch( valType )
							{
								case 0:

									// Catch success is forced only when that skill is not already
									// playing, so a repeated packet does not restart it.
									if( GetPlayingSkillId() != GetEnemySkillId( SKILL_INDEX_CATCH_SUCCESS_ACTION ) )
									{
										ForcePlayEnemyAction( GetEnemySkillId( SKILL_INDEX_CATCH_SUCCESS_ACTION ) );
									}

									ret = true;
									break;
							}
						}
					}
				}
			}
		}

		if( ret )
		{
			return true;
		}

		return base.HandleCoopEvent( model );
	}
}
