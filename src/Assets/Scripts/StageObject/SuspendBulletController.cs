/*
 * Hovers for a pause, then speeds up linearly to a cap before the base movement runs.
 * SetupBulletController keeps the hit data, and Setup then reads Num0, Num1 and Num2 from it in
 * tenths to override pause, acceleration and top speed, so that order is required. A hit bursts
 * the bullet when the base allows and the target is neither a shielding Player nor on the
 * StageAction layer. Otherwise the bullet is removed once the hit limit is reached. A removal
 * outside a burst spawns the hit-data effect and freezes Update.
 */
using UnityEngine;

public class SuspendBulletController : BulletController
{
	// 時間制御タイプ弾はアッテネータタイプの弾は引き継がない
	private AttackTable.HitData hitData;
	private float m_SpeedRateTime;
	private bool m_Stop ;
	private float m_PauseTime = 1f;
	private float m_MaxSpeed = 10.0f;
	private float m_SpeedRate = 0.5f;

	private string GetEndLossEffect(int id)
	{
		return string.Format("Effect/ef_{0:D8}.prefab", id);
	}

	protected override void Start()
	{
		m_Stop = false;
		base.Start();
	}

	protected override void Update()
	{
		if (m_Stop)
			return;
		
		// During the pause neither speed nor base movement is updated.
		if (m_PauseTime > 0.0f) {
			m_PauseTime -= Singleton<TimeManager>.I.DeltaTime3D;
			return;
		}
		UpdateBulletSpeed ();
		base.Update ();
	}

	private void UpdateBulletSpeed()
	{
		m_SpeedRateTime += Singleton<TimeManager>.I.DeltaTime3D; // 加速度に時間制限がある
		// Speed = rate * time since the pause ended. With the defaults (0.5 and 10), speed is 2
		// after 4 seconds and reaches the cap after 20.
		Speed = m_SpeedRate * m_SpeedRateTime;
		if (Speed > m_MaxSpeed) {
			Speed = m_MaxSpeed;
		}
	}

	protected override void OnDestroy()
	{
		hitData = null;
		base.OnDestroy();
	}

	public override void	SetupBulletController(StageObject shooter, float speed, int nowAttackValue, AttackTable.HitData hitData, float distanceDamageRate = 0, float choiceRadius = 10)
	{
		base.SetupBulletController(shooter,speed,nowAttackValue,hitData,distanceDamageRate,choiceRadius);
		this.hitData = hitData;
	}

	public override void	Setup( GlobalDataManager.ProjectileWeapon weaponData, Transform startTransform )
	{
		if(this.hitData != null)
		{
			if (this.hitData.Num0 > 0) {
				// Values are in tenths, so Num0 15 gives a 1.5 second pause. Zero or negative
				// values keep the defaults.
				m_PauseTime = this.hitData.Num0 / 10.0f;
			}
			if (this.hitData.Num1 > 0) {
				m_SpeedRate = this.hitData.Num1 / 10.0f;
			}
			if (this.hitData.Num2 > 0) {
				m_MaxSpeed = this.hitData.Num2 / 10.0f;
			}
		}

		base.Setup( weaponData, startTransform );
	}
		
	private EffectController	CreateEffectProc( int effectId )
	{
		EffectController	effectController = Singleton<EffectManager>.I.Create( effectId );
		if( effectController == null ) {
			return null;
		}

		// The effect is placed at the bullet's local position when it is removed.
		effectController.LocalPosition = this.gameObject.transform.localPosition;
		effectController.IsAutoDestroy = true ;	// １過性で終わるから

		return effectController;
	}

	protected override bool IsHitLayerMonsterBullet(int layerId)
	{
		// For a monster's bullet, only these four layers count as hit targets.
		return layerId == LayerMask.NameToLayer("Player") ||
				layerId == LayerMask.NameToLayer("StageObject") ||
				layerId == LayerMask.NameToLayer("Friend") ||
				layerId == LayerMask.NameToLayer("StageAction");
	}

	protected override void OnHit( Collider colliHitOther )
	{
		PauseBulletHit( colliHitOther );		
	}
		
	private void	PauseBulletHit( Collider colliHitOther )
	{
		this.hitCount ++ ;
		if( this.IsBurstCheck( colliHitOther ) == true ) {
			Burst( colliHitOther );
			return ;
		}
		if( IsHitEnd() == true ) {
			RemoveBullet(0f);
		}
	}

	private bool	IsBurstCheck( Collider colliHitOther )
	{
		if( colliHitOther == null ) return( false );
		if( colliHitOther.gameObject.layer == LayerMask.NameToLayer("StageAction") ) { return false ; }

		// プレイヤーが防御しているか確認
		Player player = colliHitOther.gameObject.GetComponent<Player>();
		if( player != null )
		{
			// 防御しているなら破裂はしない
			if( player.isShielding == true )
			{
				return false;
			}
		}

		return( this.IsBurst() );
	}

	// 削除
    public override void RemoveBullet(float t = 0.0f) {
		//爆発中なら処理しない
		if( isBursted == true ) {
			base.RemoveBullet(t);
			return;
		}
		// Update stops only when the effect was actually created. If creation fails, the bullet
		// keeps moving until the base removal takes it.
		if( CreateEffectProc(hitData.rateHitEffect) != null ) {
			m_Stop = true;
		}
		base.RemoveBullet(t);
	}
}
