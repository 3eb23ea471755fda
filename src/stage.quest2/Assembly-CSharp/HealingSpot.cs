/*
 * Healing area for players. On entry, and then every healInterval seconds while the player stays,
 * it restores HP and then SP 0.4 s later. If quest data names an attack record, it also hits the
 * player with a sure-hit attack built from that record. Quest atk and def give the HP and SP
 * amounts, and num gives the interval in hundredths of a second. Mirror and puppet players,
 * players with a disabled controller and other layers are ignored, and nothing happens unless the
 * stage state id is 3.
 */
using System.Collections;
using UnityEngine;

public class HealingSpot : PlacementObject
{
	private AttackTable.Data attackData;

	private float healTime;

	private int hpRecover = 300;

	private int spRecover = 300;

	private float healInterval = 1f;

	public override bool IsEnabledAvoidAttack => false;

	public override void SetupQuestData(InGameManager.PlacementObject data)
	{
		base.SetupQuestData(data);
		InGameManager.PlacementObject placementObject = baseData as InGameManager.PlacementObject;
		if (placementObject == null || placementObject.generateData == null)
		{
			return;
		}
		// Whenever generate data exists, these replace the 300 defaults. Negative values clamp to
		// 0, which Recover treats as no heal.
		hpRecover = Mathf.Max(0, placementObject.generateData.atk);
		spRecover = Mathf.Max(0, placementObject.generateData.def);
		if (placementObject.generateData.num > 0)
		{
			// num 150 gives a 1.5 s interval. Zero or negative keeps 1 s.
			healInterval = (float)placementObject.generateData.num / 100f;
		}
		int atkId = placementObject.generateData.atkId;
		if (AttackTable.Datas.ContainsKey(atkId))
		{
			attackData = AttackTable.Datas[atkId];
		}
	}

	protected override void OnTriggerEnter(Collider collider)
	{
		if (collider.gameObject.layer != LayerMask.NameToLayer("Player"))
		{
			return;
		}
		Player component = collider.gameObject.GetComponent<Player>();
		if (component == null || component.controller == null)
		{
			return;
		}
		if (!component.controller.enabled)
		{
			return;
		}
		if (component.IsMirror || component.IsPuppet)
		{
			return;
		}
		OnPlayerEnter(component);
		// Entry heals at once and restarts the countdown, so the first heal while staying comes
		// one full interval later.
		healTime = healInterval;
	}

	protected void OnTriggerStay(Collider collider)
	{
		if (collider.gameObject.layer != LayerMask.NameToLayer("Player"))
		{
			return;
		}
		Player component = collider.gameObject.GetComponent<Player>();
		if (component == null || component.controller == null)
		{
			return;
		}
		if (!component.controller.enabled)
		{
			return;
		}
		if (component.IsMirror || component.IsPuppet)
		{
			return;
		}
		// Counts down by the 3D delta time. On reaching zero it adds the interval instead of
		// resetting, so overshoot carries over: interval 1, healTime 0.05 and delta 0.1 leave
		// 0.95.
		if (healTime > 0f)
		{
			healTime -= Singleton<TimeManager>.I.DeltaTime3D;
			if (healTime <= 0f)
			{
				healTime += healInterval;
				OnPlayerEnter(component);
			}
		}
	}

	private void OnPlayerEnter(Character player)
	{
		if (Singleton<StageManager>.I.StateContext.CurrentState.GetID() != 3)
		{
			return;
		}
		player.StartCoroutine(Recover(player, hpRecover, spRecover));
		if (attackData != null)
		{
			AttackCollision attackCollision = AttackCollision.CreateAttackBoxCollision(this, base.gameObject, attackData);
			attackCollision.SetupAttacker(this);
			attackCollision.attack.IsSurehit = true;
			attackCollision.gameObject.layer = LayerMask.NameToLayer("StageAction");
			player.BeHurt(base.gameObject, attackCollision);
		}
	}

	private IEnumerator Recover(Character player, int hpRecoverVal, int spRecoverVal)
	{
		if (hpRecoverVal > 0)
		{
			// HP is healed first, and SP follows 0.4 s later. A zero HP amount skips both the heal
			// and the wait.
			HealData healData = new HealData(hpRecoverVal, true, null, Refer.AttackTarget.Myself, false, false, true);
			player.Heal(healData);
			yield return new WaitForSeconds(0.4f);
		}
		if (spRecoverVal > 0)
		{
			SpHealData spHealData = new SpHealData(spRecoverVal, true, Refer.AttackTarget.Myself, player);
			player.SpHeal(spHealData);
		}
	}
}
