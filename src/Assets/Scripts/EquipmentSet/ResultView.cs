/*
 * Shows a finished set in one embedded SetContentsView, with name editing off and no
 * equipment-status badge. A label states whether a load or a save completed. The view subscribes
 * to the set data so later changes refresh the embedded panel, and its OK button raises a
 * ResultViewEvent.
 */
using UnityEngine;

using Message;

namespace EquipmentSet
{
	public class ResultView : ViewBase, IModelObserver<SetDataModel>
	{
		[SerializeField]
		Transform m_setParent = null;

		[SerializeField]
		UILabel m_labelResult = null;

		SetContentsView m_setView;

		#region IModelObserver<SetDataModel>の実装
		void IModelObserver<SetDataModel>.OnChange(SetDataModel target)
		{
			m_setView.RefreshViews(target);
		}
		#endregion

		public void Initialize(SetDataModel result)
		{
			result.Subscribe(this);

			m_setView = SetContentsView.Create(m_setParent);
			m_setView.Initialize(result, false);
			m_setView.SetCoordinator(Coordinator);
			m_setView.SetNameEditEnabled(false);
			m_setView.SetEquipmentStatus(SetContentsView.EquipmentStatus.NONE);
			m_setView.SetNameVisible(true);

			m_setView.RefreshViews(result);
		}

		public void SetResultLabel(bool isLoad)
		{
			m_labelResult.text = Singleton<MessageManager>.I.GetMessage(isLoad ? Common_msg.EQUIPMENT_SET_WINDOW_COMPLETE_LOAD : Common_msg.EQUIPMENT_SET_WINDOW_COMPLETE_SAVE);
		}

		public override void Show(bool isProceed)
		{
			base.Show(isProceed);

			// Textures are refreshed after the base show, and only for the content page that is
			// active.
			m_setView.RefreshTextures();
		}

		protected override ButtonEvent[] GetButtonEvents()
		{
			var events = new ButtonEvent[] {
				new ButtonEvent { name = "ButtonOK", action = HandleButtonOK },
			};

			return events;
		}

		void HandleButtonOK()
		{
			Raise(new ResultViewEvent { eventType = ResultViewEvent.EventType.OK });
		}
	}
}
