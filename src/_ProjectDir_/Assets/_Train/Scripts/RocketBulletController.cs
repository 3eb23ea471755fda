/*
 * A curve bullet that flies with its collider off and a rocket smoke effect attached, ignoring
 * trigger enters. OnHit enables the collider, resets rotation and runs the parent hit. The burst
 * is sized by burstRange across and 5 high. OnBurst plays a sound once, removes the bullet from
 * the shooter's list and calls the parent; OnDestroy releases the smoke.
 */
using UnityEngine;


// ■ロケット弾コントローラ
public class RocketBulletController : CurveBulletController
{
	EffectController effect;

	public RocketBulletController()
	{
	}

	// ■アプリケーション開始時
	protected override void Awake()
	{
		base.Awake();
		
		// 衝突は即時には行わずしばらく屈折している時間を設ける
		collider.enabled = false;

		// 煙を出す
		effect = Singleton<EffectManager>.I.Create( EffectManager.Effect.Rocket, transform );
		// Parented so the smoke follows the rocket.
		effect.Parent = transform;

	}

	protected override Vector3 GetBurstSize()
	{
		// Example: burstRange 3 gives (3, 5, 3).
		return new Vector3( weaponData.burstRange, 5.0f, weaponData.burstRange );
	}

	// ■衝突時の通知
	protected override void OnTriggerEnter( Collider collider )
	{
	}

	// ■衝突時
	protected override void OnHit( Collider colliHitOther )
	{
		
		// 当たったので当たり判定を有効に
		collider.enabled = true;
		transform.rotation = Quaternion.identity;

		base.OnHit( colliHitOther );
	}


	// ■終了時のオブジェクト破棄
	protected void OnDestroy()
	{
		// Cleared after release so a second call does nothing.
		if( null != effect ) {
			Singleton<EffectManager>.I.Destroy( effect );
			effect = null;
		}
	}

	// ■爆発時の処理
	protected override void OnBurst()
	{
		// A second burst call is ignored.
		if( IsInvokedOnBurst ) {
			return;
		}

		Singleton<SoundManager>.I.PlaySE( "rocket_burst_new" );

		// shooterのbulletsから外しておく
		if( shooter.bullets.Contains(gameObject) ) {
			shooter.bullets.Remove(gameObject);
		}
		base.OnBurst();
	}
}
