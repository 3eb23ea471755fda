/*
 * Makes projectile weapon hits on this monster count as guarded and deal nothing, unless its state
 * rules out the counter. Start registers a damage-data parameter that matches projectile weapon
 * hits and adds CheckDamageData_CounterableState as an extra check. On a match,
 * DamageDataParamCallBack zeroes the damage before base handling runs.
 */
using UnityEngine;

public class Monster_0058 : LowMonster
{
	const string DamageDataParamMessage_ProjectileWeaponCounter = "ProjectileWeaponCounter";

	const int SkillId_ProjectileWeaponCounter = 2;

	enum eDamageDataParamKey : int
	{
		CounterNormalProjectileWeaponAttack,
	}

	/// <summary>
	/// Refuses the counter under a status ailment, while guarding, catching, caught or being
	/// released, or while already using skill slot 2.
	/// </summary>
	private bool CheckDamageData_CounterableState( DamageData damageData )
	{
		//状態異常時はカウンター発生させない処理
		if( HaveUndesirableStatusForCounter() ) { return ( false ); }
		//===ここまで

		var state = this.StateContext.CurrentState;
		switch( state.GetID() ) {
			case (int)CharacterState.PlayerStateType.GUARD:
				return ( false );
			case (int)CharacterState.PlayerStateType.CATCH:
				return ( false );
			case (int)CharacterState.PlayerStateType.CATCHED:
				return ( false );
			case (int)CharacterState.PlayerStateType.CATCHED_RELEASE:
				return ( false );
		}
		var actionState = state as CharacterStateAction;
		if( actionState != null ) {
			if( actionState.SkillId == GetEnemySkillId( SkillId_ProjectileWeaponCounter ) ) {
				return ( false );
			}
		}
		return ( true );
	}

	protected override void Start()
	{
		base.Start();
		var counterParam = SetupDamageDataParam( (int)( eDamageDataParamKey.CounterNormalProjectileWeaponAttack ) );
		counterParam.SetCheckProjectileWeapon( true );
		// Only the projectile weapon check is enabled; the action skill, critical and back attack
		// checks are off.
		counterParam.SetCheckActionSkill( false );
		counterParam.SetCheckCritical( false );
		counterParam.SetCheckBackAttack( false );
		counterParam.Message = DamageDataParamMessage_ProjectileWeaponCounter;
		counterParam.AddCheckList( CheckDamageData_CounterableState );
	}

	/// <summary>
	/// 移動アニメーションを再生する
	/// </summary>
	public override void PlayMotionRun()
	{
		PlayMotionWalk();
	}

	public override void OnActionEnd( ActionSkillTable.Data skill )
	{
		// Hit mode is switched back on at the end of every action, before base handling runs.
		SetHitMode( true );
		base.OnActionEnd( skill );
	}

	public override void DamageDataParamCallBack( DamageDataParam param, DamageData damageData )
	{
		switch( (eDamageDataParamKey)( param.Key ) ) {
			case eDamageDataParamKey.CounterNormalProjectileWeaponAttack:
				damageData.IsGuard = true;
				damageData.DamageValue = 0; //ガードさせて攻撃は空ぶらせる
				damageData.ElementDamageValue = 0;
				break;
		}
		base.DamageDataParamCallBack( param, damageData );
	}
}
