/*
 * A piercing bullet that flies straight until a valid stage collision stops it. Awake sets the
 * burst-move flag and marks the bullet as moving, and Start bursts at once and caps the bullet
 * count. OnHit is empty, so characters never stop it. Update replaces the base update entirely,
 * advancing timer and driving velocity only while moving.
 */
using UnityEngine;

public class PierceBulletController : BulletController
{
	/// <summary>動いているか</summary>
	private bool IsMove { get; set; }

	/// <summary>初期化処理</summary>
	protected override void Awake()
	{
		base.Awake();
		// バースト停止
		isBurstedMove = true;
		// 初期化 
		this.IsMove = true;
	}

	/// <summary>時間計測等からのバースト</summary>
	protected override void Start()
	{
		base.Start();
		// バーストはフィニッシュ時にスペシャルバーストが使用される
		Burst();

		//弾数制限
		this.RemoveBulletCounter<PierceBulletController>(weaponData.hitCount);
	}

	/// <summary>ステージ障害物衝突イベント</summary>
	protected override void OnHitStage(Collider collider)
	{
		// 障害物判定
		if( this.IsMove )
		{ // まだ動いているか
			// Once the bullet has stopped, IsMove stays false, so later stage contacts are
			// ignored.
			if( this.IsValidCollision( collider ) )
			{ // 障害物はステージかその他か
				// 移動停止
				this.rigidbody.velocity = Vector3.zero;
				this.IsMove = false;
			}
		}
	}

	/// <summary>指定のコライダーにヒット</summary>
	protected override void OnHit(Collider colliHitOther)
	{
	}

	/// <summary>更新</summary>
	protected override void Update()
	{
		if( this.IsMove )
		{
			this.timer += TimeManager.I.DeltaTime3D;

			// Kinematic bodies and zero speed are left alone; otherwise velocity is reapplied
			// every frame along the bullet's forward direction.
			if( !this.rigidbody.isKinematic && this.speed > 0f )
			{ // 動く場合
				// 貫通弾は Kinematicを使用しない
				this.rigidbody.velocity = this.myTransform.forward * speed;
			}
		}
	}
}
