/*
 * Carries one StatusType value, fixed at construction, to model event receivers under
 * ModelEventId.InvokeMatchEvent.
 */
namespace CoopPortal
{
	public class InvokeMatchEvent : ModelEventBase
	{
		public enum StatusType
		{
			Invoke,
			HasUnprepared,
			Restricted,
			HasRestrictedMember,
		}
		
		public InvokeMatchEvent( StatusType status )
		{
			this.Status = status;
		}
		
		public override ModelEventId GetEventId()
		{
			return ModelEventId.InvokeMatchEvent;
		}
		
		public StatusType Status{ get; private set; }
	}
}
