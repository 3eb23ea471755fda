using UnityEngine;

/// <summary>
///  パーティSP再生. 一定間隔（hit.Num0 秒）ごとにSPを回復する.
/// </summary>
public class CharacterStatusSpPartyRegen : CharacterStatusSpaceTimeEffectBase
{
	private const int EFFECT_ID = 463;

	private SpHealData spHeal = null;

	public void Setup(Character owner, SpHealData healData, AttackTable.HitData hit, bool partyFlag = false)
	{
		spHeal = healData;
		Setup(owner, hit);

		if (partyFlag == true)
		{
			SetReservePlayer();
		}
	}

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		base.Setup(owner, hit, EFFECT_ID);
		statusId = (int)Refer.Status.PartySPRegen;
	}

	protected override float GetSpaceTime()
	{
		if (hit != null)
		{
			return hit.Num0;
		}
		return base.GetSpaceTime();
	}

	protected override void PlayEffect(int id)
	{
		PlayEffectGround(id);
	}

	protected override void OnSlipAction()
	{
		if (spHeal != null)
		{
			owner.SpHeal(spHeal);
		}
	}

	protected override bool IsDamagedState()
	{
		return true;
	}

	public override bool IsBad()
	{
		return false;
	}

	protected override CharacterStatus SetupReserveStatus(Character character)
	{
		return character.SetupPartySpRegen(spHeal, hit, false);
	}

	public int CalculateSPHealValue()
	{
		if (owner == null || spHeal == null)
		{
			return 0;
		}
		return owner.CalculateSPHealValue(spHeal, hit);
	}
}
