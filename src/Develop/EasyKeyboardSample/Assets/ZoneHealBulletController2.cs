/*
 * Runs the same burst processing as ZoneHealBulletController, with two virtual hooks. GetBursts
 * supplies the burst sequence, and Range supplies each burst's radius, so subclasses can change
 * either without copying the loop. It also ends the bullet in OnBurst with OnBursted followed by
 * RemoveBullet. Forced destruction caused by a monster shooter becomes a forced burst.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;


public class ZoneHealBulletController2 : ZoneHealBulletController
{
	/// <summary>
	/// Burst paired with its position in weaponData.Bursts; i is matched against sub-bullet
	/// BurstNo.
	/// </summary>
	protected class BurstIndex {
		public GlobalDataManager.ProjectileWeapon.Burst v;
		public int i;
	}
	
	protected virtual float Range(ZoneHealBulletController2.BurstIndex burstIndex) {
		// Default is the burst's configured range; subclasses replace this.
		return burstIndex.v.Range;
	}
	public override void Setup (GlobalDataManager.ProjectileWeapon weaponData, Transform startTransform)
	{
		base.Setup (weaponData, startTransform);
		
	}
	
	protected override void CheckBulletNum ()
	{
		CheckBulletCount<ZoneHealBulletController2>();
	}
	
	protected override void Update ()
	{
		
		
		base.Update ();
	}
	
	/// <summary>
	/// A lazy Select, so each enumeration builds new BurstIndex objects in weaponData.Bursts order.
	/// </summary>
	protected virtual IEnumerable<ZoneHealBulletController2.BurstIndex> GetBursts() {
		return weaponData.Bursts.Select(
			(v, i) => {
				ZoneHealBulletController2.BurstIndex r = new ZoneHealBulletController2.BurstIndex();
				r.v = v;
				r.i = i;
				return r;
			}
		);
	}

	protected override IEnumerator BurstProc ()
	{
		var data = AttackTable.Datas[AttackId];
		
		foreach (ZoneHealBulletController2.BurstIndex b in GetBursts())
		{
			var burst = b.v;
			var subBullet = subBulletInfos.Find( (o) => o.bullet.BurstNo == b.i );
			if (subBullet != null)
				ShootSubBullet(subBullet);
			
			var hitData = data.hitDatas[burst.OrderId];
			int hitCount = hitData.num0;
			for(int i=0; i< hitCount ; ++i) {
				int orderId = burst.OrderId + (i + 1);
				if (data.hitDatas.Count <= orderId) {
					Debug.LogWarning("burst.OrderId is invalid : burst.Index = " + burst.OrderId + ", orderId = " + orderId);
					// Stops this burst's loop, because later rows have even higher order ids and
					// would also be past the end; the result matches skipping, with one warning.
					break;
				}
				var hittableData = data.hitDatas[orderId];
				var col = AttackCollision.CreateAttackBoxCollision(shooter, gameObject, data, hittableData.orderId, Vector3.zero, Vector3.one, string.Empty, burst.LifeTime);
				col.SetupAttacker(owner);
				col.skillId = SkillId;
				col.hit.target = hittableData.target;
				col.collider.enabled = false;
				col.isStatusKnockBack = false;
				
				col.FromIgnorableFieldBullet = IsIgnorableFieldBullet();
				
				if (col.attack != null) {
					col.attack.IsFlying = true;
					col.attack.ActionUpRateToTheEnd = ActionUpRateToTheEnd;
				}
				
				// レイヤーを変更する
				if (gameObject.layer == LayerMask.NameToLayer(LayerName.MonsterAction)) {
					col.gameObject.layer = LayerMask.NameToLayer(LayerName.MonsterAction);
				} else
				if (gameObject.layer == LayerMask.NameToLayer(LayerName.PlayerAction)) {
					col.gameObject.layer = LayerMask.NameToLayer(LayerName.PlayerAction);
				}
				
				// Uses the Range hook instead of burst.Range.
				ApplyCollistion(col, Range(b));
			}
			if (burst.EffectId != -1 && !Singleton<GlobalDataManager>.I.m_Config.isLowMemoryMode && !Singleton<InGameManager>.I.IsLowMultiMode(shooter)) {
				Singleton<EffectManager>.I.Create(burst.EffectId, transform.position, Quaternion.identity);
			}
			if (!String.IsNullOrEmpty(burst.SE))
				Singleton<SoundManager>.I.PlaySplitSE(burst.SE);
		}
		
		yield break;
	}
	protected override void OnBurst ()
	{
		// Sends the co-op notice before the bullet is removed.
		OnBursted();
		RemoveBullet();
	}
	
	public override void ForceDestroy(Vector3 knockbackVeloricty) {
		if (shooter is Monster) {
			// A monster's zone bursts when forced; otherwise the base destroy runs with zero
			// knockback, ignoring the given velocity.
			ForceBurst();
		} else {
			//通常の誘爆は全キャラに影響があるのでパス
			base.ForceDestroy(Vector3.zero);
		}
	}
}
