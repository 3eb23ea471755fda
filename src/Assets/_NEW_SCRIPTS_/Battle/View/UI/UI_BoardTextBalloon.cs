/*
 * Fills a board message balloon from a message entry: the name, the timestamp, the message text
 * after legal-word masking, and an unread badge. Any of these fields left unassigned is skipped.
 * SetupInfoImpl runs last as a hook, so subclasses can override what the common fields show.
 */
using UnityEngine;

public class UI_BoardTextBalloon : MonoBehaviour {

	[SerializeField]
	protected UILabel m_LabelName;

	[SerializeField]
	protected UILabel m_LabelDate;

	[SerializeField]
	protected UISprite m_BadgeImage;

	[SerializeField]
	protected UI_FlexibleTextField m_MessageTextField;

	public void SetupInfo(BoardMessageModel.Param boardMessageModel)
	{
		if (m_LabelName != null)
		{
			m_LabelName.text = boardMessageModel.userInfo.GetMaskedName();
		}
		if (m_LabelDate != null)
		{
			m_LabelDate.text = boardMessageModel.timestamp;
		}
		if (m_MessageTextField != null)
		{
			m_MessageTextField.text = Singleton<GlobalDataManager>.I.MaskLegalWord(boardMessageModel.message);
		}

		// 未読フラグが未読状態であれば、「!」アイコンを表示する
		if (m_BadgeImage != null)
		{
			// Any alreadyRead value except 1 counts as unread, so 0 or 2 both show the badge.
			m_BadgeImage.gameObject.SetActive(boardMessageModel.alreadyRead != 1);
		}

		SetupInfoImpl( boardMessageModel );
	}
	
	virtual protected void SetupInfoImpl(BoardMessageModel.Param boardMessageModel)
	{
	}

	public void Clear()
	{
		m_LabelName.text = string.Empty;
		m_LabelDate.text = string.Empty;
		m_MessageTextField.text = string.Empty;
		m_BadgeImage.gameObject.SetActive(false);
	}
}
