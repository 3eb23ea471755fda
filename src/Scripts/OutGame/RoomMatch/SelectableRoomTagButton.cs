/*
 * Shows a room tag as a selectable button whose background sprite switches with the selection
 * state.
 */
using UnityEngine;

namespace CoopPortal
{
	public class SelectableRoomTagButton : SelectableButton
	{
		private const string SelectSprite = "btn_normal3";

		private const string NonselectSprite = "btn_normal";

		[SerializeField]
		private RoomTag m_RoomTag;

		[SerializeField]
		private UISprite m_BGSprite;

		[SerializeField]
		private UILabel m_TagName;

		public RoomTag RoomTag
		{
			get
			{
				return this.m_RoomTag;
			}
		}

		private void SetTagName()
		{
			if (this.m_TagName != null)
			{
				this.m_TagName.text = RoomQuestInfo.Tag.GetTagName(this.m_RoomTag);
			}
		}

		public override void SetSelect(bool isSelect)
		{
			base.SetSelect(isSelect);
			// Reads IsSelect back after the base call, so the sprite follows the mark; this also
			// runs from the base Awake.
			this.m_BGSprite.spriteName = ((!base.IsSelect) ? NonselectSprite : SelectSprite);
		}
	}
}
