/*
 * Serves as a damageable decoy for its owner. OnDamage gives the decoy DisplaceDamageRate of each
 * incoming hit, then leaves the rest in the same DamageData for the owner, and marks the owner's
 * part as ignored when IsIgnoreOwnerDamage is set. On death it empties and hides its HP display,
 * clears its icon and calls OnDeath.
 */
using System;
using UnityEngine;

public class ScapeGoatObject : StageObject, IScapeGoat
{
	public override	int		Hp				{ get; set; }
	public override	int		MaxHp			{ get; set; }
	public override	int		TeamID			{ get; set; }

	public 	float			DisplaceDamageRate			{ get; set; }	// ダメージの肩代わり率
	public 	bool			IsIgnoreOwnerDamage			{ get; set; }	// 側の本人へのダメージを無効にするか

	public	Action			OnDeath;

	// 肩代わりダメージを受けた
	public void	OnDamage(DamageData damage)
	{
		// ダメージを記録しておく
		float	physicalDamage	= damage.DamageValue;
		// With rate 0.3 and 100 physical damage, Damage receives 30 and the caller's DamageData
		// ends at 70. At rate 1, Damage receives the full hit and the caller's values end at 0.
		float	elementDamage	= damage.ElementDamageValue;


		// 自身へのダメージは肩代わり率分減らす
		damage.DamageValue			= Util.Ftoi(physicalDamage * DisplaceDamageRate);
		damage.ElementDamageValue	= Util.Ftoi(elementDamage * DisplaceDamageRate);

		// ダメージ処理
		Damage(damage);

		// スケープゴート本人へのダメージを無効にするか
		if(IsIgnoreOwnerDamage == true)
		{
			// This flag is set on the same object that Damage already processed, so it only
			// affects how the owner handles it afterwards.
			damage.IsIgnoreDamage	= true;
		}

		// 肩代わりダメージは肩代わり率分に下げる
		damage.DamageValue			= Util.Ftoi(physicalDamage * (1f - DisplaceDamageRate));
		damage.ElementDamageValue	= Util.Ftoi(elementDamage * (1f - DisplaceDamageRate));
	}

	// 死亡処理
	public override void	Death()
	{
		if(hpBar != null)
		{
			hpBar.fillAmount = 0f;
		}

		// HPバーアイコンを非表示にする
		HideHpBar();

		// アイコンを非表示にする 
		SetupIcon(UI_Life.IconType.None);

		Util.SafeInvoke(OnDeath);
	}
}
