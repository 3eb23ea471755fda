/*
 * Load-confirmation screen that shows the current set beside the set to be loaded. Initialize must
 * run first because it creates both SetContentsView instances; the after side alone shows its
 * name, and name editing is off on both sides. RefreshView fills both sides, stores the target
 * slot and picks the prompt text. Show refreshes textures after the base show. Buttons cancel,
 * confirm with the stored slot, or switch both sides' display mode together.
 */
using System;
using UnityEngine;

namespace EquipmentSet
{
	public class LoadConfirmView : ViewBase
	{
		[SerializeField]
		private Transform m_currentSetParent;

		[SerializeField]
		private Transform m_afterSetParent;

		[SerializeField]
		private UILabel m_labelResult;

		private SetContentsView m_currentView;

		private SetContentsView m_afterView;

		private int m_slotNo;

		public void Initialize(SetDataModel current, SetDataModel after)
		{
			this.m_currentView = SetContentsView.Create(this.m_currentSetParent);
			this.m_currentView.Initialize(current, false);
			this.m_currentView.SetCoordinator(base.Coordinator);
			this.m_currentView.SetEquipmentStatus(SetContentsView.EquipmentStatus.CURRENT);
			this.m_currentView.SetNameEditEnabled(false);
			this.m_currentView.SetNameVisible(false);
			this.m_afterView = SetContentsView.Create(this.m_afterSetParent);
			this.m_afterView.Initialize(after, false);
			this.m_afterView.SetCoordinator(base.Coordinator);
			this.m_afterView.SetEquipmentStatus(SetContentsView.EquipmentStatus.AFTER);
			this.m_afterView.SetNameEditEnabled(false);
			this.m_afterView.SetNameVisible(true);
		}

		public void RefreshView(SetDataModel current, SetDataModel after, bool hasWeaponDefference)
		{
			this.m_currentView.RefreshViews(current);
			this.m_afterView.RefreshViews(after);
			// Remembered so the OK event can name the slot to load.
			this.m_slotNo = after.SlotNo;
			// A different warning replaces the plain confirm prompt when the loaded set changes
			// the weapon.
			this.m_labelResult.text = Singleton<MessageManager>.I.GetMessage(hasWeaponDefference ? Message.Common_msg.EQUIP_SET_LOAD_WEAPON_DIFFERENCE : Message.Common_msg.EQUIP_SET_LOAD_CONFIRM);
		}

		public override void Show(bool isProceed)
		{
			base.Show(isProceed);
			this.m_currentView.RefreshTextures();
			this.m_afterView.RefreshTextures();
		}

		protected override ViewBase.ButtonEvent[] GetButtonEvents()
		{
			return new ViewBase.ButtonEvent[]
			{
				new ViewBase.ButtonEvent
				{
					name = "ButtonCancel",
					action = new Action(this.Back)
				},
				new ViewBase.ButtonEvent
				{
					name = "ButtonOK",
					action = new Action(this.HandleButtonOK)
				},
				new ViewBase.ButtonEvent
				{
					name = "ButtonChangeView",
					action = new Action(this.HandleButtonChangeView)
				}
			};
		}

		private void HandleButtonOK()
		{
			// eventType is left unset and defaults to OK, the enum's first value, which is the
			// only type LoadConfirmController acts on.
			LoadConfirmViewEvent loadConfirmViewEvent = new LoadConfirmViewEvent();
			loadConfirmViewEvent.slotNo = this.m_slotNo;
			this.Raise(loadConfirmViewEvent);
		}

		private void HandleButtonChangeView()
		{
			this.m_currentView.ChangeView();
			this.m_afterView.ChangeView();
		}
	}
}
