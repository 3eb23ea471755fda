/*
 * Creates up to three round-bullet clones around the owner from attack-table data and ends the
 * status when its timer runs out. Setup reads the clone count from the status hit row, then reads
 * one more hit row per clone from the rows that follow it in the same attack table. Each clone
 * gets one of two components, chosen by statVal1, and is stored in the inherited shadowCloneMine
 * array. The appear and disappear callbacks and UpdateTimer all walk that array. The two static
 * helpers read the same row layout from quest data to collect effect ids and projectile weapon ids
 * for the attack.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// 指定位置を中心にSIZE半径の射撃を行うステータス.
/// </summary>
public class CharacterStatusRoundBullet : CharacterStatusShadowCloneRound
{
	/// <summary>
	/// Upper bound on clone slots: Setup clamps num0 to this value, so a row with num0 = 5 creates
	/// 3 clones.
	/// </summary>
	public const int MAX_ROUND_BULLET = 3;

	enum FunnelType
	{	
		RoundBullet					= 0,	// 一定時間後に射出
		RoundAutoAttackBullet       = 1,    // 射出しなくなる
	}

	// ファンネルの挙動タイプ
	FunnelType funnelType;

	public override void Setup( Character owner,
								AttackTable.HitData hit) {
		// A count of zero or less returns before base.Setup, so the status is left without an
		// owner, timer or status id.
		mineNum = hit.num0;
		// 存在数が0の場合は処理しない
		if ( mineNum <= 0 ) {
			return;
		}
		if(mineNum > MAX_ROUND_BULLET){
			mineNum = MAX_ROUND_BULLET;
		}
		mineEffectTime = hit.Num1;

		base.Setup(owner, hit, 0);
		statusId	= (int)Refer.Status.RoundBullet;

		// Clears any clones from an earlier Setup, so the loop below fills every slot again.
		AllDestroyMine();
		// A statVal1 of zero or less leaves funnelType unchanged, so a new status keeps the enum
		// default RoundBullet.
		if (0 < hit.statVal1) {
			funnelType  = (FunnelType)hit.statVal1;
		}

		// ファンネル作成
		AttackTable.Data				atkTbl		= AttackTable.Datas[hit.attackId];
		for ( int i = 0; i < mineNum; i++ ) {
			if ( shadowCloneMine[i] != null ) {
				continue;
			}
			// Clone i reads the hit row at orderId + 1 + i. For example, a status row at orderId 4
			// with 3 clones reads rows 5, 6 and 7.
			AttackTable.HitData hitData = atkTbl.hitDatas[hit.orderId + 1 + i];
			// Each clone row's num0 is a base id: base for the clone effect, base + 1 for the
			// attack effect and base + 2 for the burst effect. GetEffectIds collects the same
			// three ids.
			int 	effId	= hitData.num0;
			int		attEffId= hitData.num0 + 1;
			int		burstEffId= hitData.num0 + 2;
			EffectController	mine	= CreateEffect( effId );
			if ( funnelType == FunnelType.RoundAutoAttackBullet ) {
				ShadowCloneRoundAutoAttackBullet script = mine.gameObject.AddComponent<ShadowCloneRoundAutoAttackBullet>();
				// value and num2 are percentages turned into factors, so 150 becomes 1.5. The
				// auto-attack clone receives -1 as its last argument, while the other type
				// receives the row's Num1.
				script.Setup( i, owner, mine, attEffId, burstEffId, hit.value * 0.01f, hit.num2 * 0.01f, hitData, -1f );
				shadowCloneMine[i]	= script;
			} else {
				ShadowCloneRoundBullet script = mine.gameObject.AddComponent<ShadowCloneRoundBullet>();
				script.Setup( i, owner, mine, attEffId, burstEffId, hit.value * 0.01f, hit.num2 * 0.01f, hitData, hitData.Num1 );
				shadowCloneMine[i]	= script;
			}
		}
	}
	/// <summary>
	/// Forwards the costume-appear callback to each live clone; empty slots are skipped.
	/// </summary>
	public override void OnCompleteCharaChangeApper() {
		for ( int i = 0; i < mineNum; i++ ) {
			if ( shadowCloneMine[i] != null ) {
				shadowCloneMine[i].OnCompleteCharaChangeApper();
			}
		}
	}
	public override void OnCompleteCharaChangeDisapper() {
		for ( int i = 0; i < mineNum; i++ ) {
			if ( shadowCloneMine[i] != null ) {
				shadowCloneMine[i].OnCompleteCharaChangeDisapper();
			}
		}
	}
	
	/// <summary>
	/// Counts down with the 3D delta time. On expiry, only ShadowCloneRoundBullet clones play their
	/// destroy effect before this component is destroyed; auto-attack clones play nothing here.
	/// </summary>
	protected override void UpdateTimer() {
		timer-=Singleton<TimeManager>.I.DeltaTime3D;
		if(timer<=0){
			for ( int i = 0; i < mineNum; i++ ) {
				if(shadowCloneMine[i] is ShadowCloneRoundBullet){
					ShadowCloneRoundBullet bullet = shadowCloneMine[i] as ShadowCloneRoundBullet;
					// バックファイアー
					bullet.PlayDestroyEffect();
				}
			}

			Destroy (this);
		}
	}

	/// <summary>
	/// For each clone row from orderId + 1 to orderId + num0, found by orderId in hits, adds the
	/// row's three consecutive effect ids. Missing rows and rows with num0 of zero or less add
	/// nothing. When statVal1 is 1 and the row's num1 is positive, the projectile weapon's own
	/// effect ids are added as well.
	/// </summary>
	public static void GetEffectIds( QuestGenerateModel.Attack.HitInfo hitInfo, List<QuestGenerateModel.Attack.HitInfo> hits, List<int> ids ){
		int bulletCount = hitInfo.num0;
		int baseOrderId = hitInfo.orderId;
		for (int i = 1; i <= bulletCount; ++i) {
			QuestGenerateModel.Attack.HitInfo bulletInfo = hits.Find(
				delegate(QuestGenerateModel.Attack.HitInfo hit) {
					return hit.orderId == (baseOrderId + i);
				}
			);
			
			if (bulletInfo != null){
				if (0 < bulletInfo.num0){
					ids.Add(bulletInfo.num0);
					ids.Add(bulletInfo.num0 + 1);
					ids.Add(bulletInfo.num0 + 2);
					if (0 < bulletInfo.num1 && hitInfo.statVal1 == 1) {
						// 弾のエフェクトも追加する
						GlobalDataManager.ProjectileWeapon pw = Singleton<ProjectileWeaponManager>.I.GetProjectileWeapon(bulletInfo.num1);
						if (pw != null) {
							ids.AddRange(pw.GetEffectIds());
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Only the auto-attack type uses projectile weapons, so other types return null at once. Each
	/// clone row with a positive num1 adds that weapon's burretId. The method returns null rather
	/// than an empty array when no id was found.
	/// </summary>
	public static int[] GetProjectileWeaponIds( QuestGenerateModel.Attack.HitInfo hitInfo, List<QuestGenerateModel.Attack.HitInfo> hits ){
		if(hitInfo.statVal1 != (int)FunnelType.RoundAutoAttackBullet)	return null;
		List<int> ids = new List<int>();
		int bulletCount = hitInfo.num0;
		int baseOrderId = hitInfo.orderId;
		for (int i = 1; i <= bulletCount; ++i) {
			QuestGenerateModel.Attack.HitInfo bulletInfo = hits.Find(
				delegate(QuestGenerateModel.Attack.HitInfo hit) {
				return hit.orderId == (baseOrderId + i);
			}
			);
			
			if (bulletInfo != null){
				if (0 < bulletInfo.num1){
					// 弾の情報追加
					GlobalDataManager.ProjectileWeapon pw = Singleton<ProjectileWeaponManager>.I.GetProjectileWeapon(bulletInfo.num1);
					if (pw != null) {
						ids.Add(pw.burretId);
					}
				}
			}
		}

		return (ids.Count > 0) ? ids.ToArray() : null;
	}
}
