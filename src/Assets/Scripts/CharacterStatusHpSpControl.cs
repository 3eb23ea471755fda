/*
 * Makes a status that, when it starts, lowers the owner's HP, and a player's SP, to caps computed
 * in Setup. It lasts Num2, or 15 when Num2 is below 1. The public Setup computes the caps, the
 * private Setup passes a fixed effect id to the base and starts the timer, and OnStartStatusOnce
 * applies the caps.
 */
using UnityEngine;

public class CharacterStatusHpSpControl : CharacterStatusSpaceTimeEffectBase
{
	private const int effectTimeDefault = 15;
	private float effectTime;
	
	private int m_ControlHp = 1;
	private XorInt m_ControlSp = 1;

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		this.owner = owner;
		this.hit = hit;

		switch ((Refer.ValueType)hit.type)
		{
			case Refer.ValueType.Rate:
			case Refer.ValueType.Rate10:
			{
				float ownerHp = owner.Hp;
				Player player = owner as Player;
				if(player != null)
				{
					// Overflow HP counts toward the base only while the player is at or above
					// MaxHp.
					if (player.OverFlowHp.IsHpOverflow() && player.Hp >= player.MaxHp)
					{
						ownerHp = player.Hp + (int)player.OverFlowHp.val;
					}
					m_ControlSp = Mathf.Max(Util.Ftoi(player.Sp.value * (hit.Num1 / 100.0f)), 1);
				}
				// Rate caps are a percentage of current HP, floored at 1. For example, HP 800 with
				// Num0 25 gives 200.
				m_ControlHp = Mathf.Max(Util.Ftoi(ownerHp * (hit.Num0 / 100.0f)), 1);
				break;
			}
			default:
				// 通常の値
				m_ControlHp = (int)hit.Num0;
				m_ControlSp = (int)hit.Num1;
				break;
		}

		effectTime = (int)hit.Num2;

		Setup(owner);
	}

	void Setup(Character owner)
	{
		base.Setup(owner, hit, 4564);//effectIdStart
		statusId = (int)Refer.Status.HpSpControl;
		timer = effectTime;
	}

	public override void OnStartStatusOnce()
	{
		SetUpOwnerHpSp();
	}

	/// <summary>
	/// 開始時に所有者のHP/SPを制限値まで下げる
	/// </summary>
	private void SetUpOwnerHpSp()
	{
		Player player = owner as Player;
		// A cap of -1 disables that check. Lowering HP also ends a player's overflow HP.
		if (m_ControlHp != -1)
		{
			if (owner.Hp >= m_ControlHp)
			{
				owner.Hp = m_ControlHp;
				if(player != null)
				{
					player.ForceEndOverFlowHP();
				}
			}
		}
		if(m_ControlSp != -1)
		{
			if (player != null)
			{
				if (player.Sp >= m_ControlSp)
				{
					player.Sp = m_ControlSp;
				}
			}
		}

		if(owner.controller is UserController)
		{
			((UserController)owner.controller).UpdatePunicon(true);
		}
	}

	protected override float GetDefaultTime()
	{
		return effectTime >= 1 ? effectTime : effectTimeDefault;
	}

	protected override float GetEffectTime()
	{
		return effectTime >= 1 ? effectTime : effectTimeDefault;
	}

	protected override void OnSlipAction()
	{
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		owner.RemoveStatusColor(this);

		var currState = owner.StateContext.CurrentState;
		// A character still in the Move state is sent back to Idle when the status is removed.
		if(currState != null && currState.GetID() == (int)Character.StateID.Move)
		{
			owner.Idle();
		}
	}
}
