/*
 * Placement that fires the attack-table attack every 8 seconds of 3D time. The shot starts 1 unit
 * up and 0.5 forward of its position and is marked as a sure hit.
 */
using UnityEngine;

public class WindGod : PlacementObject 
{	
	private const int attackId = 20023000;
	private float time 	= 0;
	private float timer = 8f;

	public WindGod(){}

	protected override void Start ()
	{
		base.Start ();
	}
	
	protected override void Update ()
	{
		base.Update ();
		if(time >= timer)
		{
			if(AttackTable.Datas.ContainsKey(attackId))
			{
				var bulletController = Shoot(AttackTable.Datas[attackId].hitDatas[0], 18, 8f, myTransform.position + myTransform.rotation * (Vector3.up * 1f + Vector3.forward * 0.5f), transform.rotation, GetAttackValueFromGenerateData(100), 100, myTransform, false, 0f, 10f, false, false);
				var bullet = bulletController.GetComponent<AttackCollision>();
				bullet.attack.IsSurehit = true;
			}
			// The timer resets even when the table lacks the attack, so the lookup is retried on
			// the next cycle.
			time = 0f;
		}
		else{
			time += Singleton<TimeManager>.I.DeltaTime3D;
		}
	}
}
