/*
 * A placed floor hazard that damages characters standing on it. SetupQuestData records the attack
 * id from the spawn data, and Start then builds an AttackCollision on the object's own BoxCollider
 * from that id, so SetupQuestData has to run first. The base class's per-frame Attack loop calls
 * the IsAffectTarget and Affect overrides here, which skip flying characters and apply damage
 * through that collision.
 */
using UnityEngine;

public class AffectingFloor : AffectingObject
{
	public BoxCollider			boxCollider;
	public AttackCollision		attackCollision;
	protected int				atkId;

	//==============================================
	protected override void Start()
	{
		base.Start();

		//攻撃判定設定
		SetAttackCollision();
	}

	//----------------------------------------------
	/*!
	 * @brief	攻撃判定設定
	 */
	//----------------------------------------------
	private void SetAttackCollision()
	{
		// Without an AttackTable entry for atkId, no AttackCollision is added and attackCollision
		// stays null.
		if( !AttackTable.Datas.ContainsKey( atkId ) ){
			return;
		}
			
		boxCollider = this.gameObject.GetComponent<BoxCollider>();
		attackCollision = this.gameObject.AddComponent<AttackCollision>();
		
		// スポーンした際の元素値補正値を加味
		int value = GetAttackValueFromGenerateData( 100 );
		// The collision copies the box's center and size and has an infinite duration, so the hit
		// area matches the collider for the object's whole life.
		attackCollision.SetCollisionData( float.PositiveInfinity, boxCollider.center, boxCollider.size, value, 100 );
		attackCollision.SetupAttacker( this ); //< 発生オブジェクトが攻撃者（ダメージを与えた人）になる。
		attackCollision.attack.IsSurehit = true;
		attackCollision.hit = AttackTable.Datas[ atkId ].hitDatas[0];
	}

	//----------------------------------------------
	/*!
	 * @brief		クエストデータの引き渡し
	 * @param[in]	data	設置オブジェクトデータ
	 */
	//----------------------------------------------
	public override void SetupQuestData( InGameManager.PlacementObject data )
	{
		base.SetupQuestData( data );

        InGameManager.PlacementObject pdata = this.baseData as InGameManager.PlacementObject;
        
		// ID設定
		if( pdata == null){return;}
		if ( pdata.generateData == null ) {return;}
		
		//AttackIDの取得
		if( pdata.generateData.atkId <= 0 ){
			return;
		}
		atkId = pdata.generateData.atkId;

	}
	
	//----------------------------------------------
	/*!
	 * @brief		攻撃対象か判定
	 * @param[in]	tParam	参照するTargetParamデータ
	 */
	//----------------------------------------------
	protected override bool IsAffectTarget( TargetParam tParam )
	{
		if( tParam == null ){return false;}
		
		var c = tParam.chara;
		// Besides the base class's checks, flying characters are also excluded, in line with
		// IsDisableFlying returning true.
		if( c.IsNoDamage ){return false;}
		if( c.IsSkillPlaying ){return false;}
		// 浮いてる時は当たらない
		if( c.IsFlying() ){return false;}
		// 死亡時は当たらない
		if( c.IsDead() ){return false;}
		
		return true;
	}

	//----------------------------------------------
	/*!
	 * @brief		攻撃当たり判定処理
	 * @param[in]	tParam	参照するTargetParamデータ
	 */
	//----------------------------------------------
	protected override void Affect( TargetParam tParam )
	{
		if( tParam == null ){return;}
		
		//ダメージ判定処理の実行
		tParam.chara.BeHurt( tParam.chara.GetWeakPointTransform().gameObject, attackCollision );
	}
	
	//----------------------------------------------
	/*!
	 * @brief		浮遊行動無効設定
	 */
	//----------------------------------------------
	public override bool IsDisableFlying(){
		return true;
	}

}
