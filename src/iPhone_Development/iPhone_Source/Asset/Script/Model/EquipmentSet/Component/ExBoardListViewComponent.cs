/*
 * One row of the ex-board list. Its icon is always drawn as open and its button is disabled, so
 * the row is display-only. The skill name shows only for the origin board.
 */
using UnityEngine;

namespace EquipmentSet
{
	public class ExBoardListViewComponent : ViewBase
	{
		[SerializeField]
		private ExBoardIconComponent m_exBoardIcon;

		[SerializeField]
		private UILabel m_labelSkillName;

		public static ExBoardListViewComponent Create(Transform parent)
		{
			return UI_Util.CreateUI<ExBoardListViewComponent>(parent, Defines.GetUIPrefabPath("ExBoardListViewComponent"));
		}

		public void Refresh(ExBoardData data)
		{
			this.m_exBoardIcon.Refresh(true, data.exBoard);
			if (data.isOrigin)
			{
				this.m_labelSkillName.text = ((!data.exBoard.HasSkill) ? Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HUD_NOSKILL) : data.exBoard.fs1Name);
			}
			else
			{
				this.m_labelSkillName.text = string.Empty;
			}
			this.m_exBoardIcon.SetButtonEnabled(false);
		}
	}
}
