/*
 * Styles one talk-list row from its item's status and title, and passes button clicks to the
 * callback given to Open.
 */
using System;
using UnityEngine;

public class UI_MuseumStoryViewerTalkListItem : MonoBehaviour
{
	public UISprite SpriteQuestBG;
	public UISprite SpriteQuestBar;
	public UISprite SpriteQuestLockBuy;
	public UILabel LabelQuestHeader;
	public UILabel LabelQuestTitle;
	private Action m_OnButton;

	public void Open(MuseumStoryViewerTalkListModel.Item item_param, Action onButton)
	{
		this.m_OnButton = onButton;
		// Hidden by default; only status 1 shows the buy lock icon.
		this.SpriteQuestLockBuy.gameObject.SetActive(false);

		// Status 3 and other values match no case, so sprites and colors keep their current
		// values; 0 greys both labels, while 1 and 2 color only the header.
		switch(item_param.status)
		{
		case 0: // ロック
			this.SpriteQuestBG.spriteName = "pl_nstory_gray";
			this.SpriteQuestBar.spriteName = "bar_nstory_gray";
			this.LabelQuestHeader.color = new Color(0.24313726f, 0.24313726f, 0.24313726f);
			this.LabelQuestTitle.color = new Color(0.24313726f, 0.24313726f, 0.24313726f);
			break;
		case 1: // 購入可能
			this.SpriteQuestBG.spriteName = "pl_nstory_yellow";
			this.SpriteQuestBar.spriteName = "bar_nstory_yellow";
			this.LabelQuestHeader.color = new Color(0.8862745f, 0.5019608f, 0.1254902f);
			this.SpriteQuestLockBuy.gameObject.SetActive(true);
			break;
		case 2: // 見れる
			this.SpriteQuestBG.spriteName = "pl_nstory_yellow";
			this.SpriteQuestBar.spriteName = "bar_nstory_yellow";
			this.LabelQuestHeader.color = new Color(0.8862745f, 0.5019608f, 0.1254902f);
			break;
		}
		// Empty titles hide the title label instead of showing blank text.
		if(string.IsNullOrEmpty(item_param.talkEventNameTitle) == true)
		{
			this.LabelQuestTitle.gameObject.SetActive(false);
		}
		else
		{
			this.LabelQuestTitle.gameObject.SetActive(true);
			this.LabelQuestTitle.text = item_param.talkEventNameTitle;
		}
	}

	private void OnButton(GameObject buttonObj)
	{
		// A click before Open has set a callback does nothing.
		if(this.m_OnButton != null)
		{
			this.m_OnButton();
		}
	}
}
