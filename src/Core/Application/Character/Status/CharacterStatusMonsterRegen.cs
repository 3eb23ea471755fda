public class CharacterStatusMonsterRegen : CharacterStatusRegen
{
	public void Setup(Character owner, HealData healData, AttackTable.HitData hit)
	{
		int num = ((hit.num2 > 0) ? hit.num2 : 463);
		base.Setup(owner, hit, num);
		statusId = 172;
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
		bool flag = true;
		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop)
		{
			flag = Singleton<CoopManager>.I.IsRoomOwner();
		}
		if (owner.Hp > 0 && flag)
		{
			owner.Heal(heal);
		}
	}
}
