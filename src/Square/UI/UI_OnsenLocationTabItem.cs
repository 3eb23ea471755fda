/*
 * List entry for the onsen location tab, showing a chapter number sprite, a title and a
 * clear-status icon, with no selection highlight.
 */
using UnityEngine;
using System;

public class UI_OnsenLocationTabItem : UI_LocationTabItem
{
	[SerializeField]
	private UISprite m_spriteCapter;
	[SerializeField]
	private UISprite m_spriteClearStatus;
	[SerializeField]
	private UILabel m_labelTitle;
	

	private void Awake()
	{
		if (Singleton<UIManager>.IsValid())
		{
			UILabel[] labels = gameObject.GetComponentsInChildren<UILabel>(true);
			foreach (UILabel label in labels)
			{
				label.bitmapFont = Singleton<UIManager>.I.UIMainFont;
			}
		}
	}

	public void Setup(int locationId, int no, string title, Action<int> onSelect)
	{
		// The number is zero-padded to two digits, so 3 becomes "_03"; values above 99 give more
		// digits.
		m_spriteCapter.spriteName = "txt_onsen_chapter_name_" + no.ToString("00");
        m_spriteCapter.MakePixelPerfect();
		m_labelTitle.text = title;
		base.Setup(locationId, onSelect);
	}
	
	/// <summary>
	/// Left empty, so the base class's highlight and graying are never applied.
	/// </summary>
	public override void SetSelected(bool isSelected)
	{
	}

    public override void SetClearStatus(QuestModel.Param.Status status, bool isSubComplete)
    {
        switch (status)
        {
            case QuestModel.Param.Status.ClearedComplete:
                {
                    // The complete icon appears only when all sub-missions are done; otherwise the
                    // plain cleared icon is shown.
                    m_spriteClearStatus.spriteName = isSubComplete ? "icn_complete" : "icn_cleared";
                    m_spriteClearStatus.MakePixelPerfect();
                }
                break;
            case QuestModel.Param.Status.ClearedHalfway:
                {
                    m_spriteClearStatus.spriteName = "icn_cleared_question";
                    m_spriteClearStatus.MakePixelPerfect();
                }
                break;
            default:
                {
                    // Other statuses hide the icon, and the cases above never reactivate it, so a
                    // later status change on the same item leaves it hidden.
                    m_spriteClearStatus.gameObject.SetActive(false);
                }
                break;
        }
    }
}
