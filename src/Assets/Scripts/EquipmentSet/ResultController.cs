/*
 * Controller for the result screen: when a ResultViewEvent of type OK arrives, it ends the flow
 * through the work model.
 */
using UnityEngine;

namespace EquipmentSet
{
	public class ResultController : ControllerBase
	{
		public override void Raise(IViewEvent ev)
		{
			SafeRaiseViewEvent<ResultViewEvent>(ev, HandleResultViewEvent);
		}

		void HandleResultViewEvent(ResultViewEvent ev)
		{
			switch (ev.eventType)
			{
				case ResultViewEvent.EventType.OK:
					{
						Man.GetWork().EndFlow();
						break;
					}
			}
		}
	}
}
