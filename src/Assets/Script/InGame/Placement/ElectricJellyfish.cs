// ----------------------------------------------
// @file 電気クラゲ
// @date 2014/04/30
// @note
// 湖沼地方でのみ出現する配置型オブジェクト。
// 容赦なく攻撃判定もあり
// フレンドリーファイアに注意
// ----------------------------------------------

using UnityEngine;


/// <summary>
/// 電気クラゲ
/// </summary>
public class ElectricJellyfish : PlacementObject
{

	/// <summary>
	/// 攻撃当たり判定
	/// </summary>
	public AttackCollision attackCollision;

	/// <summary>
	/// 攻撃衝突球
	/// </summary>
	public SphereCollider attackSphere;


	protected override void Start()
	{
		base.Start();

		// Turns the Attack child's sphere into a standing hit area with infinite duration and the
		// attack value from generate data.
		var attack = SearchTransform("Attack", false);
		attackSphere = attack.GetComponent<SphereCollider>();
		attackCollision = attack.gameObject.AddComponent<AttackCollision>();

		// Keeps the body collider and the attack sphere from colliding with each other.
		Physics.IgnoreCollision(collider   , attackSphere);

		attackCollision.SetCollisionData(
			float.PositiveInfinity, //takingTime
			attackSphere.center,    //center
			attackSphere.radius,    //radius
			GetAttackValueFromGenerateData(100),//attack
			100	//hit_id persistent
		);

		attackCollision.SetupAttacker(this);
		attackCollision.attack.IsSurehit = true;
		attackCollision.hit = AttackTable.Datas[20019000].hitDatas[0];

		// With 1 HP and OnHitAttack calling Death, any attack that hits it kills it, whatever the
		// damage.
		Hp = MaxHp = 1;
	}

	public override void OnHitAttack(StageObject other, DamageData damage)
	{
		Death();
	}
}
