/// <summary>
/// 遠隔体響バリア状態.
/// </summary>
public class CharacterStatusDamageBarrierLongRange : CharacterStatusDamageBarrierBase
{
	/// <summary>
	/// スーパーアーマー取得.
	/// </summary>
	public override bool IsSuperArmor
    {
        get { return false; }
    }

    /// <summary>
    /// ステータス設定.
    /// </summary>
    /// <param name="owner">対象キャラ.</param>
    /// <param name="hit">被ダメージ情報.</param>
    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        int timer = 1493;
        // num2 replaces the default timer only when positive.
        if (hit.num2 > 0) timer = hit.num2;

        base.Setup(owner, hit, timer);

		this.EffectID = Refer.Status.DamageBarrierLongRange;
    }

	/// <summary>
	/// ダメージを受けた時の処理.
	/// </summary>
	/// <param name="damage">ダメージ情報.</param>
	/// <returns>ダメージ無効フラグ - 2でダメージ無効.</returns>
	public override int OnDamage(DamageData damage)
	{
		// NULLチェック
		if (damage != null)
		{
			// Bow and long-range hits are nullified. Projectiles are nullified unless a
			// PlacementObject fired them.
			if (damage.IsBow || damage.IsLongRange)
				return 2;
			else if (damage.IsProjectileWeapon)
			{
				// 設備遠隔攻撃
				PlacementObject po = damage.Attacker as PlacementObject;
				if (po == null)
					return 2;
			}
		}

		// All other damage returns 0 without calling the base handler.
		return 0;
    }

	/// <summary>
	/// ノックバック発生時の通知.
	/// </summary>
	public override void OnKnockBack()
	{
		// Any knockback ends the barrier.
		this.End ();
	}
}
