/// <summary>
/// Auto funnel buff that removes itself through the owner when, with time still left, the owner's
/// current state is an upper or blast damage state. The check runs on each Update.
/// </summary>
public class CharacterStatusShadowCloneFunnelAutoDownClear : CharacterStatusShadowCloneFunnelAuto
{
	public CharacterStatusShadowCloneFunnelAutoDownClear()
	{
	}

	public override void Setup( Character owner, AttackTable.HitData hit )
	{
		base.Setup( owner, hit );

		statusId = (int)Refer.Status.ShadowCloneFunnelAutoDownClear;
	}

	protected override void Update()
	{
		base.Update();

		if( 0.0f < timer && owner.StateContext.CurrentState != null )
		{
			if( owner.StateContext.CurrentState is CharacterStateDamageUpper
				|| owner.StateContext.CurrentState is CharacterStateDamageBlast
			){
				owner.RemoveStatus(Refer.Status.ShadowCloneFunnelAutoDownClear);
			}
		}
	}
} // class CharacterStatusShadowCloneFunnelAutoDownClear
