/*
 * A bullet that orbits its shooter on the horizontal plane. It alternates between a near radius
 * for about 6 seconds and a far radius for about 10, scaled by a monster shooter's scale and eased
 * with Lerp. Position is set only while the rigidbody is non-kinematic. SubBulletUpdate runs every
 * Update, and sub-bullet speed rises as the shooter's HP falls. Hits are ignored, just-dodging is
 * never allowed, and Release removes the bullet from the shooter's list and destroys it.
 */
using UnityEngine;


public class SatelliteBulletController : BulletController
{
	/// <summary>
	/// Drives the orbit angle; modeTimer drives the near/far switch.
	/// </summary>
	float m_timer;

	/// <summary>
	/// Starting angle in degrees around the up axis.
	/// </summary>
	float defaultAngle;
	float modeTimer;
	/// <summary>
	/// True for the near radius; starts false, so the far phase comes first.
	/// </summary>
	bool modeFlag;
	
	float nowDistance;
	float destDistance;
	float minDistance = 1.5f;
	float maxDistance = 2.5f;
	
	Vector3 offset = Vector3.zero;
	
	public SatelliteBulletController()
	{
	}

	public float DefaultAngle{
		get{
			return defaultAngle;
		}
		set{
			defaultAngle = value;
		}
	}
	public float MinDistance{
		get{
			return minDistance;
		}
		set{
			minDistance = value;
		}
	}
	public float MaxDistance{
		get{
			return maxDistance;
		}
		set{
			maxDistance = value;
		}
	}
	public Vector3 Offset{
		get{
			return offset;
		}
		set{
			offset = value;
		}
	}
	
	protected override void Update()
	{
		float deltaTime = Singleton<TimeManager>.I.DeltaTime3D;
		m_timer += deltaTime;
		modeTimer += deltaTime;
		
		if( rigidbody.isKinematic == false ) {
			float scale = 1.0f;
			Monster monster = Shooter as Monster;
			if( null != monster ) {
				scale = monster.stageEnemyData.param.scale;
			}
			if( modeFlag ) {
				destDistance = minDistance * scale;
				if( modeTimer > 6.0f ) {
					modeTimer = 0.0f;
					modeFlag = false;
				}
			}
			else {
				destDistance = maxDistance * scale;
				if( modeTimer > 10.0f ) {
					modeTimer = 0.0f;
					modeFlag = true;
				}
			}
			
			// Zero means first update, so the radius jumps straight to its target. Later, Lerp
			// with dt 0.02 closes 10% of the gap per frame.
			if( nowDistance == 0 ) {
				nowDistance = destDistance;
				
			}
			else {
				nowDistance = Mathf.Lerp( nowDistance, destDistance, 5.0f*deltaTime );
			}
			
			// Example: speed 3 turns 30 degrees per second from DefaultAngle.
			myTransform.position = Shooter.myTransform.position + offset + Quaternion.AngleAxis( DefaultAngle + m_timer*speed*10, Vector3.up ) * (Vector3.forward*nowDistance);
		}
        
		SubBulletUpdate();
	}
	
	protected override void OnHit( Collider colliHitOther )
	{
	}
	
	public void Release()
	{

		// shooterのbulletsから消しておく
		shooter.bullets.Remove(gameObject);
		
		// 破棄
		Destroy( gameObject );
	}
	
	// ■ジャスト回避可能時間かどうか(bulletの一部のコントローラは回避できないようにする)
	public override bool IsValidJustTime()
	{
		return false;
	}

	// ■サブバレット情報を作成
	// @param bulletInfo: 弾グループ情報
	protected override void ShootSubBullet( SubBulletInfo bulletInfo )
	{
		if( null == bulletInfo ) {
			return;
		}
		if( !Singleton<InGameManager>.IsValid() ) {
			return;
		}

		// HP率に応じて弾の速度変更
		// = 1.0f - 0.5f * (現在HP率)
		float spdrate = (1.0f - (float)shooter.Hp / (float)shooter.MaxHp)*0.5f + 0.5f;
		// Example: 25% HP gives 0.75*0.5+0.5 = 0.875; full HP gives 0.5 and zero HP 1.0.
		bulletInfo.bullet.spdrate = spdrate;

		// A negative BurstNo fires one bullet and waits the interval. Otherwise all fire at once
		// and count is set to the total, ending the group.
		if( 0 > bulletInfo.bullet.BurstNo ) {
			Singleton<InGameManager>.I.ShootSubBulletInstant( Shooter, this, bulletInfo.bullet );	//生成

			bulletInfo.count++;							//カウントアップ
			bulletInfo.waitTime = bulletInfo.bullet.Interval;	//発射間隔時間取得
		} else {
			//散弾弾発射処理
			Singleton<InGameManager>.I.ShootSubBulletAll( Shooter, this, bulletInfo.bullet );	//生成
			bulletInfo.count = bulletInfo.bullet.Count;
		}
	}
}
