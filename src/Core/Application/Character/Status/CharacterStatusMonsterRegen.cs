/// <summary>
/// Heals a monster over time with the stored HealData on each slip tick. In co-op only the room
/// owner applies the heal. The status ends once the monster dies, becomes untargetable or loses an
/// enabled controller. num2 picks the effect, else a default id.
/// </summary>
public class CharacterStatusMonsterRegen : CharacterStatusRegen
{
	public void Setup(Character owner, HealData healData, AttackTable.HitData hit)
	{
		int statusEffectId = ((hit.num2 > 0) ? hit.num2 : 463);
		base.Setup(owner, hit, statusEffectId);
		statusId = (int)Refer.Status.MonsterRegen;
		heal = healData;
	}

	protected override void Update()
	{
		base.Update();
		if (owner.Hp <= 0 || !owner.IsTargetable || owner.controller == null || !base.owner.controller.enabled)
		{
			End();
		}
	}

	protected override void OnSlipAction()
	{
		bool canHeal = true;
		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop)
		{
			canHeal = Singleton<CoopManager>.I.IsRoomOwner();
		}
		if (owner.Hp > 0 && canHeal)
		{
			owner.Heal(heal);
		}
	}
}
