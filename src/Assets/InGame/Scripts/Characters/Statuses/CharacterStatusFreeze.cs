/*
 * Freezes a character. Every entry point funnels into a private Setup that scales the time by the
 * bad-status time-up rate, idles the owner and hooks the user's short taps. Each single-finger tap
 * uses one of ten touches, and Update destroys the status once none remain. A positive effect id
 * switches to a snowman variant that hides the owner until the effect is destroyed or the status
 * ends.
 */
using UnityEngine;

public class CharacterStatusFreeze : CharacterStatus
{
	private const float effectTimeDefaultEnemy = 8f;
	private const float effectTimeDefaultPlayer = 10f;
	private UserController controller;
	private int remainTouchCount;
	private float effectTime;
	private bool isSnowman;

	public void Setup(Character owner, AttackTable.HitData hit, StageObject attacker)
	{
		// The rate is set before Setup because the private Setup multiplies the time by it.
		this.SetBadStatusTimeUpRate(owner, attacker);
		this.Setup(owner, hit);
	}

	#region method
	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		int value = 0;
		float time = CharacterStatusFreeze.effectTimeDefaultPlayer;
		if (hit != null)
		{
			value = hit.statVal1;
			// Time comes from Num1, else from statVal2, else from the 10-second player default;
			// e.g. Num1 0 and statVal2 6 give 6.
			if (hit.Num1 > 0f)
			{
				time = (float)hit.Num1;
			}
			else
			{
				if (hit.statVal2 > 0)
				{
					time = (float)hit.statVal2;
				}
			}
		}
		this.Setup(owner, time, value, 10);
	}

	public void Setup(Character owner, AttackTable.HitData hit, int weaponParamStatVal1, int weaponParamStatVal2, StageObject attacker)
	{
		float time = CharacterStatusFreeze.effectTimeDefaultPlayer;
		if (weaponParamStatVal2 > 0)
		{
			time = (float)weaponParamStatVal2;
		}
		this.SetBadStatusTimeUpRate(owner, attacker);
		this.Setup(owner, time, weaponParamStatVal1, 10);
	}

	private void Setup(Character owner, float time, int effectId, int touchCount = 10)
	{

		// E.g. 6 seconds with a time-up rate of 0.5 gives 9.
		this.effectTime = time * (1f + badStatusTimeUpRate);

		if (effectId <= 0)
		{
			// 指定が無い場合はデフォルトのエフェクトを使用する
			effectId = 400;
		}
		else
		{
			// 雪だるま
			isSnowman = true;
		}

        base.Setup(owner, hit, effectId);
		this.statusId = 20;
		this.remainTouchCount = touchCount;

		this.owner.Idle();

		this.controller = this.owner.controller as UserController;
		if (this.controller != null)
		{
			this.controller.OnShortTapDelegate += this.OnShortTap;
			this.controller.ResetCharge();
			this.controller.NormalAttackIndex = 0;
		}
	}

	protected override float GetEffectTime()
	{
		// Anything under one second, including an unset 0, falls back to 10.
		return (this.effectTime < 1f) ? CharacterStatusFreeze.effectTimeDefaultPlayer : this.effectTime;
	}

	protected override float GetDefaultTime()
	{
		// Owners with stage enemy data use the 8-second default instead.
		if (this.owner.stageEnemyData != null)
		{
			return (this.effectTime < 1f) ? CharacterStatusFreeze.effectTimeDefaultEnemy : this.effectTime;
		}
		return (this.effectTime < 1f) ? CharacterStatusFreeze.effectTimeDefaultPlayer : this.effectTime;
	}

	protected override void PlayEffect(int id)
	{
		base.PlayEffectGround(id);

		if (isSnowman == true)
		{
			SetOwnerVisible(false);
			if (this.effect != null)
			{
				this.effect.LocalRotation = owner.myTransform.rotation;
			}
		}
	}

	protected override void DestoryEffect()
	{
		base.DestoryEffect();
		SetOwnerVisible(true);
	}

	protected override void Update()
	{
		base.Update();

		if (remainTouchCount <= 0)
		{
			GameObject.Destroy(this);
		}
	}

	public override void OnCompleteCharaChangeApper()
	{
		base.OnCompleteCharaChangeApper();

		if (this.owner != null)
		{
			this.controller = this.owner.controller as UserController;
			if (this.controller != null)
			{
				// Re-reads the controller after the character reappears and hooks short taps on it
				// again.
				this.controller.OnShortTapDelegate += this.OnShortTap;
			}
		}
	}

	protected override void OnDestroy()
	{
		if (this.controller != null)
		{
			this.controller.OnShortTapDelegate -= this.OnShortTap;
		}
		base.OnDestroy();
		SetOwnerVisible(true);

		IState currentState = this.owner.StateContext.CurrentState;
		if (currentState != null && currentState.GetID() == 0)
		{
			owner.Idle();
		}
	}
	#endregion method

	private void OnShortTap(Vector2 pos)
	{
		// Multi-touch taps do not count toward breaking free.
		if (Input.touchCount > 1)
		{
			return;
		}

		if (this.remainTouchCount > 0)
		{
			this.remainTouchCount--;
			this.PlayTapEffect();
		}
	}

	private void PlayTapEffect()
	{
		if (isSnowman == true)
		{
			var trans = this.owner.myTransform;
			// The snowman tap effect uses the id one above esn.
			Singleton<EffectManager>.I.Create(this.esn + 1, trans.position, trans.rotation);
		}
		else
		{
			Singleton<EffectManager>.I.Create(EffectManager.Effect.FreezeTap, this.owner.statusTransform);
		}
	}

	private void SetOwnerVisible(bool enable)
	{
		// Visibility is touched only for the snowman variant, so normal freezes never hide the
		// owner.
		if (this.isSnowman == false)
		{
			return;
		}

		this.owner.SetVisible(enable);
	}
}
