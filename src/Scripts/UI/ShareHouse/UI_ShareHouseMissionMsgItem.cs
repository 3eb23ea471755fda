/*
 * Shows one chat bubble. Setup hides the bubble with zero alpha, moves Send bubbles one screen
 * width to the right, loads the character texture and hides both read markers. Next, one of
 * SetupMessage, SetupStamp or SetupEmotion chooses the content, hides the other two kinds and
 * records the mode. EnableView later makes the bubble opaque and plays that mode's scale
 * animation.
 */
using UnityEngine;

public class UI_ShareHouseMissionMsgItem : MonoBehaviour
{
	public enum Type
	{
		Send,
		Recv,
	}
	public enum Mode
	{
		Message,
		Stamp,
		Emotion,
	}

	[SerializeField] private UI_ShareHouseTextureLoader m_Character;
	[SerializeField] private UILabel m_Message;
	[SerializeField] private UI_ShareHouseTextureLoader m_Stamp;
	[SerializeField] private GameObject m_DuringInputRoot;
	[SerializeField] private UIWidget[] m_AlphaTargetList = new UIWidget[0];
	[SerializeField] private GameObject m_SendEmotionRead = null;
	[SerializeField] private GameObject m_SendStampRead = null;
	[SerializeField] private Transform m_Offset;

	[SerializeField] private UISprite m_EmotionSprite;

	// アニメ
	[SerializeField] private UI_ShareHouseMissionMsgItemAnim m_TextAnim;
	[SerializeField] private UI_ShareHouseMissionMsgItemAnim m_EmotionAnim;

	private Mode m_Mode;

	public void Setup(string charaTexPath, Type type)
	{
		SetAlpha(0f);
		var winsize = UI_Util.GetScreenSize();
		Vector3 offset = new Vector3( winsize.x, 0f, 0f );

		// Only Send bubbles are shifted, by the full screen width in x; Recv bubbles stay where
		// they are.
		switch(type)
		{
		case Type.Send:
			m_Offset.localPosition	+= offset;
			break;
		}

		if (m_DuringInputRoot != null)
		{
			m_DuringInputRoot.SetActive(false);
		}
		m_Character.Setup(charaTexPath, false);

		// Both markers are hidden explicitly because m_Mode has not been set yet.
		SetActiveReaded(Mode.Emotion, false);
		SetActiveReaded(Mode.Stamp, false);
	}

	public void SetupMessage(string message)
	{
		// If the prefab has no label, nothing else runs, including the mode change.
		if (m_Message == null)
		{
			return;
		}
		m_Message.text = message;
		m_EmotionSprite.transform.parent.gameObject.SetActive(false);
		// Hidden parts are shrunk to zero scale as well as deactivated.
		m_EmotionSprite.transform.parent.localScale = Vector3.zero;
		m_Stamp.gameObject.SetActive(false);
		m_Stamp.transform.localScale = Vector3.zero;

		m_Mode = Mode.Message;
	}

	public void SetupStamp(string stampPath)
	{
		m_Stamp.Setup(stampPath, false);

		if (m_Message != null)
		{
			m_Message.gameObject.SetActive(false);
			m_Message.transform.localScale = Vector3.zero;
		}
		m_EmotionSprite.transform.parent.gameObject.SetActive(false);
		m_EmotionSprite.transform.parent.localScale = Vector3.zero;

		m_Mode = Mode.Stamp;
	}

	public void SetupEmotion(string emotionName)
	{
		m_EmotionSprite.SetSprite(emotionName, true);

		if (m_Message != null)
		{
			m_Message.gameObject.SetActive(false);
			m_Message.transform.localScale = Vector3.zero;
		}
		m_Stamp.gameObject.SetActive(false);
		m_Stamp.transform.localScale = Vector3.zero;

		m_Mode = Mode.Emotion;
	}

	public void SetAlpha(float alpha)
	{
		for (int i = 0; i < m_AlphaTargetList.Length; ++i)
		{
			m_AlphaTargetList[i].alpha = alpha;
		}
	}

	public void EnableView(bool isNeedAnim, bool isAnimDelay)
	{
		// The typing indicator is hidden before the bubble turns opaque.
		DisableDuringInput();
		SetAlpha(1f);

		if (isNeedAnim == true)
		{
			float delay = 0f;
			if (isAnimDelay == true)
			{
				delay = 0.2f;
			}
			DoAnimation(delay);
		}
	}

	/// <summary>
	/// Stamp mode has no case, so stamps appear without a scale animation.
	/// </summary>
	private void DoAnimation(float delay)
	{
		switch (m_Mode)
		{
		case Mode.Emotion:
			{
				if (m_EmotionAnim != null)
				{
					m_EmotionAnim.DoAnimation(delay);
				}
				break;
			}
		case Mode.Message:
			{
				if (m_TextAnim != null)
				{
					m_TextAnim.DoAnimation(delay);
				}
				break;
			}
		}
	}

	public void EnableDuringInput()
	{
		if (m_DuringInputRoot == null)
		{
			return;
		}
		m_DuringInputRoot.SetActive(true);
	}

	public void SetActiveReaded(bool isActive)
	{
		SetActiveReaded(m_Mode, isActive);
	}

	private void SetActiveReaded(Mode mode, bool isActive)
	{
		// Both markers must be assigned, otherwise nothing is toggled. Message mode never shows a
		// read marker.
		if (m_SendEmotionRead == null || m_SendStampRead == null)
		{
			return;
		}

		switch (mode)
		{
		case Mode.Emotion:
			NGUITools.SetActive(m_SendEmotionRead, isActive);
			break;
		case Mode.Stamp:
			NGUITools.SetActive(m_SendStampRead, isActive);
			break;
		}
	}

	public void DisableDuringInput()
	{
		if (m_DuringInputRoot == null)
		{
			return;
		}
		m_DuringInputRoot.SetActive(false);
	}
}
