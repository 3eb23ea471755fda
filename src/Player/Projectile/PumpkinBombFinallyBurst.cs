using UnityEngine;

/// <summary>
/// かぼちゃ爆発ボムの最後で大爆発するボム
/// </summary>
public class PumpkinBombFinallyBurst : PumpkinBomb
{
	/// <summary>
	/// 当たり判定は消す
	/// </summary>
	protected override void UpdateEnableHit() {}

	/// <summary>
	/// 衝突による判定は行わない
	/// </summary>
	protected override bool IsValidCollision( Collider collider )
	{
		return false;
	}

	/// <summary>
	/// 爆発処理
	/// </summary>
	public override void Burst()
	{
		// 爆発したら当たり判定を有効に
		collider.enabled = true;

		// The collider is enabled only here, because UpdateEnableHit is empty and never turns it
		// on.
		base.Burst();
	}

	/// <summary>
	/// 最大設置数をヒット回数で上書き
	/// </summary>
	protected override bool OverridePlacementMax()
	{
		// eto takes the weapon's hitCount in place of any table value.
		eto = weaponData.hitCount;
		return true;
	}
}
