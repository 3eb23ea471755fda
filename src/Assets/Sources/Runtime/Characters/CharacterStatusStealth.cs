/*
 * Stealth status. Setup switches the owner to the stealth shader, and UpdateActionCount counts
 * actions and reports when hit.num0 is reached. OnDestroy puts the default shader back.
 */
using UnityEngine;

/// <summary>
/// ステルス（敵に狙われない）. 透ける見た目になり、決まった回数行動するか時間で解ける.
/// hit.num0: 解けるまでの行動回数（0以下は時間でだけ解ける）
/// </summary>
public class CharacterStatusStealth : CharacterStatus
{
	private int actionCount = 0;

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		base.Setup(owner, hit);
		statusId = (int)Refer.Status.Stealth;
		actionCount = 0;
		owner.SetupStealthShader();
	}

	/// <summary>
	/// 行動した回数を数え、解ける回数に達したら true
	/// </summary>
	public bool UpdateActionCount()
	{
		actionCount++;
		// Only reports the limit and does not end the status. With num0 3 the third call returns
		// true, and with num0 0 or less it never does.
		return hit != null && hit.num0 > 0 && actionCount >= hit.num0;
	}

	protected override void OnDestroy()
	{
		if (owner != null) {
			owner.SetupDefaultShader();
		}
		base.OnDestroy();
	}
}
