/*
 * Handles load confirmation by loading the chosen slot, then ending the flow.
 */
namespace EquipmentSet
{
	public class LoadConfirmController : ControllerBase
	{
		public override void Raise(IViewEvent ev)
		{
			this.SafeRaiseViewEvent<LoadConfirmViewEvent>(ev, new System.Action<LoadConfirmViewEvent>(this.HandleLoadConfirmViewEvent));
		}

		private void HandleLoadConfirmViewEvent(LoadConfirmViewEvent ev)
		{
			LoadConfirmViewEvent.EventType eventType = ev.eventType;
			if (eventType != LoadConfirmViewEvent.EventType.OK)
			{
				return;
			}
			this.Man.GetWork().RequestLoadEquipmentSet(ev.slotNo, new System.Action<UnitModel.Param>(this.OnCompleteRequestLoadEquipmentSet));
		}

		private void OnCompleteRequestLoadEquipmentSet(UnitModel.Param unit)
		{
			// The manager takes the loaded unit before EndFlow closes the flow.
			this.Man.OnEquipmentSetLoaded(unit);
			this.Man.GetWork().EndFlow();
		}
	}
}
