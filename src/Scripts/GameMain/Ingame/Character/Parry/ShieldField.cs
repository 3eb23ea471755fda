/// @file ShieldField.cs
/// @brief
/// スターフォースドライブ　アルフォードが使用
/// シールドフィールドを展開する。
using UnityEngine;

public class ShieldField : SpecialAction
{
	protected Player.ShieldLevel m_shieldLevel;

	public ShieldField() {

	}

	public void SetShieldLevel(Player.ShieldLevel lv) 
	{
		m_shieldLevel = lv;
	}

	public override int GetID()
	{
		return (int)Refer.SpecialActionType.ShieldField;
	}

	public override void Setup(Player player)
	{
		base.Setup(player);

		// SetShieldLevel must be called before Setup, since both the existing-field check and the
		// new guard field use m_shieldLevel.
		SetShieldField(player);
	}

	private void SetShieldField(Player player)
	{

		var ed = player.GetExtendData();
		int idx = ed.GetSpecialAttackIdx((int)GetID());

		// すでにシールドフィールドがあれば、展開しない
		if (player.GetGuardFieldData(m_shieldLevel) != null) return;

		PassiveSkill.GuardField guardField = new PassiveSkill.GuardField();
		// num is stored in hundredths, e.g. 250 gives radius 2.5. The two effect ids are taken
		// from the chargeTime and chargeAtkBoost columns at the same index.
		guardField.rad = ed.attack.num[idx] / 100f;
		guardField.shieldEffectId = (int)ed.attack.chargeTime[idx];
		guardField.shieldFieldEffectId = (int)ed.attack.chargeAtkBoost[idx];
		player.SetupGuardField(guardField, m_shieldLevel);
	}

}
