/*
 * Drives a monster that walks to stage placement objects and flees from its target. Start uses
 * clusterId to pick which placement objects, matched by EventID and sorted by objectId, are move
 * targets, uses val2 to decide whether they are picked at random, and hooks the AI's "isEscaped"
 * flag. ModeChange only acts on the owning or standalone instance, and OnModeChange records
 * actionMode. In MOVETARGET mode the chosen target index is broadcast, so every coop peer removes
 * the same entry. Update caps the time spent escaping, and GetRunSpeed, Damage and the shader
 * overrides adjust speed, damage taken and look.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Monster_0055 : LowMonster
{	
	/// <summary>
	/// Stays -1 when clusterId is not positive, so only placement objects whose EventID is -1 are
	/// collected.
	/// </summary>
	private int enemyMoveTargetEventId = -1;	
	enum Mode
	{
		IDLE = 0,
		MOVETARGET,
		ESCAPE,		//逃げる
	}

	private Vector3 LastDamagePosition;
	/// <summary>
	/// The pool of candidate targets, built once by setupMoveTarget. findMoveTarget_Impl removes
	/// the chosen entry and appends the earlier target back.
	/// </summary>
	private List<PlacementObject> moveTargetEventObjects = null;
	private PlacementObject moveTarget = null;
	private PlacementObject prevTarget = null;
	/// <summary>
	/// Seconds of ESCAPE mode allowed before isEscaped is raised. Start sets it to 25, and
	/// runOffTime counts toward it.
	/// </summary>
	private float runOffLimitTime;
	private float runOffTime;
	private bool randomMove = false;
	private AISystem.AIRuntimeController aiRunTimeController = null;
	private AISystem.BoolParameter isEscapedParameter = null;
	private Mode actionMode;

	protected override void Start()
	{
		base.Start();
		SetupDefaultShader();
		if( stageEnemyData.data.clusterId > 0 ) {
			this.enemyMoveTargetEventId = stageEnemyData.data.clusterId;
		}
		if( stageEnemyData.data.val2 > 0 ) {
			this.randomMove = true;
		}
		// Must run after enemyMoveTargetEventId is set, because the list is filtered by it and is
		// never rebuilt once created.
		setupMoveTarget();
		EnemyAIController controller = this.controller as EnemyAIController;
		if( controller != null ) {
			this.aiRunTimeController = controller.aiRuntimeController;
			if( this.aiRunTimeController != null ) {
				this.isEscapedParameter = this.aiRunTimeController.GetParameter( "isEscaped" ) as AISystem.BoolParameter;
				if( this.isEscapedParameter != null ) {
					this.isEscapedParameter.Value = false;
				}
			}
		}
		ModeChange( Mode.IDLE );
		this.runOffTime = 0f;
		this.runOffLimitTime = 25f;
	}

	protected override void Update()
	{
		base.Update();
		// AISystem
		if( aiRunTimeController == null ) {
			EnemyAIController controller = this.controller as EnemyAIController;
			if( controller != null ) {
				this.aiRunTimeController = controller.aiRuntimeController;
				if( this.aiRunTimeController != null ) {
					this.isEscapedParameter = this.aiRunTimeController.GetParameter( "isEscaped" ) as AISystem.BoolParameter;
					if( this.isEscapedParameter != null ) {
						this.isEscapedParameter.Value = false;
					}
				}
			}
		}
		if( actionMode == Mode.ESCAPE ) {
			// 逃げ続けられる限界時間設定
			if( runOffLimitTime > runOffTime ) {
				runOffTime += Singleton<TimeManager>.I.DeltaTime3D;
			} else {
				runOffTime = 0f;
				if( this.isEscapedParameter != null ) {
					this.isEscapedParameter.Value = true;
				}
			}
		}

		if( StateContext.CurrentState != null ) {
			switch( StateContext.CurrentState.GetID() ) {
				case (int)CharacterState.PlayerStateType.CHARGE_ATTACK_STANDBY_1:
				case (int)CharacterState.PlayerStateType.CHARGE_ATTACK_STANDBY_2:
					//溜め攻撃準備中はターゲット再抽出しない
					break;
				default:
					// While no target is held, the controller's candidate list is refreshed with
					// the other-team characters inside the sensor area.
					if( targetObject == null && SensorArea != null ) { controller.insideCharacters = SensorArea.GetCharactersInside( SensorArea.FilterOtherTeamId ); }
					break;
			}
		}
	}

	public override void OnActionEnd( ActionSkillTable.Data skill )
	{
		base.OnActionEnd( skill );
		if( skill != null ) {
			// Ending the skill in enemy skill slot 0 hides the monster by deactivating its
			// GameObject.
			if( skill.skillId == GetEnemySkillId( 0 ) ) {
				this.gameObject.SetActive( false );
			}
		}
	}

	public override float GetRunSpeed()
	{
		// Example: with MoveSpeedCoefficient 1 the run speed is 2, or 5 in ESCAPE mode (2 × 2.5).
		float speed = 2.0f * MoveSpeedCoefficient;
		if( actionMode == Mode.ESCAPE ) {
			speed *= 2.5f;
		}
		return (speed);
	}

	/// <summary>
	/// 逃げるときに使う
	/// </summary>
	protected void Escape()
	{
		// Switching to MaxHate drops the current target and reruns selection, so the monster flees
		// from the highest-hate character.
		if( controller.targetMode != ControllerBase.TargetMode.MaxHate ) {
			LostTarget();
			controller.targetMode = ControllerBase.TargetMode.MaxHate;
			controller.Thinking();
		}
		if( null == TargetObject ) {
			return;
		}

		//お互い同じ高さで計算
		Vector3 myPos = myTransform.position;
		myPos.y = 0.0f;
		Vector3 targetPos = TargetObject.myTransform.position;
		targetPos.y = 0.0f;

		// The flee vector is 8 units long on the ground plane, pointing from the target through
		// this monster.
		Vector3 escapeWay = ( myPos - targetPos ).normalized * 8.0f;
		Vector3? VEC = null;

		// Tries straight away first, then turned 90° and then -90° about the vertical axis. If all
		// three are blocked close by, it takes the reversed vector, toward the target's side.
		VEC = GetEscapeWay( escapeWay );
		if( VEC != null ) {
			escapeWay = VEC.Value;
		} else {
			VEC = GetEscapeWay( Quaternion.Euler( 0, 90, 0 ) * escapeWay );
			if( VEC != null ) {
				escapeWay = VEC.Value;
			} else {
				VEC = GetEscapeWay( Quaternion.Euler( 0, -90, 0 ) * escapeWay );
				if( VEC != null ) {
					escapeWay = VEC.Value;
				} else {
					escapeWay = Quaternion.Euler( 0, 180, 0 ) * escapeWay;
				}
			}
		}

		CharacterStateMoveToTargetPaths paths = new CharacterStateMoveToTargetPaths( this );
		paths.paths.Add( escapeWay + myTransform.position );
		StateContext.SetState( paths );
	}
	/// <summary>
	/// Casts a ray along way, limited to its length, against the stage layers. With no hit, way is
	/// returned unchanged. A hit within 3 units (squared distance 9) gives null. Otherwise the
	/// result is the flat vector to the hit point lengthened by 5 units; a hit 6 units away gives a
	/// vector 11 units long.
	/// </summary>
	Vector3? GetEscapeWay( Vector3 way )
	{
		Vector3? ret = null;
		int layerMask = 0;
		layerMask |= 1 << LayerMask.NameToLayer( "Stage" );
		layerMask |= 1 << LayerMask.NameToLayer( "StageAction" );
		layerMask |= 1 << LayerMask.NameToLayer( "StageObject" );
		layerMask |= 1 << LayerMask.NameToLayer( "BreakableStageObject" );
		layerMask |= 1 << LayerMask.NameToLayer( "StageCharaHit" );
		layerMask |= 1 << LayerMask.NameToLayer( "HitStageOnly" );
		Ray ray = new Ray( myTransform.position, way );
		RaycastHit hit = new RaycastHit();
		if( Physics.Raycast( ray, out hit, way.magnitude, layerMask ) ) {
			Vector3 distancePoint = hit.point - myTransform.position;
			distancePoint.y = 0f;
			float magSqr = distancePoint.sqrMagnitude;
			if( magSqr > 9.0f ) {
				ret = distancePoint + ( distancePoint.normalized * 5.0f );
			}
		}else{
			ret = way;
		}
	
		return ( ret );
	}

	void setupMoveTarget()
	{
		if( null == moveTargetEventObjects ) {
			moveTargetEventObjects = new List<PlacementObject>();
			List<StageObject> worldObjects = Singleton<StageManager>.I.stageObjects;
			for( int i = 0; i < worldObjects.Count; i++ ) {
				PlacementObject pobj = worldObjects[i] as PlacementObject;
				if( pobj != null && pobj.EventID == this.enemyMoveTargetEventId ) {
					moveTargetEventObjects.Add( pobj );
				}
			}
			if( moveTargetEventObjects.Count > 0 ) {
				// Sorted by ascending objectId, so a non-random pick (index 0) takes the lowest
				// objectId left in the pool.
				moveTargetEventObjects.Sort( ( po1, po2 ) => { return ( po1.objectId - po2.objectId ); } );
			}
		}
	}

	public override StageObject GetHandlingTargetObject()
	{
		return moveTarget;
	}

	/// <summary>
	/// 移動ミッション最初の対象を発見
	/// </summary>
	void findMoveTarget()
	{
		int targetEventIndex = 0;
		// Integer Random.Range excludes the upper bound, giving 0 to Count-1. An empty pool yields
		// 0, which findMoveTarget_Impl rejects.
		if( this.randomMove ) {
			targetEventIndex = Random.Range( 0, moveTargetEventObjects.Count );
		}
		// The index is sent to this object on the other peers, which run findMoveTarget_Impl with
		// it so their pools stay in step.
		if( CoopManager.IsSynchronize ) {
			var send_Parameter = new Coop_Model_Integer();
			send_Parameter.IntegerValue = targetEventIndex;
			send_Parameter.dest_object_id = Singleton<StageManager>.I.GetStageObjectId( this );
			Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_Integer>( send_Parameter );
		}

		findMoveTarget_Impl( targetEventIndex );
	}

	void findMoveTarget_Impl( int targetEventIndex )
	{
		// Example: with pool A,B,C and index 0, the first pick takes A and the second takes B. The
		// third pick first appends A back, so A can be chosen again.
		if( prevTarget != null ) {
			moveTargetEventObjects.Add( prevTarget );
		}

		// An out-of-range index leaves the current target unchanged.
		if( moveTargetEventObjects.Count <= targetEventIndex || targetEventIndex < 0 ) {
			return;
		}

		prevTarget = moveTarget;
		moveTarget = moveTargetEventObjects[targetEventIndex];
		moveTargetEventObjects.RemoveAt( targetEventIndex );

		// Targeting switches to OwnerHandling, whose target comes from GetHandlingTargetObject.
		LostTarget();
		controller.targetMode = ControllerBase.TargetMode.OwnerHandling;
		controller.Thinking();
	}

	public override bool HandleCoopEvent( Coop_Model_Base model )
	{
		switch( model.packet_type ) {
			case PACKET_TYPE.INTEGER: {
					var recv_Parameter = model as Coop_Model_Integer;
					if( recv_Parameter != null ) {
						int targetEventIndex = recv_Parameter.IntegerValue;
						findMoveTarget_Impl( targetEventIndex );
					}
				}
				break;
			default:
				return ( base.HandleCoopEvent( model ) );
		}

		return ( true );
	}

	void ModeChange( Mode mode )
	{
		ModeChange( (int)mode );
	}
	void ModeChange( int mode )
	{
		// Other peers skip this, and no mode change is made while dead. The mode travels in a
		// MonsterStateModeChange state.
		if( IsOriginal == false && IsStandalone == false ) {
			return;
		}
		if( StateContext.CurrentState is CharacterStateDead ) {
			return;
		}
		MonsterStateModeChange cState = new MonsterStateModeChange( this );
		cState.Setup( mode );
		StateContext.SetState( cState );
	}
	public override void OnModeChange( int mode )
	{
		actionMode = (Mode)mode;
		switch( mode ) {
			case (int)( Mode.IDLE ):
				break;
			case (int)( Mode.MOVETARGET ):
				// Only the owner picks; other peers receive the same pick through HandleCoopEvent.
				if( IsOriginal || IsStandalone ) {
					findMoveTarget();
				}
				break;
			case (int)( Mode.ESCAPE ):
				controller.targetMode = ControllerBase.TargetMode.MaxHate;
				break;
			default:
				break;
		}
	}

	public void SetMoveTarget()
	{
		ModeChange( Mode.MOVETARGET );
	}

	public void EscapeMode()
	{
		ModeChange( Mode.ESCAPE );
	}

	public override int Damage( DamageData damage )
	{
		// Any hit of 1 or more is cut to exactly 1, and elemental damage is removed, so a 350 hit
		// with 40 elemental deals 1. Values below 1 pass through unchanged.
		if( damage.DamageValue >= 1 ) {
			damage.DamageValue = 1;
		}
		damage.ElementDamageValue = 0;

		return ( base.Damage( damage ) );
	}

	public override void SetupAttackFlash( Refer.ActionSkillCategory skillCategory, int skillId )
	{
		if( 0 == skillId ) {
			return;
		}

		base.SetupAttackFlash( skillCategory, skillId );
	}

	public override void SetupDefaultShader()
	{
		foreach( var render in toonRenderers ) {
			if( render == null || render.materials == null ) {
				continue;
			}

			for( var i = 0; i < render.materials.Count(); i++ ) {
				var m = render.materials[i];
				if( m == null ) {
					continue;
				}
				// Materials whose name contains "_spc" get the metallic shader and the default
				// reflect and refract cube maps; all others get the default shader.
				if( m.name.Contains( "_spc" ) ) {
					m.shader = Singleton<CharacterManager>.I.metalicShader;
					m.SetTexture( "_ReflectTex", Singleton<GraphicsManager>.I.defaultReflectCubeMap );
					m.SetTexture( "_RefractTex", Singleton<GraphicsManager>.I.defaultRefractCubeMap );
				} else {
					m.shader = GetDefaultShader( );
				}
				m.SetColor( "_OutlineColor", Character.defaultOutlineColor );
			}
		}
		isUpdateOutline = true;
	}

	protected override void UpdateOutLineSize()
	{
		// Writes outLineSize to "_Outline" on every non-null material of every toon renderer.
		for( var t = 0; t < toonRenderers.Count; t++ ) {
			var r = toonRenderers[t];
			if( r == null ) {
				continue;
			}

			for( var m = 0; m < r.materials.Count(); m++ ) {
				var material = r.materials[m];
				if( material == null ) {
					continue;
				}
				material.SetFloat( "_Outline", outLineSize );
			}
		}
	}
}
