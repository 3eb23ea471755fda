using UnityEngine;

/// <summary>
/// 教団(呪言)
/// </summary>
public class Monster_2162 : BossMonster {
	/// <summary>
	/// 初期化
	/// </summary>
	protected override void Start()
	{
		base.Start();

		IsGravity = false;          // 重力は無効
		IsNonTarget = true;         // ターゲットにならない
		SetTargetable(false);       // ノンターゲットにする
		SetHitMode(false);          // 攻撃の当たり判定の無効
	}

	/// <summary>
	/// ダメージを受けれるかの確認
	/// </summary>
	/// <param name="hitObj">攻撃を当ててきたGameObject</param>
	/// <param name="ac">攻撃データ</param>
	/// <returns>ダメージを受けれる場合はtrue: ダメージを受けれない場合はfalse</returns>
	protected override bool IsDamageableState(GameObject hitObj, AttackCollision ac)
	{
		// Always false, so this monster never takes damage, whatever its hit mode or targetable
		// state.
		return false;
	}

	/// <summary>
	/// 複数のキャラクターをLockOn出来るかを判定するか
	/// </summary>
	/// <param name="owner">LockOn実行者</param>
	/// <returns>可能ならTrue</returns>
	public override bool IsEnableMultiLockOn(Character owner)
	{
		return false;
	}
}
