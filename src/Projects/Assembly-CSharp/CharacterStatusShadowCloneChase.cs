using UnityEngine;

/// <summary>
/// 追跡残像
/// 但し、画面外のキャラはターゲットしない
/// </summary>
// 敵を追跡する残像
public class CharacterStatusShadowCloneChase : CharacterStatusShadowCloneRound
{
	/// <summary>
	/// Single shot slot shared by all clones, so at most one clone has a shot in flight at a time.
	/// </summary>
	class ShootData{
		/// <summary>射撃開間中はTrue</summary>
		public bool IsShooting { get; set; }
		/// <summary>プリティストにおいて射撃中の戦士の弾オブジェクトを保持</summary>
		public BulletController bullet;
		/// <summary>射撃中の戦士のインデックス</summary>
		public int id = INVALID_ID;
	}

	const int INVALID_ID = -1;
	/// <summary>存続可能な戦士の数</summary>
	const int MINE_NUM = 6;
	ShootData shootData = new ShootData();
	GlobalDataManager.ProjectileWeapon projectileWeapon;

	public override void Setup( Character owner,
								AttackTable.HitData hit) {
		// A Num0 of zero or less maps to effect 0. The burst effect is always the clone effect id
		// plus one.
		mineEffectId	= (int)hit.Num0 <= 0 ? 0 : (int)hit.Num0;
		burstEffectId	= mineEffectId + 1;
		mineEffectTime	= (int)hit.Num1;
		// The clone count comes from statVal1 and is capped at MINE_NUM, so 8 becomes 6.
		mineNum			= hit.statVal1;
		float destroyTimer = hit.Num2;
		// 存在数が規定値より大きい場合は残像数を最大値にする.
		if ( mineNum > MINE_NUM ) {
			mineNum	= MINE_NUM;
		}

		base.Setup(owner, hit, 0);
		statusId	= 80;
		AllDestroyMine();

		// Without a projectile weapon, no clones are created after the old ones are cleared. With
		// a positive count, Update then finds every slot empty and ends the status.
		projectileWeapon = Singleton<ProjectileWeaponManager>.I.GetProjectileWeapon(hit.value);
		if (projectileWeapon == null) {
			return;
		}

		float offsetMenu = 0f;
		// Spreads clones evenly around the owner. For example, 4 clones get offsets of 0, 90, 180
		// and 270 degrees.
		float increment = 360f/mineNum;

		for ( int i = 0; i < mineNum; i++ ) {
			if ( shadowCloneMine[i] != null ) {
				continue;
			}
			// 戦士作成
			EffectController	shadowClone		= CreateEffect( mineEffectId );
			ShadowCloneChase  script			= shadowClone.gameObject.AddComponent<ShadowCloneChase>();
			script.Setup( i, owner, shadowClone, burstEffectId, hit, offsetMenu, destroyTimer, projectileWeapon );
			offsetMenu += increment;
			shadowCloneMine[i]	= script;
		}
	}

	protected override void Update() {
		// Counts empty slots. The status ends as soon as every slot up to mineNum is empty.
		int deathCount = 0;
		for ( int i = 0; i < mineNum; i++ ) {
			if ( shadowCloneMine[i] == null ) {
				// When the shooting clone's slot is empty and its bullet is gone, the shot slot is
				// freed for another clone.
				if ( shootData.id == i && shootData.bullet == null ) {
					shootData.bullet	= null;
					shootData.id		= INVALID_ID;
					shootData.IsShooting	= false;
				}
				deathCount	+= 1;
				if ( deathCount == mineNum ) {
					End();
					return;
				}
			}else {
				ShadowCloneChase scharge	= shadowCloneMine[i] as ShadowCloneChase;

				if ( scharge != null ) {
					// The first live clone with an enemy inside its range fires while no shot is
					// pending. The break stops checking the remaining clones this frame, but
					// base.Update still runs.
					if ( ! shootData.IsShooting && scharge.IsInsideEnemy() ) {
						BulletController tmp = scharge.Shoot();
						if ( tmp != null ) {
							shootData.bullet	= tmp;
							shootData.id		= i;
							shootData.IsShooting	= true;
							break;
						}
					}else{
						// Frees the shot slot once the shooting clone's bullet no longer exists.
						if ( shootData.id == i && shootData.bullet == null ) {
							shootData.bullet	= null;
							shootData.id		= INVALID_ID;
							shootData.IsShooting	= false;
						}
					}
				}
			}
		}
		base.Update();
	}

	public override void DestroyMine( int id, bool isBurst = false, bool isChase = false, bool isSend = true ) {
		// Ids outside 0 to MAX_CLONE - 1, and empty slots, are ignored.
		if ( id < 0 || MAX_CLONE <= id || shadowCloneMine[id] == null ) {
			return;
		}
		// IsSendPacket is set before the burst or destroy call below runs.
		shadowCloneMine[id].IsSendPacket	= isSend;
		if ( isBurst ) {
			shadowCloneMine[id].OnBurstDestory();
		} else if ( isChase ) {
			ShadowCloneChase scharge	= shadowCloneMine[id] as ShadowCloneChase;
			// A chasing destroy fires a shot through Shoot(true) when no shot is pending. If a
			// shot is already running, or Shoot returns null, the clone bursts instead.
			if ( scharge != null && ! shootData.IsShooting ) {
				if ( scharge.Shoot( true ) != null ) {
					shootData.id		= id;
					shootData.IsShooting	= true;
				} else {
					shadowCloneMine[id].OnBurstDestory();
				}
			} else {
				shadowCloneMine[id].OnBurstDestory();
			}
		} else {
			// With neither flag set, only the clone component is destroyed, and no burst is
			// played.
			Destroy( shadowCloneMine[id] );
		}
		// The slot is cleared on every path, so Update counts it as empty from then on.
		shadowCloneMine[id]	= null;
	}
}
