/// <summary>
/// Shadow-clone stand status with its own status id, whose CreateStand adds a ShadowCloneOrbStand
/// component to the owner.
/// </summary>
public class CharacterStatusShadowCloneOrbStand : CharacterStatusShadowCloneStand
{
	public CharacterStatusShadowCloneOrbStand()
	{
	}

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		base.Setup (owner, hit);

		statusId = (int)Refer.Status.ShadowCloneOrbStand;
	}

	protected override ShadowCloneStand CreateStand()
	{
		return owner.gameObject.AddComponent< ShadowCloneOrbStand >();
	}
}
