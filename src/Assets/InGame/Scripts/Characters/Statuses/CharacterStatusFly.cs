/*
 * Gives a flying buff. Its type decides whether the owner counts as flying always or only while
 * running. Its cancel type decides whether damage, knockdown or general cancelling ends it. Expiry
 * waits until the owner is idle.
 */
using UnityEngine;

public class CharacterStatusFly : CharacterStatus
{
	private CharacterStatusFly.FlyType m_FlyType;

	private CharacterStatusFly.ECancelType cancelFlag;

	#region 固有定義
	private new enum ECancelType : int
	{
		eNotCancel,
		eNormalCancel,
		eHitCancel,
		eKnockDownCancel
	}

	private enum FlyType : int
	{
		Always,
		Moving,
	}
	#endregion

	#region method
	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		this.m_FlyType = (CharacterStatusFly.FlyType)hit.num0;
		// hit.type selects the cancel rule; values outside the enum behave as no cancel.
		this.cancelFlag = (CharacterStatusFly.ECancelType)hit.type;
		this.statusId = (int)Refer.Status.FlyBuff;
		base.Setup(owner, hit);
	}

	protected override float GetEffectTime()
	{
		var time = base.GetEffectTime();
		return this.owner.GetBuffTime(time);
	}

	public override bool IsBad()
	{
		return false;
	}

	public override int OnDamage(DamageData damageData)
	{
		if (this.cancelFlag == ECancelType.eHitCancel)
		{
			this.End();
		}
		return base.OnDamage(damageData);
	}

	public override bool IsCancel()
	{
		return this.cancelFlag == ECancelType.eNormalCancel
			|| this.cancelFlag == ECancelType.eHitCancel
			|| this.cancelFlag == ECancelType.eKnockDownCancel;
	}

	protected override void UpdateTimer()
	{
		timer -= Singleton<TimeManager>.I.DeltaTime3D;

		if (this.cancelFlag == ECancelType.eKnockDownCancel
			&& this.owner != null)
		{
			if (this.owner.IsOriginal || this.owner.IsStandalone)
			{
				if (this.owner.IsKnockDownState() == true)
				{
					End();
					return;
				}
			}
		}


		var currentState = (Character.StateID)this.owner.StateContext.CurrentState.GetID();
		// The timer can go below zero; the component is destroyed on the first later frame in
		// which the owner is in Idle.
		if (timer <= 0.0f && currentState == Character.StateID.Idle)
		{
			GameObject.Destroy(this);
		}
	}

	public bool IsFlying()
	{
		switch (this.m_FlyType)
		{
			case FlyType.Always:
				return true;
			case FlyType.Moving:
				return this.owner.IsRunning() == true;
			// Unknown fly types count as flying.
			default:
				return true;
		}
	}
	#endregion method
}
