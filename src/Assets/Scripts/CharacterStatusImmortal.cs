/*
 * Makes a buff that runs a separate no-death window alongside its main duration. CanDeath returns
 * false while noDeathTimer is positive. Setup reads the effect base from num0 (the aura is num0 +
 * 1), an end effect from statVal1, and a mode from statVal2. The mode either skips buff-time
 * scaling or ends the status once the owner leaves its action state. UpdateTimer counts the window
 * down and removes the aura, playing the end effect, when the window expires.
 */
using UnityEngine;

public class CharacterStatusImmortal : CharacterStatus
{
	public enum EXT
	{
		NONE = 0,
		NOT_BUFFTIMEUP = 1,
		ACTION_SKILL_FINISH = 2,
	}

	private int noDeathEffectId = 0;
	private EffectController noDeathEffect = null;
	/// <summary>
	/// This stays at -1 when num2 is 0 or less, so CanDeath is true from the start.
	/// </summary>
	private float noDeathTimer = -1;
	private int endEffectId = -1;
	private bool isNotBuffTimeUp = false;

	private bool isActionFinishRelease;
	
	public bool IsConditionRelease
	{
		get
		{
			return isActionFinishRelease;
		}

		set
		{
			isActionFinishRelease = value;
		}
	}

	public CharacterStatusImmortal()
	{
	}

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		int esn = -1;
		if (0 < hit.num0)
		{
			esn = hit.num0;
			noDeathEffectId = hit.num0 + 1;
		}
		if(0 < hit.statVal1)
		{
			endEffectId = hit.statVal1;
		}
		isNotBuffTimeUp = hit.statVal2 == (int)EXT.NOT_BUFFTIMEUP;
		isActionFinishRelease = hit.statVal2 == (int)EXT.ACTION_SKILL_FINISH;

		base.Setup(owner, hit, esn);

		statusId = (int)Refer.Status.Immortal;
		CreateNoDeathEffect();

		if (0 < hit.num2)
		{
			// In NOT_BUFFTIMEUP mode the raw Num2 is used. Otherwise the owner's buff time scales
			// it.
			noDeathTimer = (isNotBuffTimeUp == false) ? owner.GetBuffTime(hit.num2) : (hit.Num2);
		}
	}

	protected override void UpdateTimer()
	{
		base.UpdateTimer();
		if (0 < noDeathTimer)
		{
			noDeathTimer -= owner.DeltaTime3D;
			if (noDeathTimer <= 0)
			{
				DestroyNoDeathEffect();
			}
		}
	}

	public bool CanDeath()
	{
		return noDeathTimer <= 0;
	}

	public override bool IsBad()
	{
		return false;
	}

	protected override float GetEffectTime()
	{
		if (isNotBuffTimeUp)
		{
			return base.GetEffectTime();
		}
		return owner.GetBuffTime(base.GetEffectTime());
	}

	protected override void PlayEffect(int id)
	{
		PlayEffectGround(id);
	}

	void CreateNoDeathEffect()
	{
		if (noDeathEffect == null && 0 < noDeathEffectId)
		{
			Transform holder = owner.statusTransform;
			noDeathEffect = Singleton<EffectManager>.I.Create(noDeathEffectId, holder);
			if (noDeathEffect != null)
			{
				noDeathEffect.Parent = holder;
				noDeathEffect.LocalScale = new Vector3(1f, 1f, 1f);
				noDeathEffect.isDependRotation = false;
			}
		}
	}

	public void DestroyNoDeathEffect()
	{
		if (noDeathEffect == null)
		{
			return;
		}

		Singleton<EffectManager>.I.Destroy(noDeathEffect, true);
		// Clearing the reference makes later calls return early, so the end effect plays at most
		// once per aura.
		noDeathEffect = null;

		if(0 < endEffectId)
		{
			owner.PlayEffect(endEffectId, owner.statusTransform, Vector3.zero);
		}
	}

	protected override void Update()
	{
		base.Update();

		// In ACTION_SKILL_FINISH mode, the status ends as soon as the owner is no longer in an
		// action state.
		if (IsConditionRelease)
		{
			if (owner != null)
			{
				//アクション次第で無敵解除
				if (!owner.IsActionState())
				{
					End();
				}
			}
		}
	}
}
