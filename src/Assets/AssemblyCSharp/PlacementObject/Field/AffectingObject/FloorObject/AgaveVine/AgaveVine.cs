/*
 * A short-lived damaging vine: Start adds an AttackCollision to the first BoxCollider under it,
 * sized to that box, sure-hit and without expiry, crediting damage to Owner with HitData, so both
 * properties must be set before Start runs. It then plays its arm animation and spawn effect, and
 * Update destroys the object through StageManager as soon as that animation stops playing.
 */
using UnityEngine;

public class AgaveVine : PlacementObject
{
	public Character				Owner{ get; set; }
	public AttackTable.HitData		HitData{ get; set; }

	private BoxCollider				boxCollider;
	private AttackCollision			attackCollision;

	public AgaveVine(){}

	//============================================================
	// MonoBehaviourMethod
	//============================================================
	protected override void Start()
	{
		base.Start();

		//当たり判定
		boxCollider = myTransform.GetComponentInChildren< BoxCollider >();
		attackCollision = boxCollider.gameObject.AddComponent< AttackCollision >();

		//スポーンした際の元素値補正値を加味
		int value = GetAttackValueFromGenerateData(100);
		attackCollision.SetCollisionData( float.PositiveInfinity, boxCollider.center, boxCollider.size, value, 100 );

		//発行オブジェクトが攻撃者（ダメージを与えた人）になる。
		attackCollision.SetupAttacker( Owner );
		attackCollision.attack.IsSurehit = true;
		attackCollision.hit = HitData;

		//アニメーション再生
		animation.Play( "anm_11002202_arm" );
		
		//エフェクト
		EffectManager.I.Create( EffectManager.Effect.SpawnAgaveVine, myTransform );
	}

	//----------------------------------------------
	/*!
	* @brief		Update
	*/
	//----------------------------------------------
	protected override void Update()
	{
		base.Update();

		if( !animation.isPlaying ){

			//破棄
			StageManager.I.DestroyObject( this );
		}
	}

}
