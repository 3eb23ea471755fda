/*
 * Boss with four tentacle arms that are spawned as separate monsters, and a veil that swaps its
 * defence data. Each arm's presence is kept in the bool parameter ParameterKey_HasArm plus its
 * index (1 to 4). When an arm monster is destroyed, its flag is cleared and a revive timer starts;
 * when the timer runs out, ParameterKey_IsReviveArm plus the index is set so SummonArmMonsters can
 * respawn it. Update raises the veil when all four arms exist and drops it when none do, and it
 * also drops the veil during Shock and restores it afterwards. A missing arm suppresses the
 * matching near-attack hits, bullets and effects.
 */
using UnityEngine;
using System.Collections.Generic;
using AISystem;

public class Monster_2089 : BossMonster {
	#region


	/// <summary>
	/// Index 0 is empty, so each array index equals the ArmKey value and the arm's cluster offset
	/// from the boss.
	/// </summary>
	public static readonly string[] ARM_PARTS_TRANS_NAMES = new string[]
	{
		string.Empty,
		"Tentacle_UF_L",
		"Tentacle_UF_R",
		"Tentacle_UB_L",
		"Tentacle_UB_R"
	};

	public static readonly string[] ARM_ATTACH_TRANS_NAMES = new string[]
	{
		string.Empty,
		"Tentacle_UF_L_hit",
		"Tentacle_UF_R_hit",
		"Tentacle_UB_L_hit",
		"Tentacle_UB_R_hit"
	};

	public static readonly string[] ARM_CATCH_TRANS_NAMES = new string[]
	{
		string.Empty,
		"Tentacle_UF_L_player",
		"Tentacle_UF_R_player",
		"Tentacle_UB_L_player",
		"Tentacle_UB_R_player"
	};
	
	public override string GetPartsTransformName( int index )
	{
		// index must be 0 to 4, or the array access throws.
		return ARM_PARTS_TRANS_NAMES[ index ];
	}
	
	public override string GetCatchTransformName( int index )
	{
		return ARM_CATCH_TRANS_NAMES[ index ];
	}

	#endregion

	#region Define


	private enum ArmKey
	{
		ARM_FRONT_LEFT		= 1,
		ARM_FRONT_RIGHT		= 2,
		ARM_BACK_LEFT		= 3,
		/// <summary>
		/// Takes the value 4, following ARM_BACK_LEFT.
		/// </summary>
		ARM_BACK_RIGHT,
	};
	
	private const int ACTION_SKILL_INDEX_NEAR_SMALL_ATTACK		= 0;
	private const int ACTION_SKILL_INDEX_NEAR_LARGE_ATTACK		= 1;
	private const int ACTION_SKILL_INDEX_DENGEROUS_COUNTER		= 6;
	
	private const int EFFECT_ID_DENGEROUS_COUNTER				= 12227;
	private const int EFFECT_ID_NEAR_SMALL_ATTACK_RIGHT			= 12611;
	private const int EFFECT_ID_NEAR_SMALL_ATTACK_LEFT			= 12612;
	
	private const int BULLET_TYPE_NEAR_LARGE_ATTACK				= 1362;
	private const int CLUSTER_ID_NON_VEIL						= 5;
	/// <summary>
	/// Sizes the per-arm arrays at 5 so that indices 1 to 4 can be used directly as arm keys.
	/// </summary>
	private const int ARM_CLUSTER_ID_MAX						= 5;
	
	private const string ParameterKey_HasVeil					= "ParameterKey_HasVeil";
	private const string ParameterKey_HasArm					= "ParameterKey_HasArm";
	private const string ParameterKey_IsReviveArm				= "ParameterKey_IsReviveArm";
	/// <summary>
	/// Default shock duration rate; Setup can replace it with stage val2 / 100.
	/// </summary>
	private const float SHOCK_TIME_UP_RATE						= 0.5f;
	private const float ARM_REVIVE_TIME							= 60.0f;
	
	private const int VEIL_LOOP_EFFECT_ID						= 12225;
	private const int VEIL_FINISH_EFFECT_ID						= 12226;
	

	#endregion
	
	
	#region Member


	private EffectController veilEffect		= null;
	/// <summary>
	/// hasVeil mirrors ParameterKey_HasVeil as read in the last UpdateVeil; hasVeilBefore records
	/// that Shock removed the veil so it can be restored afterwards.
	/// </summary>
	private bool hasVeil					= false;
	private bool hasVeilBefore				= false;
	
	private AIRuntimeController aiRuntimeController					= null;
	private BoolParameter aiParamIsSkillDamaged						= null;
	private BoolParameter aiParamIsDengerousCounter					= null;
	private float shockTimeUpRate									= SHOCK_TIME_UP_RATE;
	private float armReviveTime										= ARM_REVIVE_TIME;
	/// <summary>
	/// Seconds left before each arm may revive; a value of 0 or below means no countdown is
	/// running.
	/// </summary>
	private float[] armReviveCountDownTimer							= new float[ARM_CLUSTER_ID_MAX];
	private GameObject[] partsGameObjects							= new GameObject[ ARM_CLUSTER_ID_MAX ];

	protected string[] execActionObjectName = { "SetHitMode", "SetTargetable", "Visible", "SetHideAndStopMode", "StopForceMoveWithPlayer",
		"PlayVeilEffect", "StopVeilEffect",
		"AppearVeil", "VanishVeil",
		"SummonArmMonster", "SummonArmMonsters"
	};
	public override string[] ForceExecActionObjectName()
	{
		return execActionObjectName;
	}


	#endregion


	/// <summary>
	/// Only when the stage data has appear == 0, val1 becomes the revive time in seconds and val2 a
	/// percentage for the shock rate (val2 50 gives 0.5). Then the part objects are cached by name,
	/// with index 0 using the empty name.
	/// </summary>
	protected void Setup()
	{
		if( stageEnemyData != null && stageEnemyData.data.appear == 0 )
		{
			armReviveTime		= (float)stageEnemyData.data.val1;
			shockTimeUpRate		= (float)stageEnemyData.data.val2 / 100.0f;
		}

		for( int index = ARM_CLUSTER_ID_MAX - 1; index >= 0; index-- )
		{
			Transform t = SearchTransform( ARM_PARTS_TRANS_NAMES[ index ], true );
			if( t != null )
			{
				partsGameObjects[ index ] = t.gameObject;
			}
		}
	}
	
	/// <summary>
	/// For arms 1 to 4, this seeds HasArm from whether the part object is active and starts a full
	/// revive countdown for each arm flagged absent. Because ExistArm reads the flag just written,
	/// an inactive part counts as absent. IsReviveArm is cleared for every arm.
	/// </summary>
	protected void SetupArms()
	{
		for( int index = ARM_CLUSTER_ID_MAX - 1; index >= (int)ArmKey.ARM_FRONT_LEFT; index-- )
		{
			ArmKey key = (ArmKey)index;
			string paramKey = ParameterKey_HasArm + index;
			this.SetParameter<bool>( paramKey, IsActiveParts( key ) );

			if( !ExistArm( key ) )
			{
				armReviveCountDownTimer[ index ] = armReviveTime;
			}

			paramKey = ParameterKey_IsReviveArm + index;
			this.SetParameter<bool>( paramKey, false );
		}
	}

	/// <summary>
	/// Looks up IsSkillDamaged and IsDengerousCounter and resets both to false; Update calls this
	/// again while aiRuntimeController is still null.
	/// </summary>
	private void FetchAIParam()
	{
		EnemyAIController eac = controller as EnemyAIController;
		if( eac == null )
		{
			return;
		}

		aiRuntimeController = eac.aiRuntimeController;
		if( aiRuntimeController == null )
		{
			return;
		}

		aiParamIsSkillDamaged = aiRuntimeController.controller.GetParameter( "IsSkillDamaged" ) as BoolParameter;
		if( aiParamIsSkillDamaged != null )
		{
			aiParamIsSkillDamaged.Value = false;
		}

		aiParamIsDengerousCounter = aiRuntimeController.controller.GetParameter( "IsDengerousCounter" ) as BoolParameter;
		if( aiParamIsDengerousCounter != null )
		{
			aiParamIsDengerousCounter.Value = false;
		}
	}
	
	protected override void Start()
	{
		base.Start();
		FetchAIParam();
		Setup();
	}
	
	protected override void Update()
	{
		base.Update();

		UpdateVeil();
		UpdateStatusShock();
		UpdateArmCountDownTimer();

		if( aiRuntimeController == null )
		{
			FetchAIParam();
		}
	}

	private void UpdateVeil()
	{
		// Only a client that is unsynchronised or is the room owner, and only while not shocked,
		// decides the veil from the arms; other clients follow the synced HasVeil flag.
		bool isOwner = !CoopManager.IsSynchronize || Singleton<CoopManager>.I.IsRoomOwner();
		isOwner &= GetStatus( Refer.Status.Shock ) == null;

		if( !hasVeil )
		{
			// The field is refreshed from the parameter each frame, so a veil set by a co-op
			// packet is applied locally too.
			hasVeil = this.GetParameter<bool>( ParameterKey_HasVeil );
			if( hasVeil || (isOwner && HasAllArm()) )
			{
				AppearVeil();
			}
		}
		else
		{
			hasVeil = this.GetParameter<bool>( ParameterKey_HasVeil );
			if( !hasVeil || (isOwner && HasNothingArm()) )
			{
				VanishVeil();
			}
		}
	}

	private void UpdateStatusShock()
	{
		// Non-owners skip this. The owner drops the veil when Shock starts and remembers it; once
		// Shock ends, it sets HasVeil true so that UpdateVeil raises the veil again on the next
		// frame.
		if( CoopManager.IsSynchronize && !Singleton<CoopManager>.I.IsRoomOwner() )
		{
			return;
		}

		if( GetStatus( Refer.Status.Shock ) != null )
		{
			if( hasVeil )
			{
				VanishVeil();
				hasVeilBefore = true;
			}
		}
		else
		{
			if( hasVeilBefore )
			{
				SetParameterBool( ParameterKey_HasVeil, true );
				hasVeilBefore = false;
			}
		}
	}

	/// <summary>
	/// Counts each running timer down by DeltaTime3D and sets the revive flag once, on the frame
	/// the timer reaches zero. For example, with armReviveTime 60, the flag is set after 60 seconds
	/// of 3D time.
	/// </summary>
	private void UpdateArmCountDownTimer()
	{
		for( int index = ARM_CLUSTER_ID_MAX - 1; index >= 0; index-- )
		{
			if( armReviveCountDownTimer[ index ] > 0.0f )
			{
				armReviveCountDownTimer[ index ] -= Singleton<TimeManager>.I.DeltaTime3D;

				if( armReviveCountDownTimer[ index ] <= 0.0f )
				{
					string paramKey = ParameterKey_IsReviveArm + index;
					this.SetParameter<bool>( paramKey, true );
				}
			}
		}
	}

	/// <summary>
	/// The veil uses defence slot 0 with cluster 0, while VanishVeil uses slot 1 with
	/// CLUSTER_ID_NON_VEIL, so GetMonsterData switches along with the veil.
	/// </summary>
	private void AppearVeil()
	{
		PlayVeilEffect();
		SetupDefenceDataParam( 0, 0 );
		SetDefenceDataParamCurrentKey( 0 );
		SetParameterBool( ParameterKey_HasVeil, true );
	}

	private void VanishVeil()
	{
		StopVeilEffect();
		SetupDefenceDataParam( 1, CLUSTER_ID_NON_VEIL );
		SetDefenceDataParamCurrentKey( 1 );
		SetParameterBool( ParameterKey_HasVeil, false );
	}

	/// <summary>
	/// Always sets the value locally; it is broadcast only from the synced room owner, and only
	/// when the stage data is a boss.
	/// </summary>
	private void SetParameterBool( string key, bool flag )
	{
		this.SetParameter<bool>( key, flag );

		// 協力戦に送る
		if( CoopManager.IsSynchronize && Singleton<CoopManager>.I.IsRoomOwner() && stageEnemyData != null && stageEnemyData.data.IsBoss() )
		{
			Coop_Model_MonsterParameterBool model = new Coop_Model_MonsterParameterBool();
			model.dest_object_id	= Singleton<StageManager>.I.GetStageObjectId( this );
			model.Key				= key;
			model.BoolValue			= flag;
			Singleton<CoopManager>.I.SendInGameEventPacketBroadcast( model );
		}
	}
	
	/// <summary>
	/// Returns early if a loop effect already exists, so repeated AppearVeil calls do not stack
	/// effects; the effect scale follows this monster's local scale.
	/// </summary>
	private void PlayVeilEffect()
	{
		if( veilEffect != null )
		{
			return;
		}
		veilEffect = PlayEffect( VEIL_LOOP_EFFECT_ID, "Barrier_Pos", Vector3.zero );
		if( veilEffect != null )
		{
			veilEffect.LocalPosition			= Vector3.zero;
			veilEffect.LocalScale				= myTransform.localScale;
			veilEffect.PlayDefault();
		}
	}

	private void StopVeilEffect()
	{
		// The finish effect plays only when a loop effect was running.
		if( veilEffect != null )
		{
			PlayEffect( VEIL_FINISH_EFFECT_ID, "Barrier_Pos", Vector3.zero );
			StopEffect( veilEffect );
		}
		veilEffect = null;
	}

	/// <summary>
	/// Shock uses shockTimeUpRate in place of the base rate; other statuses use the base rate.
	/// </summary>
	public override float GetBadStatusTimeUpRate( CharacterStatus status )
	{
		if( status is CharacterStatusShock )
		{
			return shockTimeUpRate;
		}
		return base.GetBadStatusTimeUpRate( status );
	}
	
	protected override int EvaluateDamageData( DamageData damage )
	{
		// Latches IsSkillDamaged to true on the first action-skill hit; OnActionEnd resets it.
		if( aiParamIsSkillDamaged != null && !aiParamIsSkillDamaged.Value )
		{
			aiParamIsSkillDamaged.Value = InGameUtility.IsActionSkill( damage.SkillId );
		}

		return base.EvaluateDamageData( damage );
	}
	
	/// <summary>
	/// clusterId doubles as the pop parameter key. The arm is placed at its _hit transform, and its
	/// HasArm flag is set and synced.
	/// </summary>
	private void SummonArmMonster( int clusterId )
	{
		int key = clusterId;
        SetupPopEnemyParam( key, clusterId );
		SetPopEnemyParamTransform( key, ARM_ATTACH_TRANS_NAMES[ clusterId ] );
		PopEnemyWithPopEnemyParam( key );
		SetParameterBool( ParameterKey_HasArm + clusterId, true );
	}
	
	/// <summary>
	/// Respawns each arm whose revive flag is set, then clears the flag so the arm is summoned
	/// once.
	/// </summary>
	private void SummonArmMonsters()
	{
		for( int index = ARM_CLUSTER_ID_MAX - 1; index >= (int)ArmKey.ARM_FRONT_LEFT; index-- )
		{
			string paramKey = ParameterKey_IsReviveArm + index;
			if( this.GetParameter<bool>( paramKey ) )
			{
				SummonArmMonster( index );
				this.SetParameter<bool>( paramKey, false );
			}
		}
    }

    /// <summary>
    /// Returns the current defence slot's monster data, so stats follow the veil, and falls back to
    /// base when no slot is set.
    /// </summary>
    public override MonsterTable.Data GetMonsterData()
    {
		DefenceDataParam param = this.GetDefenceDataParam( defenceDataParamCurrentKey );
		if( param != null )
		{
			return param.MonsterData;
		}
		return base.GetMonsterData();
	}
	
	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		base.OnActionEnd( skill );

		// The counter effect stops only after the dangerous-counter skill, but the skill-damaged
		// flag resets after every action.
		if( skill.skillId == GetEnemySkillId( ACTION_SKILL_INDEX_DENGEROUS_COUNTER ) )
		{
			StopEffect( EFFECT_ID_DENGEROUS_COUNTER );
		}
		if( aiParamIsSkillDamaged != null )
		{
			aiParamIsSkillDamaged.Value = false;
		}
	}
	
	public override bool IsEnableCreateAttackBoxCollision(ActionSkillTable.Data skill, ActionObject.Hit hit)
	{
		// For the near small attack, hit type 1 needs a left arm and type 2 a right arm; with both
		// left arms gone, type 1 hits are not created.
		if( skill != null && skill.skillId == GetEnemySkillId( ACTION_SKILL_INDEX_NEAR_SMALL_ATTACK ) )
		{
			if( hit.type == "1" && !HasLeftArm() )
			{
				return false;
			}
			if( hit.type == "2" && !HasRightArm() )
			{
				return false;
			}
		}
		return true;
	}
	
	private bool IsActiveParts(ArmKey armKey)
	{
		int index = (int)armKey;

		// Relies on the objects cached in Setup; an entry that was never found counts as inactive.
		if( partsGameObjects[ index ] == null )
		{
			return false;
		}
		return partsGameObjects[ index ].activeSelf;
	}
	
	private bool ExistArm(ArmKey armKey)
	{
		// Reads the synced HasArm flag rather than the part object.
		string paramKey = ParameterKey_HasArm + (int)armKey;
		return this.GetParameter<bool>( paramKey );
	}

	private bool HasLeftArm()
	{
		return ExistArm( ArmKey.ARM_FRONT_LEFT ) || ExistArm( ArmKey.ARM_BACK_LEFT );
	}
	
	private bool HasRightArm()
	{
		return ExistArm( ArmKey.ARM_FRONT_RIGHT ) || ExistArm( ArmKey.ARM_BACK_RIGHT );
	}

	private bool HasAllArm()
	{
		if( !ExistArm( ArmKey.ARM_FRONT_LEFT ) )
		{
			return false;
		}
		if( !ExistArm( ArmKey.ARM_FRONT_RIGHT ) )
		{
			return false;
		}
		if( !ExistArm( ArmKey.ARM_BACK_LEFT ) )
		{
			return false;
		}
		if( !ExistArm( ArmKey.ARM_BACK_RIGHT ) )
		{
			return false;
		}
		return true;
	}

	private bool HasNothingArm()
	{
		if( ExistArm( ArmKey.ARM_FRONT_LEFT ) )
		{
			return false;
		}
		if( ExistArm( ArmKey.ARM_FRONT_RIGHT ) )
		{
			return false;
		}
		if( ExistArm( ArmKey.ARM_BACK_LEFT ) )
		{
			return false;
		}
		if( ExistArm( ArmKey.ARM_BACK_RIGHT ) )
		{
			return false;
		}
		return true;
	}
	
	protected override BulletController ShootImpl(object[] args)
	{
		int type = (int)args[ 0 ];
		int typeId = (int)args[ 1 ];

		// args[0] picks the side and args[1] the bullet type. For the large-attack bullet, side 0
		// needs a left arm and side 1 a right arm, otherwise no bullet is shot.
		if( typeId == BULLET_TYPE_NEAR_LARGE_ATTACK )
		{
			if( type == ACTION_SKILL_INDEX_NEAR_SMALL_ATTACK && !HasLeftArm() )
			{
				return null;
			}
			if( type == (ACTION_SKILL_INDEX_NEAR_SMALL_ATTACK + 1) && !HasRightArm() )
			{
				return null;
			}
		}
		return base.ShootImpl( args );
	}

	public override void OnDestroyPartialMonster(Monster monster)
	{
		if( monster == null )
		{
			return;
		}

		// The arm index is the arm's clusterId minus the boss's. For example, boss 10 and arm 13
		// give index 3, the back-left arm, which restarts its timer and clears HasArm3.
		int index = monster.stageEnemyData.data.clusterId - stageEnemyData.data.clusterId;

		armReviveCountDownTimer[ index ] = armReviveTime;
		SetParameterBool( ParameterKey_HasArm + index, false );
	}

	/// <summary>
	/// Sets IsDengerousCounter when any player inside the sensor area who is not an enemy and not
	/// FriendAI-controlled is at action frame 0 or 1 of a skill matching
	/// IsActionSkillIgnoreAllUnit. It only ever sets the flag here and never clears it.
	/// </summary>
	private void CheckDengerousCounter()
	{
		if( aiParamIsDengerousCounter == null )
		{
			return;
		}

		if( SensorArea == null )
		{
			return;
		}
		AngleArea sensorArea = SensorArea;

		System.Func<StageObject, StageObject, bool> func = (owner, chara)=>
		{
			if( owner.gameObject != chara.gameObject )
			{
				Player player = chara as Player;
				if( player != null )
				{
					return !player.IsEnemy() && !(player.controller is FriendAIController);
				}
			}
			return false;
		};
		List<Character> hitChars = sensorArea.GetCharactersInside( func );
		foreach( Character chara in hitChars )
		{
			if( chara.StateContext.CurrentState is CharacterStateAction )
			{
				CharacterStateAction action = chara.StateContext.CurrentState as CharacterStateAction;
				const int WarmingUpFrames = 1;
				if( InGameUtility.IsActionSkillIgnoreAllUnit( action.SkillId )
					&& action.ActionFrameCount <= WarmingUpFrames )
				{
					aiParamIsDengerousCounter.Value = true;
					break;
				}
			}
		}
	}

	private void KnockBack( float power )
	{
		// Knocks this monster back along its backward direction, scaled by power.
		KnockBack( StatusAilments.KnockBackType.BendBackward, this.transform.forward * -power );
	}

	public override EffectController PlayEffect(int id, string parent_node_name, Vector3 offset)
	{
		// Left and right near-small-attack effects are suppressed when that side has no arms.
		if( id == EFFECT_ID_NEAR_SMALL_ATTACK_LEFT )
		{
			if( !HasLeftArm() )
			{
				return null;
			}
		}
		if( id == EFFECT_ID_NEAR_SMALL_ATTACK_RIGHT )
		{
			if( !HasRightArm() )
			{
				return null;
			}
		}
		return base.PlayEffect( id, parent_node_name, offset );
	}
}
