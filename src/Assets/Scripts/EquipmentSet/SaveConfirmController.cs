/*
 * On OK it creates the result controller, then asks the work model to save to the event's slot. On
 * EDIT_NAME it renames the current set temporarily.
 */
using UnityEngine;

namespace EquipmentSet
{
	public class SaveConfirmController : ControllerBase
	{
		public override void Raise(IViewEvent ev)
		{
			SafeRaiseViewEvent<SaveConfirmViewEvent>(ev, HandleSaveConfirmViewEvent);
		}

		void HandleSaveConfirmViewEvent(SaveConfirmViewEvent ev)
		{
			switch (ev.eventType)
			{
				case SaveConfirmViewEvent.EventType.OK:
					Man.CreateOrGetController<ResultController>();
					Man.GetWork().RequestSaveEquipmentList(ev.slotNo);
					break;
				case SaveConfirmViewEvent.EventType.EDIT_NAME:
					Man.GetWork().currentSet.RenameSetTemporary(ev.nextName);
					break;
			}
		}
	}
}
