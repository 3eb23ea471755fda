/// <summary>
/// Funnel buff that ends early when, with time left, the owner is knocked down. It takes the normal
/// finish path, so finish effects play before the status is destroyed.
/// </summary>
public class CharacterStatusShadowCloneFunnelDownClear : CharacterStatusShadowCloneFunnel
{
	#region Constructor
	public CharacterStatusShadowCloneFunnelDownClear()
	{
	}
	#endregion // Constructor

	#region Override CharacterStatusShadowCloneFunnel
	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		base.Setup(owner, hit);

		statusId = (int)Refer.Status.ShadowCloneFunnelDownClear;
	}

	protected override void Update()
	{
		base.Update();
		if (0.0f < timer && owner != null && owner.IsKnockDownState() == true )
		{
			OnEffectFinished();
		}
	}

	#endregion // Override CharacterStatusShadowCloneFunnel
} // class CharacterStatusShadowCloneFunnelDownClear
