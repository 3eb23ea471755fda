/*
 * Status that blocks stat-down effects. OnBarriered counts each block and ends the status once
 * hit.num0 blocks have been used; when num0 is 0 or less, blocking never ends it.
 */
using UnityEngine;

/// <summary>
/// ステータス減少補助. 能力ダウンを防ぐ.
/// hit.num0: 防げる回数（0以下なら時間切れまで何度でも）
/// </summary>
public class CharacterStatusStatusDownBarrier : CharacterStatus
{
	private int barrierCount = 0;

	public void Setup(Character owner, AttackTable.HitData hit, bool partyFlag)
	{
		Setup(owner, hit);
		statusId = (int)Refer.Status.StatusDownBarrier;
		barrierCount = 0;

		if (partyFlag)
		{
			// For party use; SetupReserveStatus re-creates the status on another character with
			// partyFlag false.
			SetReservePlayer();
		}
	}

	/// <summary>
	/// 能力ダウンを防いだ時. 防げる回数を使い切ったら解ける
	/// </summary>
	public void OnBarriered()
	{
		barrierCount++;
		// Example with num0 2: the first block leaves the status on, and the second calls End.
		if (hit != null && hit.num0 > 0 && barrierCount >= hit.num0)
		{
			End();
		}
	}

	public override bool IsBad()
	{
		return false;
	}

	protected override CharacterStatus SetupReserveStatus(Character character)
	{
		return character.SetupStatusDownBarrier(hit, false);
	}
}
