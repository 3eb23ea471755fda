/// <summary>
/// Shadow-clone stand status that sets its own status id after the base setup and adds a
/// ShadowCloneLongAtkStand component to the owner through CreateStand.
/// </summary>
public class CharacterStatusShadowCloneLongAtkStand : CharacterStatusShadowCloneStand
{
	public CharacterStatusShadowCloneLongAtkStand()
	{
	}

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		base.Setup (owner, hit);
		statusId = (int)Refer.Status.ShadowCloneLongAtkStand;
	}

	protected override ShadowCloneStand CreateStand()
	{
		return owner.gameObject.AddComponent< ShadowCloneLongAtkStand >();
	}
} // class CharacterStatusShadowCloneLongAtkStand
