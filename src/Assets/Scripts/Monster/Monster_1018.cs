/*
 * Runs a middle monster whose AI marks tackles through the IsTackle and IsTackled bool parameters
 * and which grabs nearby players during a window opened by stream events. Update fetches the AI
 * parameters late if Start missed them, then runs the tackle timer and the catch check each frame.
 * StartCatch and EndCatch set or clear a bone-based catch radius, and CatchDamage hurts whoever is
 * held. OnActionEnd cancels a tackle that is still inside its timer.
 */
using UnityEngine;
using System.Collections.Generic;

public class Monster_1018 : MiddleMonster
{
	/// <summary>
	/// Seconds IsTackled stays true before UpdateTackle clears it and idles.
	/// </summary>
	private const float TackleTime		= 2.5f;
	
	private EnemyAIController aiController					= null;
	private AISystem.BoolParameter isTackledParameter			= null;
	private AISystem.BoolParameter isTackleParameter			= null;
	private float tackleTimer								= 0;
	/// <summary>
	/// Zero means no catch window; StartCatch sets it and EndCatch clears it.
	/// </summary>
	private float catcherRadius								= 0;
	
	//開始処理
	protected override void Start ()
	{
		base.Start ();
		
		aiController = controller as EnemyAIController;
		if( null != aiController && null != aiController.aiRuntimeController ) {
			isTackledParameter					= aiController.aiRuntimeController.controller.GetParameter( "IsTackled" ) as AISystem.BoolParameter;
			isTackleParameter					= aiController.aiRuntimeController.controller.GetParameter( "IsTackle" ) as AISystem.BoolParameter;
		}
	}
	
	public override CharacterStateMoveTurning MoveTurning()
	{
		CharacterStateMoveTurning state	= new CharacterStateMoveTurning(this);
		// Turns last a random 0.5 to 1 second at speed 1.
		state.timer				= UnityEngine.Random.Range(0.5f, 1f);
		state.speed				= 1f;
		StateContext.SetState(state);
		return state;
	}
	
	//更新処理
	protected override void Update ()
	{
		base.Update();
		
		// Covers a controller not ready in Start: once the AI runtime appears, tackle state is
		// cleared, held characters are released and a living monster idles.
		if( null == aiController ){
			aiController = controller as EnemyAIController;
			if( null != aiController && null != aiController.aiRuntimeController ) {
				isTackledParameter					= aiController.aiRuntimeController.controller.GetParameter( "IsTackled" ) as AISystem.BoolParameter;
				isTackleParameter					= aiController.aiRuntimeController.controller.GetParameter( "IsTackle" ) as AISystem.BoolParameter;
				
				tackleTimer = 0;
				isTackledParameter.Value = false;
				isTackleParameter.Value = false;
				ReleaseAllCatchCharacter();
				if( IsAlive() ) {
					Idle(false);
				}
			}
		}
		UpdateTackle();
		UpadteCatch();
	}
	
	//タックルの時間設定
	protected void UpdateTackle() {
		if( null == isTackledParameter ) return;
		if( false == isTackledParameter.Value ) return;
		// Counts only while IsTackled is true; after 2.5 seconds, about 150 frames at 1/60 s, the
		// flag clears and the monster idles.
		if( tackleTimer < TackleTime ) {
			tackleTimer += Singleton<TimeManager>.I.DeltaTime3D;
			if( TackleTime <= tackleTimer ) {
				tackleTimer = 0;
				isTackledParameter.Value = false;
				
				if( IsAlive() ) {
					Idle(false);
				}
			}
		}
	}
	
	//掴み判定
	protected void UpadteCatch() {
		if( 0 >= catcherRadius || null == CatchTransform ) {
			return;
		}
		Vector3 CatchPosition = CatchTransform.position;
		List<Character> validList = Singleton<CharacterManager>.I.SearchValidFriends();
		foreach( Character chr in validList ) {
			// Only characters this client owns or runs standalone can be caught, and characters
			// already in predation are skipped.
			if( false == chr.IsOriginal && false == chr.IsStandalone ) {
				continue;
			}
			if( chr.IsPredation() ) {
				continue;
			}
			// Strict squared test: radius 2 catches centers less than 2 units from the catch bone.
			if( ( chr.GetCenterPosition() - CatchPosition ).sqrMagnitude < ( catcherRadius * catcherRadius ) ) {
				CatchCharacter(chr);
			}
		}
	}
	
	//掴み判定を出す モーション をストリームイベントから呼ぶ
	private void StartCatch( object[] args ) {
		// Stream event args are a bone name then a float radius; other types make these casts
		// throw.
		string boneName = (string)args[0];
		float radius = (float)args[1];
		
		Transform trans = SearchTransform( boneName );
		if( null == trans ) {
			return;
		}
		SetCatchTransform(trans);
		float scale = 1.0f;
		if( stageEnemyData != null ) {
			scale = stageEnemyData.param.scale;
		}
		// Radius scales with stage scale, so 2 at scale 1.2 gives 2.4.
		catcherRadius = scale * radius;
	}
	
	//掴み判定を終了する モーション をストリームイベントから呼ぶ
	private void EndCatch()
	{
		catcherRadius = 0;
	}
	
	private void ReleaseChara()
	{
		ReleaseAllCatchCharacter(true);
	}

	
	public void CatchDamage(int attackId)
	{
		// Without a current attack, there is no attack data to build the collision from.
		if( null == currentAttack ) {
			return;
		}
		
		AttackCollision attackCollider = AttackCollision.CreateAttackBoxCollision(this, gameObject, currentAttack, attackId, Vector3.zero, Vector3.one );
		Character[] validCatchers = GetCatchCharacters();
		if( null != validCatchers ) {
			foreach( Character sufferer in validCatchers ) {
				// Each held character is hurt at its weak point by one collision built from the
				// current attack and attackId.
				sufferer.BeHurt( sufferer.GetWeakPointTransform( this ).gameObject , attackCollider );
			}
		}
	}
	
	// アクションモーション終了の時に呼ばれる
	public override void OnActionEnd( ActionSkillTable.Data skill )
	{
		base.OnActionEnd(skill);
		SetHitMode(true);
		// An action that ends mid-tackle, with the timer between 0 and 2.5, cancels both flags and
		// the timer.
		if( null != isTackleParameter && isTackleParameter.Value && tackleTimer != 0 && tackleTimer < TackleTime ) {
			isTackleParameter.Value = false;
			tackleTimer = 0;
			
			if( null != isTackledParameter ) {
				isTackledParameter.Value = false;
			}
		}
	}
	
	// アクションモーション終了の時に呼ばれる
	protected override void OnActionEndRelease( ActionSkillTable.Data skill  )
	{
		// When no action is playing and the ending skill is enemy skill 7, the base release is
		// skipped.
		if( !IsActingAction() && null != skill && GetEnemySkillId(7) == skill.skillId ) {
			return;
		} else {
			base.OnActionEndRelease(skill);
		}
	}
	
	public enum StateID {
		Guard = 45,
		Max,
	}
	
}
