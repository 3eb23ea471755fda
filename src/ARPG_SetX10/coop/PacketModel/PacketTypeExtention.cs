/*
 * Maps each PACKET_TYPE value to the Coop_Model_Base subclass that carries that packet's fields,
 * returned as a System.Type rather than an instance. GetModelType is an extension method, so it is
 * called as packetType.GetModelType(). Each model in this document that appears here sets, in its
 * parameterless constructor, the same PACKET_TYPE that the case returning it uses. Any value
 * without a case falls back to Coop_Model_Base, which has none of the subclass fields.
 */
using System;

internal static class PACKET_TYPE_Extention
{
	/// <summary>
	/// The result is only a Type; whatever consumes it must create or fill the instance itself.
	/// </summary>
	public static Type GetModelType(this PACKET_TYPE type)
	{
		// Each PACKET_TYPE value may appear in only one case, because C# rejects duplicate case
		// labels. Since every case returns at once, the order of the cases has no effect.
		switch (type)
		{
			// Room
		case PACKET_TYPE.ROOM_JOIN: return typeof(Coop_Model_RoomJoin);
		case PACKET_TYPE.ACK: return typeof(Coop_Model_ACK);
		case PACKET_TYPE.ROOM_LEAVE: return typeof(Coop_Model_RoomLeave);
		case PACKET_TYPE.ROOM_STATUS_REQUEST: return typeof(Coop_Model_RoomStatusRequest);
		case PACKET_TYPE.ROOM_STATUS_RESPONSE: return typeof(Coop_Model_RoomStatusResponse);
		case PACKET_TYPE.ROOM_KICK: return typeof(Coop_Model_RoomKick);
		// Matches Coop_Model_Continue, whose constructor sets PACKET_TYPE.CONTINUE.
		case PACKET_TYPE.CONTINUE:	return typeof(Coop_Model_Continue);
		// CLIENT_STATE maps to Coop_Model_ClientStatus, whose constructor sets CLIENT_STATE.
		// REQUEST_CLIENT_STATE, further down, maps to a different class.
		case PACKET_TYPE.CLIENT_STATE:	return typeof(Coop_Model_ClientStatus);
		// Coop_Model_ClientInfo and Coop_Model_ClientAction each set the same type in their
		// constructors as the case that returns them.
		case PACKET_TYPE.CLIENT_INFO:	return typeof(Coop_Model_ClientInfo);
		case PACKET_TYPE.CLIENT_ACTION:	return typeof(Coop_Model_ClientAction);

			// MatchingRoom
		case PACKET_TYPE.MATCH_START_CONFIRM:	return typeof(Coop_Model_MatchConfirm);
		case PACKET_TYPE.MATCH_START_ACCEPT:	return typeof(Coop_Model_MatchAccept);
		case PACKET_TYPE.MATCH_START: return typeof(Coop_Model_MatchStart);

			// StageManager
		case PACKET_TYPE.STAGEMANAGER_STAGE_CHANGE: return typeof(Coop_Model_StageManagerStageChange);
		case PACKET_TYPE.STAGEMANAGER_PLAYING: return typeof(Coop_Model_StageManagerPlaying);
		case PACKET_TYPE.STAGEMANAGER_CONTINUE:	return typeof(Coop_Model_StageManagerContinue);
		case PACKET_TYPE.STAGEMANAGER_CLEAR: return typeof(Coop_Model_StageManagerStageClear);
		case PACKET_TYPE.STAGEMANAGER_STAGE_IN: return typeof(Coop_Model_StageManagerStageIn);

			// Character
		case PACKET_TYPE.CHARACTER_IDLE: return typeof(Coop_Model_CharacterIdle);
		case PACKET_TYPE.CHARACTER_DEAD: return typeof(Coop_Model_CharacterDead);
		case PACKET_TYPE.CHARACTER_DAMAGE: return typeof(Coop_Model_CharacterDamage);
		case PACKET_TYPE.CHARACTER_DAMAGE_BLAST: return typeof(Coop_Model_CharacterDamageBlast);
		case PACKET_TYPE.CHARACTER_DAMAGE_UPPER: return typeof(Coop_Model_CharacterDamageUpper);
		case PACKET_TYPE.CHARACTER_MOVE_TO_POS:	return typeof(Coop_Model_CharacterMoveToPos);
		case PACKET_TYPE.CHARACTER_MOVE_TO_TARGET:	return typeof(Coop_Model_CharacterMoveToTarget);
		case PACKET_TYPE.CHARACTER_MOVE_TO_TARGET_PATHS:	return typeof(Coop_Model_CharacterMoveToTargetPaths);
		case PACKET_TYPE.CHARACTER_MOVE_TURNING:	return typeof(Coop_Model_CharacterMoveTurning);
		case PACKET_TYPE.CHARACTER_MOVE_BACK:	return typeof(Coop_Model_CharacterMoveBack);
		case PACKET_TYPE.CHARACTER_PREDATION:	return typeof(Coop_Model_CharacterPredation);
		case PACKET_TYPE.CHARACTER_ACTION:	return typeof(Coop_Model_CharacterAction);
		case PACKET_TYPE.CHARACTER_SKILL_WAITING:	return typeof(Coop_Model_CharacterSkillWaiting);
		case PACKET_TYPE.CHARACTER_ROTATE:	return typeof(Coop_Model_CharacterRotate);
		// PLAYER_MOVE and PORTAL_PLAYER_MOVE map to separate classes, as do PLAYER_MOVE_OUTSIDE
		// and PLAYER_MOVE_OUTSIDE_SYNC further down.
		case PACKET_TYPE.PLAYER_MOVE: return typeof(Coop_Model_PlayerMove);
		case PACKET_TYPE.PORTAL_PLAYER_MOVE: return typeof(Coop_Model_PortalPlayerMove);
		case PACKET_TYPE.REMACTH: return typeof(Coop_Model_Rematch);
		case PACKET_TYPE.PORTAL_PLAYER_POSITION: return typeof(Coop_Model_PortalPlayerPosition);
		case PACKET_TYPE.PORTAL_QUEST_CHANGE: return typeof(Coop_Model_PortalQuestChange);
		case PACKET_TYPE.PLAYER_ACTION: return typeof(Coop_Model_PlayerAction);
		case PACKET_TYPE.PLAYER_DAMAGE_BLAST: return typeof(Coop_Model_PlayerDamageBlast);
		case PACKET_TYPE.PLAYER_DAMAGE_UPPER: return typeof(Coop_Model_PlayerDamageUpper);
		case PACKET_TYPE.PLAYER_SETP_IN: return typeof(Coop_Model_PlayerStepIn);

			// Monster
		case PACKET_TYPE.MONSTER_MOVE:	return typeof(Coop_Model_MonsterMove);
		case PACKET_TYPE.MONSTER_CAUTION_IDLE:	return typeof(Coop_Model_MonsterCautionIdle);
		case PACKET_TYPE.MONSTER_DOWN: return typeof(Coop_Model_MonsterDown);

			// Jagger
		case PACKET_TYPE.JAGGER_ACTION: return typeof(Coop_Model_JaggerAction);
		case PACKET_TYPE.JAGGER_IDLE_TIRED: return typeof(Coop_Model_JaggerIdleTired);
		case PACKET_TYPE.JAGGER_JUMP: return typeof(Coop_Model_JaggerJump);

			// StoneGolem
		case PACKET_TYPE.STONEGOLEM_GET_ANGRY: return typeof(Coop_Model_StoneGolemGetAngry);
		case PACKET_TYPE.STONEGOLEM_KNOCK_DOWN: return typeof(Coop_Model_StoneGolemKnockDown);

			// PlacementObject
		case PACKET_TYPE.PLACEMENTOBJECT_IDLE: return typeof(Coop_Model_PlacementObjectIdle);
		case PACKET_TYPE.PLACEMENTOBJECT_CRUSH: return typeof(Coop_Model_PlacementObjectCrush);

			// MoveObject
		case PACKET_TYPE.MOVEOBJECT_IDLE: return typeof(Coop_Model_MoveObjectIdle);
		case PACKET_TYPE.MOVEOBJECT_WAIT: return typeof(Coop_Model_MoveObjectWait);
		case PACKET_TYPE.MOVEOBJECT_MOVE: return typeof(Coop_Model_MoveObjectMove);
		case PACKET_TYPE.MOVEOBJECT_RESET: return typeof(Coop_Model_MoveObjectReset);

			// SwitchBase
		case PACKET_TYPE.SWITCHBASE_VALIDATE: return typeof(Coop_Model_SwitchBaseValidate);
		case PACKET_TYPE.SWITCHBASE_INVALIDATE: return typeof(Coop_Model_SwitchBaseInvalidate);
		// The three lettered switch types map to Coop_Model_PuzzleSwitchBase classes, not
		// Coop_Model_SwitchBase ones. SWITCHBASE_PRESSING, further down, maps to
		// Coop_Model_SwitchBasePressing.
		case PACKET_TYPE.SWITCHBASE_ALPHA: return typeof(Coop_Model_PuzzleSwitchBaseAlpha);
		case PACKET_TYPE.SWITCHBASE_BETA: return typeof(Coop_Model_PuzzleSwitchBaseBeta);
		case PACKET_TYPE.SWITCHBASE_GAMMA: return typeof(Coop_Model_PuzzleSwitchBaseGamma);

			// Door
		case PACKET_TYPE.DOOR_OPEN: return typeof(Coop_Model_DoorOpen);
		case PACKET_TYPE.DOOR_CLOSE: return typeof(Coop_Model_DoorClose);

			// SpawnEnemy
		case PACKET_TYPE.SPAWN_ENEMIES:	return typeof(Coop_Model_SpawnEnemies);

			// CharacterStatus
		case PACKET_TYPE.DAMAGE:	return typeof(Coop_Model_Damage);
		case PACKET_TYPE.POSITION:	return typeof(Coop_Model_Position);
		// Matches Coop_Model_Collide, whose constructor sets PACKET_TYPE.COLLIDE.
		case PACKET_TYPE.COLLIDE:	return typeof(Coop_Model_Collide);
		// STATUS, STATUS_END and STATUS_FROM_OTHERS are three distinct packets with three classes.
		case PACKET_TYPE.STATUS:	return typeof(Coop_Model_Status);
		case PACKET_TYPE.TARGET:	return typeof(Coop_Model_Target);
		case PACKET_TYPE.INTEGER:	return typeof(Coop_Model_Integer);
		case PACKET_TYPE.HATE:	return typeof(Coop_Model_Hate);
		case PACKET_TYPE.HIT:	return typeof(Coop_Model_Hit);
		// HEAL, SP_HEAL and BURST_HEAL map to three different classes.
		case PACKET_TYPE.HEAL:	return typeof(Coop_Model_Heal);
		case PACKET_TYPE.SP: return typeof(Coop_Model_Sp);

			// KingCrab
		case PACKET_TYPE.KINGCRAB_ANGRY: return typeof(Coop_Model_KingCrabStateAngry);
		case PACKET_TYPE.KINGCRAB_KNOCK_DOWN: return typeof(Coop_Model_KingCrabStateKnockDown);
		case PACKET_TYPE.REQUEST_CLIENT_STATE: return typeof(Coop_Model_RequestClientStatus);
		// MONSTER_WARP maps to Coop_Model_MonsterStateWarp, while MONSTER_WARP_POSITION maps to
		// Coop_Model_MonsterWarpPostion; the two are not interchangeable.
		case PACKET_TYPE.MONSTER_WARP: return typeof(Coop_Model_MonsterStateWarp);
		case PACKET_TYPE.MONSTER_ANGRYEXPRESSION: return typeof(Coop_Model_MonsterStateAngryExpression);

			// Common
		case PACKET_TYPE.TREASUREBOX_CRUSH: return typeof(Coop_Model_TreasureBoxStateCrush);
		// Each shadow clone crush type has its own class. SHADOW_CLONE_STAND_CRUSH is listed
		// further down, apart from this group.
		case PACKET_TYPE.SHADOW_CLONE_CRUSH: return typeof(Coop_Model_ShadowCloneCrush);
		case PACKET_TYPE.SHADOW_CLONE_FUNNEL_CRUSH: return typeof(Coop_Model_ShadowCloneFunnelCrush);
		case PACKET_TYPE.SHADOW_CLONE_ROUND_CRUSH: return typeof(Coop_Model_ShadowCloneRoundCrush);
		case PACKET_TYPE.PUMPKINBOM_CRUSH: return typeof(Coop_Model_PumpkinBomCrush);

		case PACKET_TYPE.MONSTER_MODECHANGE: return typeof(Coop_Model_MonsterStateModeChange);

		// Matches Coop_Model_CharacterChange, whose constructor sets CHARACTER_CHANGE.
		case PACKET_TYPE.CHARACTER_CHANGE: return typeof(Coop_Model_CharacterChange);
		case PACKET_TYPE.SP_HEAL: return typeof(Coop_Model_SpHeal);
		case PACKET_TYPE.SP_DAMAGE: return typeof(Coop_Model_SpDamage);

		// Matches Coop_Model_BurstGaugeHeal, whose parameterless constructor, which the other
		// constructors chain to, sets BURST_HEAL.
		case PACKET_TYPE.BURST_HEAL: return typeof(Coop_Model_BurstGaugeHeal);

		case PACKET_TYPE.SP_DISTRIBUTE: return typeof(Coop_Model_SpDistribute);

		case PACKET_TYPE.FLOWER_SP_RECOVERY_BUD: return typeof(Coop_Model_FlowerSpRecoveryBud);
		case PACKET_TYPE.FLOWER_SP_RECOVERY_BLOOMING: return typeof(Coop_Model_FlowerSpRecoveryBlooming);

		case PACKET_TYPE.STAGE_OBJECT_ID_CHECK: return typeof(Coop_Model_StageObjectIdCheck);

		case PACKET_TYPE.FLOWER_BELL_RINGING: return typeof(Coop_Model_FlowerBellRinging);

		case PACKET_TYPE.MONITORING_CAMERA_OBJECT_MONITORING: return typeof(Coop_Model_MonitoringCameraObjectMonitoring); 
		case PACKET_TYPE.MONITORING_CAMERA_OBJECT_STOP: return typeof(Coop_Model_MonitoringCameraObjectStop); 

		case PACKET_TYPE.PLAYER_PRE_PUPPET: return typeof(Coop_Model_PlayerPrePuppet);
		case PACKET_TYPE.PLAYER_PUPPET: return typeof(Coop_Model_PlayerPuppet);

		case PACKET_TYPE.FUNNEL_BULLET_ACTION: return typeof(Coop_Model_FunnelBulletAction);

		case PACKET_TYPE.SHIELD: return typeof(Coop_Model_Shield);

		case PACKET_TYPE.STATUS_END: return typeof(Coop_Model_StatusEnd);

		// The waiting class name is spelled Coop_Model_BrekableSpawnObjectWaiting, and the case
		// must use it as it stands.
		case PACKET_TYPE.BREAKABLE_SPAWN: return typeof(Coop_Model_BreakableSpawnObjectSpawn);
		case PACKET_TYPE.BREAKABLE_WAITING: return typeof(Coop_Model_BrekableSpawnObjectWaiting);

		case PACKET_TYPE.SKILL_TOUCH: return typeof(Coop_Model_SkillTouch);

		// Matches Coop_Model_Charge, whose constructor sets CHARGE. SKILL_CHARGE and RAYS_CHARGE
		// map to other classes.
		case PACKET_TYPE.CHARGE: return typeof(Coop_Model_Charge);

		case PACKET_TYPE.STAGEMANAGER_STAGE_IN_BOSSCAMERA: return typeof(Coop_Model_StageInBossCamera);
		case PACKET_TYPE.STAGEMANAGER_STAGE_IN_PLAYERCAMERA: return typeof(Coop_Model_StageInPlayerCamera);

		case PACKET_TYPE.CHARACTER_IMMOBILE: return typeof(Coop_Model_CharacterStateImmobile);
		// Each standby and non-standby pair, here and for the jet cannon and jump warp types, maps
		// to two separate classes.
		case PACKET_TYPE.CHARACTER_STANDBY_CANNON_WARP: return typeof(Coop_Model_CharacterStateStandbyCannonWarp);
		case PACKET_TYPE.CHARACTER_CANNON_WARP: return typeof(Coop_Model_CharacterStateCannonWarp);
		case PACKET_TYPE.CHARACTER_STANDBY_JETCANNON: return typeof(Coop_Model_CharacterStateStandbyJetCannon);
		case PACKET_TYPE.CHARACTER_JETCANNON: return typeof(Coop_Model_CharacterStateJetCannon);
		case PACKET_TYPE.CHARACTER_RESURRECTION: return typeof(Coop_Model_CharacterStateResurrection);
		case PACKET_TYPE.RECOVER_CAPSULE: return typeof(Coop_Model_RecoverCapsule);
		case PACKET_TYPE.CHARACTER_INHOTSPRINGS: return typeof(Coop_Model_CharacterStateInHotSprings);

		case PACKET_TYPE.SHADOW_CLONE_STAND_CRUSH: return typeof(Coop_Model_ShadowCloneStandCrush);

		case PACKET_TYPE.ACTION_SKILL_MOVE: return typeof(Coop_Model_ActionSkillMove);

		case PACKET_TYPE.FOOK_SHOT_MOVE: return typeof(Coop_Model_CharacterStateFookShotMove);
		
		case PACKET_TYPE.CARRYABLE_OBJECT_CARRIED: return typeof(Coop_Model_CarryableObjectCarried);
		case PACKET_TYPE.REMOVE_CARRYING: return typeof(Coop_Model_RemoveCarrying);

		case PACKET_TYPE.CHARACTER_MOUNTABLE_BALLISTA: return typeof(Coop_Model_CharacterStateMountableBallista);

		case PACKET_TYPE.CHARACTER_MOVE_FLOOR_STEP: return typeof(Coop_Model_CharacterStateMoveFloorStep);

		case PACKET_TYPE.CONDITIONAL_GUARD: return typeof(Coop_Model_ConditionalGuard);

		case PACKET_TYPE.SKILL_CHARGE: return typeof(Coop_Model_SkillCharge);
		case PACKET_TYPE.WEAPON_SUB_TYPE: return typeof(Coop_Model_WeaponSubType);

		// Matches Coop_Model_ClientEditStatus, whose constructor sets CLIENT_EDIT_STATUS.
		case PACKET_TYPE.CLIENT_EDIT_STATUS: return typeof(Coop_Model_ClientEditStatus);

		// Matches Coop_Model_BulletShootSync, whose constructor sets BULLET_SHOOT_SYNC.
		case PACKET_TYPE.BULLET_SHOOT_SYNC: return typeof(Coop_Model_BulletShootSync);

		case PACKET_TYPE.MONSTER_WARP_POSITION: return typeof(Coop_Model_MonsterWarpPostion);

		case PACKET_TYPE.OPERATE_BOMB: return typeof(Coop_Model_OperateBomb);

		case PACKET_TYPE.STAMP_ROOM: return typeof(Coop_Model_StampRoom);
		case PACKET_TYPE.STAMP_INGAME: return typeof(Coop_Model_StampInGame);

		case PACKET_TYPE.MONSTER_MOVEACTION: return typeof(Coop_Model_MonsterStateMoveAction);
		case PACKET_TYPE.MONSTER_MOVESYNC: return typeof(Coop_Model_MonsterMoveSync);

		case PACKET_TYPE.PITFALL_AT_TWICE_HALFBREAK: return typeof(Coop_Model_PitfallAtTwiceHalfBreak);
		case PACKET_TYPE.PITFALL_AT_TWICE_COMPBREAK: return typeof(Coop_Model_PitfallAtTwiceCompBreak);

		case PACKET_TYPE.RAYS_ACTION: return typeof(Coop_Model_RaysAction);
		case PACKET_TYPE.RAYS_CHARGE: return typeof(Coop_Model_RaysCharge);

		case PACKET_TYPE.FORCE_TARGET_COMPONENT: return typeof(Coop_Model_ForceTargetComponent);

		case PACKET_TYPE.MONSTER_STATE_MOVE_ACTION_MOVE_SYNC: return typeof(Coop_Model_MonsterMoveActionMoveSync);

		case PACKET_TYPE.DEFENCE_CHANGE_BARRIER_DAMAGE: return typeof(Coop_Model_DefenceChangeBarrierDamage);
		case PACKET_TYPE.SET_PARENT_MONSTER: return typeof(Coop_Model_SetParentMonster);

		case PACKET_TYPE.MONSTER_PARAMETER_INT: return typeof(Coop_Model_MonsterParameterInt);

		case PACKET_TYPE.MONSTER_STATE_FORCE_MOVE: return typeof(Coop_Model_MonsterStateForceMove);
		case PACKET_TYPE.MONSTER_STATE_VECTOR_MOVE: return typeof(Coop_Model_MonsterStateVectorMove);

		// SPECIALACTION, SPECIAL_ACTION_BUFF and SPECIAL_ACTION_AREA map to three separate
		// classes.
		case PACKET_TYPE.SPECIALACTION: return typeof(Coop_Model_SpecialAction);

		case PACKET_TYPE.MONSTER_DEATHACTION: return typeof(Coop_Model_MonsterStateDeathAction);

		case PACKET_TYPE.PLAYER_EXTREME_KNOCK_DOWN: return typeof(Coop_Model_PlayerExtremeKnockDown);

		case PACKET_TYPE.LEVELUP_BULLET: return typeof(Coop_Model_LevelupBullet);
		case PACKET_TYPE.CHARACTER_STATUS_LEVELUP_ATTACK_RECT: return typeof(Coop_Model_CharacterStatusLevelupAttackRect);
		case PACKET_TYPE.BUFF: return typeof(Coop_Model_Buff);

		// Matches Coop_Model_Bool, whose constructor sets BOOLEAN. MONSTER_PARAMETER_BOOL maps
		// elsewhere.
		case PACKET_TYPE.BOOLEAN: return typeof(Coop_Model_Bool);

		case PACKET_TYPE.MONSTER_PARAMETER_BOOL: return typeof(Coop_Model_MonsterParameterBool);

		case PACKET_TYPE.TERRAIN_EFFECT: return typeof(Coop_Model_TerrainEffect);

		case PACKET_TYPE.HPRATE_DAMAGE: return typeof(Coop_Model_HpRateDamage);

		case PACKET_TYPE.QTE_JUDGE_UPDATE: return typeof(Coop_Model_QuickTimeEventJudgeUpdate);
		case PACKET_TYPE.QTE_JUDGE_END: return typeof(Coop_Model_QuickTimeEventJudgeEnd);

		case PACKET_TYPE.COUNTDOWN_DEATH: return typeof(Coop_Model_CountDownDeath);

		case PACKET_TYPE.POP_ENEMY: return typeof(Coop_Model_PopEnemy);

		case PACKET_TYPE.DRAW_LINE_ATTACK: return typeof(Coop_Model_DrawLineAttack);

		// DRAG_LOCK_ON_ATTACK maps to Coop_Model_LockOnAttack, a name that drops the DRAG part.
		case PACKET_TYPE.DRAG_LOCK_ON_ATTACK: return typeof(Coop_Model_LockOnAttack);

		case PACKET_TYPE.PLAY_SE: return typeof(Coop_Model_PlaySe);

		case PACKET_TYPE.REBORN_FROM_QUEST_SETTING: return typeof(Coop_Model_RebornFromQuestSetting);

		case PACKET_TYPE.SWITCHBASE_PRESSING: return typeof(Coop_Model_SwitchBasePressing);

		case PACKET_TYPE.PLAYER_MOVE_OUTSIDE: return typeof(Coop_Model_PlayerMoveOutside);
		case PACKET_TYPE.PLAYER_MOVE_OUTSIDE_SYNC: return typeof(Coop_Model_PlayerMoveOutsideSync);

		case PACKET_TYPE.TAP_AREA_ATTACK: return typeof(Coop_Model_TapAreaAttack);

		case PACKET_TYPE.CHARACTER_PREDATION_UNABLE_ACT: return typeof(Coop_Model_CharacterPredationUnableAct);

		// SKIPACTION maps to Coop_Model_SkipAction and ACTION_SKIP to Coop_Model_ActionSkip; they
		// are separate enum values with separate classes.
		case PACKET_TYPE.SKIPACTION: return typeof(Coop_Model_SkipAction);

		// PLAYER_AUTO_SUPPORT maps to Coop_Model_AutoSupport, without the Player prefix.
		case PACKET_TYPE.PLAYER_AUTO_SUPPORT: return typeof(Coop_Model_AutoSupport);
		
		case PACKET_TYPE.MONSTER_MOVE_CIRCULATE: return typeof(Coop_Model_MonsterMoveCirculate);

		case PACKET_TYPE.STATUS_FROM_OTHERS: return typeof(Coop_Model_StatusFromOthers);

		case PACKET_TYPE.CHARACTER_STANDBY_JUMP_WARP: return typeof(Coop_Model_CharacterStateStandbyJumpWarp);
		case PACKET_TYPE.CHARACTER_JUMP_WARP: return typeof(Coop_Model_CharacterStateJumpWarp);

		case PACKET_TYPE.RUNE_DRIVE_SET: return typeof(Coop_Model_RuneDriveSet);

		case PACKET_TYPE.ACTION_SKIP: return typeof(Coop_Model_ActionSkip);

		case PACKET_TYPE.SPECIAL_ACTION_BUFF: return typeof(Coop_Model_SpecialActionBuff);
		case PACKET_TYPE.SPECIAL_ACTION_AREA: return typeof(Coop_Model_SpecialActionArea);

		case PACKET_TYPE.RENSEN_OK: return typeof(Coop_Model_RensenOk);

		case PACKET_TYPE.MONSTER_CATCH: return typeof(Coop_Model_MonsterCatch);

		case PACKET_TYPE.EFFECT: return typeof(Coop_Model_Effect);

		// A PACKET_TYPE added to the enum must get a case here, or it reaches the default below.
		case PACKET_TYPE.TOTAL_DAMAGE: return typeof(Coop_Model_TotalDamage);


		// Unlisted values, and any int cast to PACKET_TYPE that names no member, return the base
		// class rather than throwing.
		default:
			return typeof(Coop_Model_Base);
		}
	}
}
