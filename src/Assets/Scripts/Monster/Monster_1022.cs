/*
 * Runs a middle monster linked to another enemy in its group whose clusterId is one higher. Start
 * finds that enemy's stage data, and Update looks up its live instance until it is found, so Death
 * can kill it too. Update also idles the owning instance once its target is within 3 units
 * horizontally while moving toward it. With the Catches AI type, Update also grabs players inside
 * the catch radius set by stream events. Run motion and run speed reuse the walk ones.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Monster_1022 : MiddleMonster
{
	private EnemyAIController aiController					= null;
	private InGameManager.Enemy headEnemyData				= null;
	private Monster_1023 headMonster							= null;
	private float catcherRadius								= 0;
	
	//開始処理
	protected override void Start ()
	{
		base.Start ();
		
		aiController = controller as EnemyAIController;
		if( null != aiController && null != aiController.aiRuntimeController ) {
		}
		
		foreach(KeyValuePair<int, InGameManager.Stage> pair in Singleton<InGameManager>.I.stages)
		{
			if(pair.Value.enemies.Contains(stageEnemyData) == true){
				List<InGameManager.Enemy> enemies = pair.Value.enemies.FindAll( o => o.data.group == stageEnemyData.data.group);
				
				// Example: clusterId 7 means the linked enemy has clusterId 8 in the same group.
				int headEnemyDataClusterId	= (stageEnemyData.data.clusterId + 1);
				
				headEnemyData				= enemies.Find( o => o.data.clusterId == headEnemyDataClusterId);
				break;
			}
		}
	}
	
	//更新処理
	protected override void Update ()
	{
		base.Update();
		
		// Late AI setup: once the runtime is ready, a living monster idles and any catch state is
		// cleared.
		if( null == aiController ) {
			aiController = controller as EnemyAIController;
			if( null != aiController && null != aiController.aiRuntimeController ) {
				
				if( IsAlive() ) {
					Idle(false);
				}
				EndCatch();
				ReleaseAllCatchCharacter();
			}
		}
		
		if( null == headMonster ) {
			if( null != headEnemyData ) {
				headMonster = Singleton<CharacterManager>.I.GetEnemiesFromGroup(GroupID).Find( o => o.stageEnemyData == headEnemyData ) as Monster_1023;
			}
		}
		
		if( IsOriginal || IsStandalone ) {
			if( StateContext.CurrentState is CharacterStateMoveToTarget ) {
				// Stops closing in at 3 units, 9 squared, with height ignored.
				float ATTACK_RADIUS = 3f;
				Vector3 vec = GetTargetPosition() - myTransform.position;
				vec.y = 0;
				if( vec.sqrMagnitude <= ATTACK_RADIUS * ATTACK_RADIUS ) {
					Idle(false);
				}
			}
		}
		// Catching runs only when the AI type is Catches (1); owned or standalone, non-predated
		// characters strictly inside the radius are caught.
		if( MonsterAi == (int)MonsterAiType.Catches ) {
			if( 0 < catcherRadius && null != CatchTransform ) {
				List<Character> validList = Singleton<CharacterManager>.I.SearchValidFriends();
				foreach( Character chr in validList ) {
					if( false == chr.IsOriginal && false == chr.IsStandalone ) {
						continue;
					}
					if( chr.IsPredation() ) {
						continue;
					}
					if( ( chr.GetCenterPosition() - CatchTransform.position ).sqrMagnitude < ( catcherRadius * catcherRadius ) ) {
						CatchCharacter(chr);
					}
				}
			}
		}
	}
	
	protected override void SetupShadow()
	{
		// Shadow bones are searched only while the list is empty, so the search happens once.
		if( shadows.Count == 0 ) {
			string[] names = {
				"Head",
				"Spine",
				"Tail1",
				"Weapon",
			};
			SearchShadows( names, myTransform, ref shadows );
		}
		base.SetupShadow( 0.75f, false, false );
	}
	
	//死んだと言われたときの処理
	public override void Death()
	{
		// Death is passed to the linked monster first.
		if( null != headMonster ) {
			headMonster.Death();
		}
		base.Death();
	}
	
	//走りモーション再生
	public override void PlayMotionRun()
	{
		//走りアニメーションが無い為、歩きアニメーション
		PlayMotionWalk();
	}
	//移動スピード再生
	public override float GetRunSpeed()
	{
		//走りアニメーションが無い為、歩きスピード
		return GetWalkSpeed();
	}
	private void StartCatch( object[] args ) {
		string boneName = (string)args[0];
		float radius = (float)args[1];
		
		// Any held character is released before a new catch window starts.
		ReleaseAllCatchCharacter();
		Transform trans = SearchTransform( boneName );
		if( null == trans ) {
			return;
		}
		SetCatchTransform(trans);
		// Radius scales with stage scale, so 2 at scale 1.5 gives 3.
		catcherRadius = stageEnemyData.param.scale * radius;
	}
	
	private void EndCatch()
	{
		catcherRadius = 0;
	}
	
	private void ReleaseChara()
	{
		EndCatch();
		ReleaseAllCatchCharacter(true);
	}
	
	//掴み判定ダメージをストリームイベントから呼ぶ
	public void CatchDamage(int attackId)
	{
		Character[] validCatchers = GetCatchCharacters();
		// No collision is built when nothing is held.
		if( null == validCatchers ) {
			return;
		}
		AttackCollision attackCollider = AttackCollision.CreateAttackBoxCollision(this, gameObject, currentAttack, attackId, Vector3.zero, Vector3.one );
		foreach( Character sufferer in validCatchers ) {
			sufferer.BeHurt( sufferer.GetWeakPointTransform( this ).gameObject , attackCollider );
		}
	}
	
	//バフと吸収
	public override void SetupBehaviour()
	{
		base.SetupBehaviour();
		// Adds the absorb-buff behaviour after the base setup.
		behaviourAbsorbBuff = CreateBehaviour(MonsterBehaviour.BehaviourType.AbsorbBuff) as MonsterBehaviourAbsorbBuff;
	}
	
	private enum MonsterAiType {
		Default,
		Catches,
		MAX,
		
	}
}
