/*
 * Handles load-list events during the load phase: confirm, close or rename.
 */
namespace EquipmentSet
{
	public class LoadController : ControllerBase
	{
		public override void Raise(IViewEvent ev)
		{
			// Only acts in the LOAD phase, so list events from other phases are ignored.
			if (this.Man.GetWork().currentPhase != WorkModel.Phase.LOAD)
			{
				return;
			}
			this.SafeRaiseViewEvent<SetListViewEvent>(ev, new System.Action<SetListViewEvent>(this.HandleSetListViewEvent));
		}

		private void HandleSetListViewEvent(SetListViewEvent ev)
		{
			switch (ev.eventType)
			{
			case SetListViewEvent.EventType.OK:
				// The confirm controller must exist before the confirm view opens so that its OK
				// event has a receiver.
				this.Man.CreateOrGetController<LoadConfirmController>();
				this.Man.GetWork().LoadConfirm(ev.index);
				break;
			case SetListViewEvent.EventType.CLOSE:
				this.Man.GetWork().EndFlow();
				break;
			case SetListViewEvent.EventType.EDIT_NAME:
				this.Man.GetWork().setDataList[ev.index].RequestRenameSet(ev.text);
				break;
			}
		}
	}
}
