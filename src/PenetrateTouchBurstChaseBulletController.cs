/*
 * Drives a penetrating bullet that bursts on touch and re-aims between shots. Setup caps the
 * bullet count, saves the starting speed, and scales a non-looping animation to the first
 * sub-bullet's wait plus interval. OnHit plays burst 0 once per collider while no burst delay is
 * running. For entries with a negative BulletId, ShootSubBullet stops the bullet, counts the shot,
 * and either schedules a restart through moveWaitInterval or calls OnBurst. Update counts both
 * timers down by DeltaTime3D; when the wait ends it turns toward the nearest valid character on
 * the horizontal plane and calls StartBullet, which restores speed and clears the hit list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>追尾するバーストする弾コントローラ</summary>
public class PenetrateTouchBurstChaseBulletController : PenetrateBulletController
{
	/// <summary>アニメーション</summary>
	Animation moveAnimation;
	/// <summary>バースト待ち時間</summary>
	float burstWaitTimer;
	/// <summary>元の弾速度</summary>
	private float originalSpeed;
	/// <summary>当たったレイヤーを保存しておく</summary>
	private readonly int HIT_LAYER_MONSTER = LayerMask.NameToLayer("Monster");
	private readonly int HIT_LAYER_PLAYER = LayerMask.NameToLayer("Player");
	private readonly int HIT_LAYER_FRIEND = LayerMask.NameToLayer("Friend");
	/// <summary>当たったコライダーを保存しておく</summary>
	private List<Collider> hitColliderList = new List<Collider>();

	/// <summary>発射次弾待ち時間を0にした場合、待機させる時間</summary>
	private float moveWaitInterval = -1f;

	/// <summary>生成時のセットアップ</summary>
	public override void Setup(GlobalDataManager.ProjectileWeapon weaponData, Transform startTransform)
	{
		base.Setup(weaponData, startTransform);
		this.RemoveBulletCounter<PenetrateTouchBurstChaseBulletController>(weaponData.hitCount);

		// Saved after base.Setup so that StartBullet can restore the speed that StopBullet sets to
		// zero.
		this.originalSpeed = this.speed;
		this.moveAnimation = base.GetComponentInChildren<Animation>();

		// ループ以外のアニメは、弾の待ち時間にあわせて、アニメの再生速度を調整する
		if (this.moveAnimation != null && this.moveAnimation.clip != null && this.moveAnimation.clip.wrapMode != WrapMode.Loop)
		{
			if (0 < weaponData.Bullets.Count)
			{
				var bullet = weaponData.Bullets[0];
				if (0 < bullet.WaitTime)
				{
					foreach (AnimationState iter in this.moveAnimation)
					{
						// Stretches each clip to one shot cycle: a 1.2 s clip with WaitTime 0.5
						// and Interval 0.1 gets speed 1.2 / 0.6 = 2, so it finishes in 0.6 s. This
						// only runs when WaitTime is positive.
						iter.speed = iter.length / (bullet.WaitTime + bullet.Interval);
					}
				}
			}
		}
	}

	/// <summary>指定コライダーにヒット</summary>
	protected override void OnHit(Collider colliHitOther)
	{
		// バーストの遅延中なら処理しない
		if (0f < burstWaitTimer) { return; }

		if (colliHitOther == null || colliHitOther.gameObject == null) { return; }
		// 既にヒット判定済のオブジェクトなら処理しない
		if (hitColliderList.Contains(colliHitOther)) { return; }
		// ヒットレイヤー外なら処理しない
		if (!this.IsHitLayer(colliHitOther.gameObject.layer)) { return; }

		// A touch plays burst index 0, while OnBurst plays the last index; these are the same
		// entry when there is only one burst. The collider is recorded even when there are no
		// bursts, so it is ignored until StartBullet clears the list.
		if (0 < weaponData.Bursts.Count)
		{
			// バースト起動　(setup時に消滅会数をGlobalParamに合わせるので、１回のみ）
			this.PlayBurst(0);
		}

		// ヒットリストに追加する
		hitColliderList.Add(colliHitOther);
	}

	/// <summary>ヒット対象のレイヤーかどうか判定する</summary>
	/// <param name="layer">判定させるレイヤーの値</param>
	private bool IsHitLayer(int layer)
	{
		// The bullet's own layer decides its side: player-side bullets react only to Monster,
		// monster-side bullets only to Player or Friend, and any other layer reacts to nothing.
		if (this.gameObject.layer == LayerMask.NameToLayer("PlayerAction"))
		{
			// プレイヤー・フレンドがモンスターに攻撃したときはモンスターに反応する
			return layer == this.HIT_LAYER_MONSTER;
		}
		else if (this.gameObject.layer == LayerMask.NameToLayer("MonsterAction"))
		{
			// モンスターがプレイヤー・フレンドに攻撃したときはプレイヤー・フレンドに反応する
			return layer == this.HIT_LAYER_PLAYER || layer == this.HIT_LAYER_FRIEND;
		}
		return false;
	}

	/// <summary>サブ弾起動</summary>
	protected override void ShootSubBullet(SubBulletInfo bulletInfo)
	{
		if (bulletInfo == null) { return; }
		if (!Singleton<InGameManager>.IsValid()) { return; }

		// A negative BulletId is handled here instead of spawning a projectile: the bullet stops,
		// the shot is counted, and the flight is either resumed later or ended.
		if (bulletInfo.bullet.BulletId < 0)
		{
			// 弾発射直前に停止させ、命令出し終わったら発射させる

			// 弾停止
			this.StopBullet();

			bulletInfo.count++;
			// With Count 3, the first two calls (count 1 and 2) schedule a restart after Interval
			// and set the entry's waitTime to WaitTime + Interval again. The third call reaches
			// OnBurst.
			if (bulletInfo.count < bulletInfo.bullet.Count)
			{
				this.moveWaitInterval = bulletInfo.bullet.Interval;
				bulletInfo.waitTime = bulletInfo.bullet.WaitTime + bulletInfo.bullet.Interval;
			}
			else
			{
				this.OnBurst();
			}
		}
		else
		{
			// 弾そのものの発射なら親クラスの関数の処理へ
			base.ShootSubBullet(bulletInfo);
		}
	}

	/// <summary>更新</summary>
	protected override void Update()
	{
		base.Update();

		// バースト遅延中なら遅延をデクリメント
		if (0f < burstWaitTimer)
		{
			// The timer may go below zero, because OnHit only checks for a positive value.
			burstWaitTimer -= TimeManager.I.DeltaTime3D;
		}

		// A negative value means no restart is pending; the initial -1 keeps this block idle until
		// ShootSubBullet sets an Interval.
		if (0f <= this.moveWaitInterval)
		{
			// 弾発射直前停止処理

			this.moveWaitInterval -= TimeManager.I.DeltaTime3D;

			if (this.moveWaitInterval <= 0f)
			{
				// インターバル終了

				var target = this.ChoiceTarget();

				// ターゲットをむく
				if (target != null)
				{
					var distance = target.myTransform.position - this.myTransform.position;
					// Y is flattened so the bullet turns only around the vertical axis.
					distance.y = 0f;	// yは無視
					myTransform.rotation = Quaternion.LookRotation(distance);
				}

				// 弾発射
				this.StartBullet();
			}
		}
	}

	/// <summary>バーストを指定番号で再生する</summary>
	void PlayBurst(int burstIndex)
	{
		if (burstIndex < 0 || weaponData.Bursts.Count <= burstIndex) { return; }

		// The boxCollider field is refreshed from this object before it is passed to CreateBurst.
		boxCollider = this.GetComponent<BoxCollider>();

		// サブ弾起動
		var subBulletInfo = subBulletInfos.Find(o => o.bullet.BurstNo == burstIndex);
		// Sub-bullets tied to this burst number fire first. This can re-enter ShootSubBullet and,
		// for a negative BulletId, stop this bullet.
		if (subBulletInfo != null)
		{
			// サブ弾は即時発言
			this.ShootSubBullet(subBulletInfo);
		}

		// 爆発データの作成
		GlobalDataManager.ProjectileWeapon.Burst burstData = weaponData.Bursts[burstIndex];
		// サブバーストは親バーストがわから起動させる。
		if (this.CreateBurst(AttackTable.Datas[this.AttackId], burstData, boxCollider, myTransform.rotation))
		{
			// burstWaitTimer blocks further touch bursts for Interval / burstSpeed, e.g. 0.6 / 2 =
			// 0.3 s. It is only set when CreateBurst returns true and both values are positive.
			if (0f < burstData.Interval && 0f < burstSpeed)
			{
				burstWaitTimer = burstData.Interval / burstSpeed;
			}
		}
	}

	/// <summary>バースト</summary>
	protected override void OnBurst()
	{
		// The IsInvokedOnBurst flag lets the body run at most once per bullet, however many
		// callers reach it.
		if (IsInvokedOnBurst) { return; }
		IsInvokedOnBurst = true;

		if (IsBurst())
		{
			// バーストあり
			if (!this.isBursted)
			{
				this.isBursted = true;
				this.PlayBurst(weaponData.Bursts.Count - 1);
				// Removal is delayed by the burstWaitTimer that PlayBurst just set, so it waits
				// out the last burst's interval.
				this.RemoveBullet(burstWaitTimer);
			}
		}
		else
		{
			// Without any burst the object is destroyed at once.
			Destroy(base.gameObject);
		}
	}

	/// <summary>弾を停止させる</summary>
	private void StopBullet()
	{
		this.speed = 0;
		this.rigidbody.velocity = Vector3.zero;
	}

	/// <summary>弾を发射させる</summary>
	private void StartBullet()
	{
		// 弾を動かす
		speed = this.originalSpeed;
		// timer restarts at zero for each new leg of flight.
		timer = 0f;
		// アニメーション
		{
			if (moveAnimation != null && moveAnimation.clip != null)
			{
				if (moveAnimation.clip.wrapMode != WrapMode.Loop)
				{
					// ループ以外はあらためてアニメーションをスタートさせる
					this.moveAnimation.Stop();
					// Stop followed by Play restarts a non-looping clip from its start, at the
					// speed scaled in Setup.
					this.moveAnimation.Play();
				}
			}
		}

		// 当たったコライダーを削除
		hitColliderList.Clear();
	}

	/// <summary>ターゲットを選定します</summary>
	private Character ChoiceTarget()
	{
		if (!Singleton<CharacterManager>.IsValid()) { return null; }
		if (this.shooter == null) { return null; }

		Character target = null;
		float shortestSqrDistance = float.MaxValue;

		foreach (var chara in Singleton<CharacterManager>.I.GetValidCharas())
		{
			if (!this.IsValidCharacter(chara)) { continue; }

			//弱点までの距離
			Vector3 sub = chara.GetWeakPointTransform().position - this.myTransform.position;
			sub.y = 0f;	// yは無視
			float sqrtDistance = sub.sqrMagnitude;
			// The range grows with the target's weak-point radius and is compared squared:
			// choiceRadius 10 and a weak radius of 2 accept squared distances below 144.
			float choiceDistance = this.choiceRadius + chara.GetWeakPointRadius();

			// 常に一番近いキャラが対象
			if (sqrtDistance >= choiceDistance * choiceDistance) { continue; }
			// Strict less-than keeps the first character found when two distances tie.
			if (sqrtDistance < shortestSqrDistance)
			{
				target = chara;
				shortestSqrDistance = sqrtDistance;
			}
		}

		// Null when no valid character is in range; Update then fires without turning.
		return target;
	}

	/// <summary>キャラクターが有効なキャラかどうか</summary>
	private bool IsValidCharacter(Character chara)
	{
		if (chara == null || chara.IsDead() || chara.Hp == 0)
		{
			return false;
		}

		// ↓キャラがnonActive判定
		if (!chara.gameObject.activeInHierarchy)
		{
			return false;
		}

		if (chara.gameObject.layer == LayerMask.NameToLayer("CharacterIgnore"))
		{
			return false;
		}

		// 自分自身は無視
		if (this.shooter.gameObject == chara.gameObject)
		{
			return false;
		}

		//自分以外で同じチームなら無視
		if (this.shooter.TeamID == chara.TeamID)
		{
			return false;
		}

		// ステルス判定
		if (InGameDefines.IsEnemyTeam(this.shooter.TeamID) && InGameDefines.IsUserTeam(chara.TeamID) && chara.GetStatus(Refer.Status.Stealth) != null)
		{
			return false;
		}

		//キャラが無敵なら無視
		if (!chara.IsTargetable)
		{
			return false;
		}

		return true;
	}
}
