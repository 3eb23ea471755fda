/*
 * A base for statuses that act at fixed intervals. Update adds the owner's 3D delta time to
 * spaceTimer. When spaceTimer reaches GetSpaceTime, it resets and calls OnOverSpaceTime, which
 * runs OnSlipAction only while IsDamagedState holds. By default, OnSlipAction deals the damage
 * from CreateDamageData. Subclasses override the interval, the action or the damage.
 */
using UnityEngine;

/// <summary>
/// 一定間隔（GetSpaceTime 秒毎）に効果（OnSlipAction: 毒ダメージ・再生など）を起こす状態の基底.
/// </summary>
public abstract class CharacterStatusSpaceTimeEffectBase : CharacterStatus
{
	private const float DEFAULT_SPACE_TIME = 1.0f;

	/// <summary>前回の効果からの経過時間</summary>
	protected float spaceTimer = 0f;

	/// <summary>効果の間隔（秒）</summary>
	protected virtual float GetSpaceTime()
	{
		return DEFAULT_SPACE_TIME;
	}

	protected override void Update()
	{
		base.Update();
		if (owner == null) {
			return;
		}
		// The timer pauses while the stage is in any state other than playing.
		if (Singleton<StageManager>.IsValid() && !(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying)) {
			return;
		}
		this.spaceTimer += owner.DeltaTime3D;
		if (this.spaceTimer >= GetSpaceTime()) {
			// Resetting to 0 drops the overshoot; with an interval of 1, a timer at 1.03 restarts
			// from 0, so ticks drift slightly later.
			this.spaceTimer = 0f;
			OnOverSpaceTime();
		}
	}

	/// <summary>間隔が来た時. 効果が有効な状態なら効果を起こす</summary>
	protected virtual void OnOverSpaceTime()
	{
		if (IsDamagedState()) {
			OnSlipAction();
		}
	}

	/// <summary>効果. 既定では CreateDamageData のダメージを与える</summary>
	protected virtual void OnSlipAction()
	{
		DamageData damage = CreateDamageData();
		if (damage != null) {
			owner.Damage(damage);
		}
	}

	/// <summary>一回分のダメージ（無ければ null）</summary>
	protected virtual DamageData CreateDamageData()
	{
		return null;
	}
}
