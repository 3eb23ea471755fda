/*
 * Routes main-view and ex-board icon events to the manager.
 */
namespace EquipmentSet
{
	public class MainController : ControllerBase
	{
		public override void Raise(IViewEvent ev)
		{
			// Both calls run, but each handler fires only for its own event type.
			this.SafeRaiseViewEvent<MainViewEvent>(ev, new System.Action<MainViewEvent>(this.HandleMainViewEvent));
			this.SafeRaiseViewEvent<ExBoardIconComponentEvent>(ev, new System.Action<ExBoardIconComponentEvent>(this.HandleExBoardIconComponentEvent));
		}

		private void HandleMainViewEvent(MainViewEvent ev)
		{
			MainViewEvent.EventType eventType = ev.eventType;
			switch (eventType)
			{
			case MainViewEvent.EventType.LOAD_SET:
				// The flow's controller is registered before the flow starts so it can receive the
				// list view's events.
				this.Man.CreateOrGetController<LoadController>();
				this.Man.GetWork().StartLoadFlow();
				break;
			case MainViewEvent.EventType.SAVE_SET:
				this.Man.CreateOrGetController<SaveController>();
				this.Man.GetWork().StartSaveFlow();
				break;
			case MainViewEvent.EventType.WEAPON:
				this.Man.OpenWeaponChange();
				break;
			case MainViewEvent.EventType.ACCESSORY:
				this.Man.OpenAccessoryChange(ev.miscNum);
				break;
			}
		}

		private void HandleExBoardIconComponentEvent(ExBoardIconComponentEvent ev)
		{
			// Pressing a locked slot shows a notice in co-op; otherwise it asks to release the
			// board and then rebuilds the current set.
			if (!ev.isOpen)
			{
				if (Singleton<CoopManager>.I.IsCoop)
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EX_BOARD_NO_OPEN), null, false);
				}
				else
				{
					this.Man.ReleaseExBoard(new System.Action(this.Man.GetWork().RebuildCurrentSet));
				}
				return;
			}
			this.Man.OpenExBoard(ev.slotNo);
		}
	}
}
