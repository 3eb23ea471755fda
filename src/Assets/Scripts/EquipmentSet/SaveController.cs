/*
 * Handles set-list events only while the work model is in the SAVE phase. OK creates the confirm
 * controller and starts save confirmation for the chosen index; CLOSE ends the flow.
 */
using UnityEngine;

namespace EquipmentSet
{
	public class SaveController : ControllerBase
	{
		public override void Raise(IViewEvent ev)
		{
			if (Man.GetWork().currentPhase != WorkModel.Phase.SAVE) { return; }
			SafeRaiseViewEvent<SetListViewEvent>(ev, HandleSetListViewEvent); 
		}

		void HandleSetListViewEvent(SetListViewEvent ev)
		{
			switch (ev.eventType)
			{
				case SetListViewEvent.EventType.OK:
					Man.CreateOrGetController<SaveConfirmController>();
					Man.GetWork().SaveConfirm(ev.index);
					break;
				case SetListViewEvent.EventType.CLOSE:
					Man.GetWork().EndFlow();
					break;
			}
		}
	}
}
