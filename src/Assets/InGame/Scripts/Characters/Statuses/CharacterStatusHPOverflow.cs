/*
 * Turns a hit into an overflow-HP buff on a player. It registers and sets up the player's overflow
 * controller, and removing the component tells that controller the buff is gone. Non-player owners
 * end at once, before base.Setup runs.
 */
using System;
using UnityEngine;

public class CharacterStatusHPOverflow : CharacterStatus
{
	/// <summary>
	/// 状態異常を受けているプレイヤー
	/// </summary>
	private Player OwnerPlayer = null;

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		this.OwnerPlayer = owner as Player;
		if (this.OwnerPlayer == null)
		{
			this.End();
			return;
		}

		// 回復のオーバーフローとして簡易的に処理します
		this.OwnerPlayer.OverFlowHp.RegisterOverFlowHPInfo(PlayerOverflowHPController.Type.Status_HealOverFlow, hit);

		this.OwnerPlayer.OverFlowHp.Setup(hit, PlayerOverflowHPController.Type.Status_HealOverFlow);

		base.Setup(owner, hit, -1);
		this.statusId = 229;

	}

	public override bool OnTimeupStatus()
	{
		// Time-up goes straight to End, which destroys the component.
		this.End();
		return true;
	}

	public override void End()
	{
		GameObject.Destroy(this);
	}

	public override bool IsBad()
	{
		return false;
	}

	protected override void OnDestroy()
	{
		if (this.OwnerPlayer != null)
		{
			this.OwnerPlayer.OverFlowHp.OnRemoveBuff(true);
		}

		base.OnDestroy();
	}
}
