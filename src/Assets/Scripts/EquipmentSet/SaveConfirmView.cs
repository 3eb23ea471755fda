/*
 * Confirmation screen that places the current set beside the set as it will be after saving, each
 * in its own SetContentsView. Only the after panel allows name editing. Its rename requests arrive
 * through IViewEventObserver and are raised again as SaveConfirmViewEvent. Model events close the
 * name editor after a rename and move on to the result view once the save completes.
 */
using System;
using UnityEngine;

using Message;

namespace EquipmentSet
{
	public class SaveConfirmView : ViewBase, IViewEventObserver
	{
		[SerializeField]
		Transform m_currentSetParent = null;

		[SerializeField]
		Transform m_afterSetParent = null;

		SetContentsView m_currentView;
		SetContentsView m_afterView;

		/// <summary>
		/// Taken from the current set in RefreshCurrentView and sent with OK; it stays 0 until that
		/// call.
		/// </summary>
		int m_slotNo;

		#region IViewEventObserverの実装
		void IViewEventObserver.Raise(IViewEvent ev)
		{
			// Only EDIT_NAME is handled; the entered text is forwarded as nextName.
			var viewEvent = ev as SetContentsViewEvent;
			switch (viewEvent.eventType)
			{
				case SetContentsViewEvent.EventType.EDIT_NAME:
					var confirmViewEvent = new SaveConfirmViewEvent();
					confirmViewEvent.eventType = SaveConfirmViewEvent.EventType.EDIT_NAME;
					confirmViewEvent.nextName = viewEvent.text;
					Raise(confirmViewEvent);
					break;
			}
		}
		#endregion

		public void Initialize(SetDataModel current, SetDataModel after)
		{
			m_currentView = SetContentsView.Create(m_currentSetParent);
			m_currentView.Initialize(current, true);
			m_currentView.SetCoordinator(Coordinator);
			m_currentView.SetEquipmentStatus(SetContentsView.EquipmentStatus.CURRENT);
			m_currentView.SetNameEditEnabled(false);
			m_currentView.SetNameVisible(true);

			m_afterView = SetContentsView.Create(m_afterSetParent);
			m_afterView.Initialize(after, true);
			m_afterView.SetCoordinator(Coordinator);
			m_afterView.SetEquipmentStatus(SetContentsView.EquipmentStatus.AFTER);
			m_afterView.SetNameEditEnabled(true);
			m_afterView.SetNameVisible(true);
			m_afterView.Subscribe(this);
		}

		public void RefreshCurrentView(SetDataModel current)
		{
			m_currentView.RefreshViews(current);
			m_slotNo = current.SlotNo;
		}

		public void RefreshAfterView(SetDataModel after)
		{
			m_afterView.RefreshViews(after);
		}

		public override void Show(bool isProceed)
		{
			base.Show(isProceed);

			m_currentView.RefreshTextures();
			m_afterView.RefreshTextures();
		}

		protected override ButtonEvent[] GetButtonEvents()
		{
			var events = new ButtonEvent[] {
				new ButtonEvent { name = "ButtonCancel", action = Back },
				new ButtonEvent { name = "ButtonOK", action = HandleButtonOK },
				new ButtonEvent { name = "ButtonChangeView", action = HandleButtonChangeView },
			};
			return events;
		}

		void HandleButtonOK()
		{
			SaveConfirmViewEvent ev = new SaveConfirmViewEvent();
			// eventType is left at its default, which is the first enum value, OK.
			ev.slotNo = m_slotNo;
			Raise(ev);
		}

		void HandleButtonChangeView()
		{
			// Both panels advance together, so they keep showing the same content page.
			m_currentView.ChangeView();
			m_afterView.ChangeView();
		}

		public override void HandleModelEvent(ModelEvent ev)
		{
			switch (ev.eventType)
			{
				case ModelEvent.EventType.FINISH_EDIT_NAME:
					// Closes the editor first, then redraws the after panel from the renamed
					// target set.
					m_afterView.CloseEditNameView();
					m_afterView.RefreshViews(ev.targetSet);
					break;
				case ModelEvent.EventType.SAVE_COMPLETE:
					ProceedToResultView(ev.targetSet);
					break;
			}
		}

		void ProceedToResultView(SetDataModel data)
		{
			var view = Coordinator.GetView<ResultView>();
			// The result view is built and initialized once; later saves reuse it without calling
			// Initialize again.
			if (view == null)
			{
				view = Coordinator.CreateUI<ResultView>(Coordinator.GetUIParent());
				view.Initialize(data);
			}
			// Passing false selects the save-complete message.
			view.SetResultLabel(false);
			Coordinator.Next(view);
		}
	}
}
