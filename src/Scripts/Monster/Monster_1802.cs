/*
 * A grabbing monster. StartCatch sets a catch transform and a scaled radius. Every Update,
 * UpdateCatch grabs friendly characters near the midpoint between the body and that transform,
 * until EndCatch zeroes the radius. CatchDamage hurts everything held, while taking damage
 * releases it. The IsTackled AI parameter is fetched in Start, or later in Update, which also
 * resets hit mode, visibility and catches once the controller appears.
 */
using UnityEngine;
using AISystem;

public class Monster_1802 : MiddleMonster
{
	EnemyAIController aiController;
	AISystem.BoolParameter isTackledParameter;
	/// <summary>
	/// A radius of 0 disables catching; StartCatch sets it and EndCatch clears it.
	/// </summary>
	float catcherRadius;

	/// <summary>
	/// SetObjVisible uses this without a null check, so SetupShadow must have set it first.
	/// </summary>
	GameObject shadowRoot;

	protected override void Awake()
	{
		base.Awake();
		// Set after base.Awake, so it overrides the base rotate speed.
		RotateSpeed = 3f;
	}

	protected override void SetupShadow()
	{
		if( shadows.Count == 0 )
		{
			string[] searchNameList = new string[]
			{
				"Spine",
				"Mouth",
				"Wing2_L",
				"Wing2_R",
				"Wing3_L",
				"Wing3_R",
				"Tail1",
				"Tail3",
			};

			SearchShadows( searchNameList, myTransform, ref shadows );
		}

		shadowRoot = base.SetupShadow( 0.75f, false, false );
	}

	public override CharacterStateMoveTurning MoveTurning()
	{
		CharacterStateMoveTurning state = new CharacterStateMoveTurning( this );
		// A random timer between 0.5 and 1, with speed fixed at 1.
		state.timer = Random.Range( 0.5f, 1f );
		state.speed = 1f;
		StateContext.SetState( state, true );	// 引数にtrueで、状態を置換するので状態破棄がコールされる
		return state;
	}

	protected override void Start()
	{
		base.Start();
		aiController = controller as EnemyAIController;
		if( null != aiController && null != aiController.aiRuntimeController )
		{
			isTackledParameter = (BoolParameter)aiController.aiRuntimeController.controller.GetParameter( "IsTackled" );
		}
	}

	protected override void Update()
	{
		base.Update();

		// Retries each frame while no EnemyAIController has been found; once it is found,
		// IsTackled is cleared, hit mode and visibility are restored, and catches are released.
		if( aiController == null )
		{
			aiController = controller as EnemyAIController;
			if( null != aiController && null != aiController.aiRuntimeController )
			{
				isTackledParameter = (BoolParameter)aiController.aiRuntimeController.controller.GetParameter( "IsTackled" );

				isTackledParameter.Value = false;
				SetHitMode( true );
				SetObjVisible( true );
				ReleaseAllCatchCharacter( true );

				if( IsAlive() )
				{
					Idle( false );
				}
			}
		}

		UpdateCatch();
	}

	void Down()
	{
		// The down duration is randomised between 1.0 and 1.5.
		this.Down( UnityEngine.Random.Range( 1.0f, 1.5f ) );
	}

	public override void PlayMotionDownStart()
	{
		// Down start, loop and end use fixed clips with suffixes _s, _l and _e.
		currentAnimationName = "anm_11024005_s";
		Motion.CrossFade( animation, currentAnimationName, -1.0f );
	}

	public override void PlayMotionDown()
	{
		currentAnimationName = "anm_11024005_l";
		Motion.CrossFade( animation, currentAnimationName, -1.0f );
	}

	public override void PlayMotionDownEnd()
	{
		currentAnimationName = "anm_11024005_e";
		Motion.CrossFade( animation, currentAnimationName, -1.0f );
	}

	public override void PlayMotionRun()
	{
		PlayMotionWalk();
	}

	public override void PlayMotionDamage()
	{
		base.PlayMotionDamage();
		// Any hit that plays the damage motion also drops what is caught.
		ReleaseChara();
	}

	public void SetObjVisible( bool isVisible )
	{
		shadowRoot.SetActive( isVisible );
		SetVisible( isVisible );
	}

	public override void OnActionEnd( ActionSkillTable.Data skill )
	{
		base.OnActionEnd( skill );

		// Skills at enemy indices 5 and 7 leave hit mode and visibility as they are; every other
		// skill restores both.
		if( GetEnemySkillId( 5 ) == skill.skillId || GetEnemySkillId( 7 ) == skill.skillId )
		{
			// Skip
		}
		else
		{
			SetHitMode( true );
			SetObjVisible( true );
		}
	}


	void UpdateCatch()
	{
		if( 0f < catcherRadius && null != CatchTransform )
		{
			// For example, the body at (0,0,0) and the catch transform at (0,2,4) give the centre
			// (0,1,2).
			Vector3 center = ( myTransform.position + CatchTransform.position ) * 0.5f;
			var charaList = Singleton<CharacterManager>.I.SearchValidFriends();
			foreach( var chara in charaList )
			{
				if( ! chara.IsOriginal && ! chara.IsStandalone )
				{
					continue; // 眷属じゃないやつはつかめない.
				}

				if( chara.StateContext.CurrentState is CharacterStatePredation )
				{
					continue; // 食われてるなら.
				}
				// Squared lengths avoid a square root; with radius 2, a character is caught when
				// its squared distance is below 4.
				if( ( chara.GetCenterPosition() - center ).sqrMagnitude < catcherRadius * catcherRadius )
				{
					CatchCharacter( chara );
				}
			}
		}
	}

	void StartCatch( object[] args )
	{
		// args[0] must be a string and args[1] a float, or the casts throw.
		string searchName = ( string )args[0];
		float radius = ( float )args[1];
		// Earlier catches are dropped even when the name is not found; in that case the early
		// return leaves catcherRadius at its previous value.
		ReleaseAllCatchCharacter( false );
		var trans = SearchTransform( searchName, false );
		if( null == trans )
		{
			return;
		}
		SetCatchTransform( trans );

		float scale = 1f;
		if( stageEnemyData != null )
		{
			scale = stageEnemyData.param.scale;
		}
		// For example, stage scale 1.5 and radius 2 give 3; without stage data, the scale is 1.
		catcherRadius = scale * radius;
	}

	void EndCatch()
	{
		catcherRadius = 0f;
	}

	public void CatchDamage( int attackId )
	{
		// One box collision is built per call and shared by every caught character.
		AttackCollision atkCollision = AttackCollision.CreateAttackBoxCollision
		(
			this,
			gameObject,
			currentAttack,
			attackId,
			Vector3.zero,
			Vector3.one,
			string.Empty,
			0.1f
		);

		Character[] charaArray = GetCatchCharacters();
		if( charaArray != null )
		{
			foreach( Character chara in charaArray )
			{
				chara.BeHurt
				(
					chara.GetWeakPointTransform( this ).gameObject,
					atkCollision
				);
			}
		}
	}

	void ReleaseChara()
	{
		// Zeroing the radius first stops the next UpdateCatch from grabbing the released
		// characters again.
		EndCatch();
		ReleaseAllCatchCharacter( true );
	}

	protected override void OnActionEndRelease( ActionSkillTable.Data skill )
	{
		// The end of skill index 9, with no action running, skips the base release.
		if( !IsActingAction() && skill != null && skill.skillId == GetEnemySkillId( 9 ) )
		{
			// SKILL9では何もしない...
		}
		else
		{
			base.OnActionEndRelease( skill );
		}
	}

	public override CharacterStatus AddStatus( CharacterStatus status )
	{
		if( status is CharacterStatusPoison )
		{
			CharacterStatusPoison dot = status as CharacterStatusPoison;
			// The poison's damage rate is forced to 10 on the passed object before the base adds
			// it.
			dot.DamageRate = 10;
		}

		return base.AddStatus( status );
	}
}
