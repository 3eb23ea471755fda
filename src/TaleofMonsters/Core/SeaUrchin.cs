/*
 * Spiked placement that damages on contact and dies from a single hit. Start adds an
 * AttackCollision on the child named Attack, sizes it from that child's sphere collider, makes its
 * hits sure hits using attack record 20020000, and sets health to 1.
 */
using UnityEngine;
using System.Collections.Generic;	// List

/// <summary>
/// ウニ（ボス連動用）
/// </summary>
public class SeaUrchin : PlacementObject	// 置物系なのでPlacementObject
{
	// アタックコリジョン
	public AttackCollision attackCollision = null;
	// 当たり判定用コライダ
	public SphereCollider attackSphere = null;

	// 初期化
	protected override void Start()
	{
		// 親の処理
		base.Start();

		// 当たり判定の設定
		Transform attackObj = SearchTransform("Attack");						// 当たり判定に使用するGameObject取得
		attackSphere = attackObj.GetComponent<SphereCollider>();				// 当たり判定用コライダー取得
		attackCollision = attackObj.gameObject.AddComponent<AttackCollision>();	// コンポーネント追加
		Physics.IgnoreCollision(collider, attackSphere);						// 当たり判定用のコライダー同士は、物理を無視する

		attackCollision.SetCollisionData(Mathf.Infinity, attackSphere.center, attackSphere.radius, GetAttackValueFromGenerateData(100), 100);

		attackCollision.SetupAttacker(this);
		attackCollision.attack.IsSurehit = true;
		attackCollision.hit = AttackTable.Datas[20020000].hitDatas[0];

		// ひとつでも当たったら閉じる、開くはスイッチ利用
		Hp = MaxHp = 1;
	}

   	// 攻撃を受けたとき
	public override void OnHitAttack(StageObject other, DamageData damage)
	{
		// Any hit, whatever its damage, calls Death directly.
		Death();
	}

}
