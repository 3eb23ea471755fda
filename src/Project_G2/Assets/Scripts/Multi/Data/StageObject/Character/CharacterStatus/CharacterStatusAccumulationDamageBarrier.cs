/*
 * A status effect that cancels every incoming hit while adding its base and element damage to a
 * running total. It ends once that total reaches the limit taken from hit.num0. After each hit it
 * recolors the owner by the fraction still left, and it removes that color when destroyed.
 */
using UnityEngine;

/// <summary>
/// 蓄積型ダメージ結界. 受けたダメージを打ち消して溜め、溜まった量が上限(DamageLimit)に達すると壊れる.
/// 残りの割合で色が 緑 → 黄 → 赤 と変わる.
/// hit.num0: 上限のダメージ量
/// </summary>
public class CharacterStatusAccumulationDamageBarrier : CharacterStatusDamageBarrierBase
{
	/// <summary>残りの割合による色</summary>
	protected enum EffectColor
	{
		Green,
		Yellow,
		Red,
		Max,
	}

	/// <summary>残りがこの割合以上なら緑</summary>
	public const float GreenRate = 0.5f;
	/// <summary>残りがこの割合以上なら黄（未満は赤）</summary>
	public const float YellowRate = 0.2f;

	/// <summary>溜まったダメージ</summary>
	protected int Damage = 0;
	/// <summary>壊れるダメージ量</summary>
	protected int DamageLimit = 1;
	/// <summary>いま出している結界エフェクト</summary>
	protected int esn = -1;

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		base.Setup(owner, hit);
		EffectID = Refer.Status.AccumulationDamageBarrier;
		Damage = 0;
		// The limit is clamped to at least 1, so the ratio in ChangeMaterialColor never divides by
		// zero.
		DamageLimit = Mathf.Max(1, hit.num0);
		esn = -1;
		ChangeMaterialColor();
	}

	/// <summary>ダメージを打ち消して溜める</summary>
	public override int OnDamage(DamageData damage)
	{
		if (damage != null) {
			Damage += damage.DamageValue + damage.ElementDamageValue;
			ChangeMaterialColor();
			if (Damage >= DamageLimit) {
				End();
			}
		}
		return (int)DamageState.CancelDamage;
	}

	/// <summary>残りの割合の色を持ち主に付ける</summary>
	protected void ChangeMaterialColor()
	{
		if (owner == null) {
			return;
		}
		// Example: a limit of 100 with 60 stored gives 0.4, which is below 0.5 but at least 0.2,
		// so the color is yellow.
		float rate = 1f - ((float)Damage / (float)DamageLimit);
		Color color = (rate >= GreenRate) ? Color.green : (rate >= YellowRate) ? Color.yellow : Color.red;
		owner.SetStatusColor(this, color);
	}

	protected override void OnDestroy()
	{
		if (owner != null) {
			owner.RemoveStatusColor(this);
		}
		base.OnDestroy();
	}
}
