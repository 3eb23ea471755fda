/*
 * Monster behaviour built on three pieces. The first is a one-second dash toward the target that
 * Update ends by clearing the loop flag of the running action. The second is a back step whose
 * motion is set between StepStart and StepEnd on the state stored by BackStep. The third is a
 * guard that zeroes ranged damage. Anger is applied only after an action plays, and while angry
 * the monster takes double damage.
 */
using UnityEngine;
using System;

public class Monster_0003 : LowMonster
{
	const float DASH_TIME = 1f; // あずきとぎが間合いを詰める時間.

	private CharacterStateAction stepState;
	private bool isDash;
	private float dashTime;

	protected virtual string GetStealthWalkAnimationName( bool isRight )
	{
		return isRight ? "anm_10003012_right" : "anm_10003012_left";
	}

	/// <summary>
	/// Raises the update event.
	/// </summary>
	protected override void Update()
	{
		base.Update();

		if (isDash && StateContext.CurrentState is CharacterStateAction) {
			CharacterStateAction state = StateContext.CurrentState as CharacterStateAction;
			if (TargetObject != null) {
				// The dash ends once the target is within 2 units (squared distance below 4) or
				// the 1-second timer has run out. Otherwise the timer counts down by the 3D delta
				// time.
				if ((TargetObject.myTransform.position - myTransform.position).sqrMagnitude < 4f || dashTime <= 0) {
					// 終了条件.
					if (state.nowPlayingActionId < state.actions.Count) {
						// Clearing isLoop lets the running action leave its loop and finish. If
						// the current action is not looping, isDash stays set and the check
						// repeats next frame.
						if (state.actions[state.nowPlayingActionId].aot.currentActionObj.isLoop) {
							// ループを終了する.
							state.actions[state.nowPlayingActionId].aot.currentActionObj.isLoop = false;
							EndDash();
						}
					} else {
						// An action index past the end of the list means the action has finished,
						// so the dash is dropped and the monster idles; losing the target does the
						// same.
						isDash = false;
						Idle(false);
					}
				} else {
					dashTime -= Singleton<TimeManager>.I.DeltaTime3D;
				}
			} else {
				isDash = false;
				Idle(false);
			}
		}
	}

	private void StartDash()
	{
		isDash = true;
		dashTime = DASH_TIME;
	}

	private void EndDash()
	{
		isDash = false;
	}


	/// <summary>
	/// 怒り状態になる
	/// </summary>
	protected override void Angry(float time)
	{
		// モーションの再生が終わったら行う.
		CharacterStateAction state = PlayActionPath("act_10003011", Character.ActingActionMode.Normal, false, null, true);
		// Base anger is applied only after this action completes, and only if the monster is still
		// alive then.
		state.onCompleteAction = delegate(){
			if (IsAlive()) {
				// 親クラス呼出
				base.Angry(time);
			}
		};
	}

	#region implemented abstract members of Character

	/// <summary>
	/// 受けるダメージ倍率
	/// </summary>
	/// <returns>.</returns>
	public override float ReceiveDamageUpRate()
	{
		float rate = 1f;
		if (IsAngry)
		{
			// The angry state doubles incoming damage, so a rate of 1 becomes 2.
			rate *= 2f;
		}

		return rate;

	}
	#endregion

	private void BackStep()
	{
		// バックステップ開始
		stepState = PlayActionPath("act_10003010", Character.ActingActionMode.Normal, false, null, true);
	}

	private void StepStart()
	{
		if (stepState == null) {
			return;
		}
		// The back step moves backwards at speed 4 until StepEnd sets the speed to 0. Both calls
		// do nothing until BackStep has stored a state.
		stepState.moveRotation = Quaternion.Euler (0f, 180f, 0f);
		stepState.moveSpeed = 4f;
	}

	private void StepEnd()
	{
		if (stepState == null) {
			return;
		}
		stepState.moveSpeed = 0f;
	}

	/// <summary>
	/// 警戒移動
	/// </summary>
	private void SetStateCautionIdle()
	{
		StateContext.SetState(new MonsterStateCautionIdle(this, 1.5f, 2f, 1f, true));
	}

	public override void PlayWalkStealthily( bool isRight )
	{
		base.PlayWalkStealthily( isRight );
		string anm = GetStealthWalkAnimationName(isRight);
		if (animation.GetClip(anm) != null) {
			currentAnimationName = anm;
			Motion.CrossFade(animation, currentAnimationName);
		}
	}

	public override int Damage(DamageData damage)
	{
		// Guarded hits still go through base.Damage, but with both damage values zeroed and
		// IsGuard set.
		if (IsEnableGuard(damage)) {
			damage.IsGuard = true;
			damage.DamageValue = 0;
			damage.ElementDamageValue = 0;
		}

		return base.Damage(damage);
	}

	protected virtual bool IsEnableGuard(DamageData damage)
	{
		// 警戒待機状態で、遠距離スタイルの攻撃なら防御状態になる.
		bool guard = false;
		// A guard needs all of these: a projectile weapon, a skill that is neither an action skill
		// nor a weapon-type-ignoring skill, one of the listed idle, move, caution or guard states,
		// an attacker Character holding a rod or bow, and a hit that is not from behind.
		if (damage.IsProjectileWeapon && !IsActionSkill( damage.SkillId ) && !IsIgnoreWeoponTypeSkill( damage.SkillId ) ) 
		{
			if (StateContext.CurrentState is CharacterStateIdle ||
				StateContext.CurrentState is CharacterStateMoveToTarget ||
				StateContext.CurrentState is CharacterStateMoveToPos ||
				StateContext.CurrentState is MonsterStateCautionIdle ||
				StateContext.CurrentState is CharacterStateGuard) 
			{
				if ( null != ( damage.Attacker as Character ) && ( null != (( damage.Attacker as Character ).EquipWeapon) ) )
				{
					if( (( damage.Attacker as Character ).EquipWeapon.type == Refer.WeaponType.Rod ) 
					   ||
					   (( damage.Attacker as Character ).EquipWeapon.type == Refer.WeaponType.Bow ) )
					{
						// 後方攻撃以外の場合防御発生
						if ( !damage.IsBackAttack )
						{
							guard = true;
						}
					}
				}
			}
		}
		// バインド中はガード想定しない
		if(	this.IsBindStatus() == true )
		{
			// A bind, and under the new hit specification a critical hit, overrides the checks
			// above and cancels the guard.
			guard = false;
		}

		//---------------------------New Hits 仕様なら、クリティカルは防御しない
		if (damage.IsCritical && Singleton<GlobalDataManager>.I.m_Player.info.isNewHitSpecification) {
			guard = false;
		}

		return guard;
	}
}
