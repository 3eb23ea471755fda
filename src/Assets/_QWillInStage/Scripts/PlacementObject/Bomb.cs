/*
 * A one-hit bomb whose death spawns a short sure-hit blast on the StageAction layer. It then
 * finishes its own death one frame later through DelayDestroy. Its weak point sits 0.3 units above
 * the base position.
 */
using UnityEngine;
using System.Collections;

public class Bomb : PlacementObject
{
	private const float LIFE_TIME = 0.1f;

	protected override void Start()
	{
		// Set before base.Start runs.
		Hp = MaxHp = 1;
		base.Start();
	}

	protected override void Update()
	{
		base.Update();
	}

	public override void Death()
	{
		base.Death (141, new PlacementObjectStateCrush(this));

		AttackTable.Data table = AttackTable.Datas[20014000];
		AttackCollision attackCollision = AttackCollision.CreateAttackBoxCollision(this, gameObject, table, 0, Vector3.zero, Vector3.one, string.Empty, LIFE_TIME);
		attackCollision.transform.localScale = Vector3.one;
		attackCollision.SetCollisionData(LIFE_TIME, Vector3.zero, 2.0f, 100, 100);
		attackCollision.SetupAttacker(this);
		attackCollision.gameObject.layer = LayerMask.NameToLayer("StageAction");
		attackCollision.flag |= AttackCollision.Flag.Blast;
		attackCollision.attack.IsSurehit = true;
		// The one-frame delay leaves the blast in place for a frame before the final Death call.
		StartCoroutine(DelayDestroy());
	}

	private IEnumerator DelayDestroy()
	{
		yield return null;
		Death(-1, null, true);
	}

	public override Vector3 GetWeakPointPosition (StageObject attacker)
	{
		// ちょっと上に設定しましょう
		return base.GetWeakPointPosition(attacker) + (Vector3.up * 0.3f);
	}
}
