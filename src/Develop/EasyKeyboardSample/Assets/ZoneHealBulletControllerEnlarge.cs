/*
 * Zone that grows uniformly over time. Setup needs the hitData stored by SetupBulletController, so
 * that call must come first. From it, Setup takes the first burst's range and the current x scale
 * as start values. num1 in milliseconds becomes the growth time, and num2 as a percentage scales
 * both the range and the object. Update raises sizeProgress from 0 to 1 and lerps the scale, and
 * Range lerps the burst radius the same way.
 */
using UnityEngine;
using System.Linq;
using System;

public class ZoneHealBulletControllerEnlarge : ZoneHealBulletController2
{
	AttackTable.HitData hitData;
	float maxRangeTime;
	float maxRangeScale;
	float maxObjectScale;
	
	float startRange;
	float startObjectScale;
	
	float sizeProgress; // 拡大度合い（0.0f～1.0f）
	
	protected override float Range(ZoneHealBulletController2.BurstIndex burstIndex) {
		// The burst argument is ignored; every burst uses the current grown radius.
		return Mathf.Lerp(startRange, maxRangeScale, sizeProgress);
	}
	
	public override void SetupBulletController(StageObject shooter, float speed, int nowAttackValue, AttackTable.HitData hitData, float distanceDamageRate = 0f, float choiceRadius = 10f)
	{
		base.SetupBulletController(shooter, speed, nowAttackValue, hitData, distanceDamageRate, choiceRadius);
		this.hitData = hitData;
	}
	
	
	
	public override void Setup (GlobalDataManager.ProjectileWeapon weaponData, Transform startTransform)
	{
		
		base.Setup (weaponData, startTransform);

		AttackTable.Data data = AttackTable.Datas[AttackId];
		
		GlobalDataManager.ProjectileWeapon.Burst burst = null;
		
		// Only the first burst defines the start range, and Bursts must not be empty.
		burst = weaponData.Bursts[0];
		
		if (burst == null)
		{
			return;
		}
		
		startRange = burst.Range;
		
		// For example, num1 1500 gives 1.5 seconds, and num2 200 with a range of 4 gives a maximum
		// range of 8.
		maxRangeTime = hitData.num1 * 0.001f;
		maxRangeScale = startRange * hitData.num2 * 0.01f;
		
		startObjectScale = gameObject.transform.localScale.x;
		// Only the x component is read, and the result is applied to all three axes in Update.
		maxObjectScale = gameObject.transform.localScale.x * hitData.num2 * 0.01f;
		
		sizeProgress = 0.0f;
	}
	
	protected override void Update ()
	{
		base.Update ();
		
		AddScaleProgress();
		gameObject.transform.localScale = Vector3.one * Mathf.Lerp(startObjectScale, maxObjectScale, sizeProgress); 
		
		
		
	}
	
	void AddScaleProgress() {
		if (maxRangeTime > 0.0f) {
			// Progress per frame is frame time over the growth time; a growth time of zero or less
			// jumps straight to full size.
			sizeProgress += Singleton<TimeManager>.I.DeltaTime3D / maxRangeTime;
		}
		else {
			sizeProgress = 1.0f;
		}
		sizeProgress = Mathf.Min(1.0f, sizeProgress);
	}
	
}
