/*
 * Renders one chat message. It formats the creation time as a relative age, fills the level, text
 * and name labels, and spawns a unit icon that ignores touch. The list reads GetBalloonHeight and
 * calls ResizeCollider after a frame, then calls OpenTween to scale the icon and balloon in.
 */
using UnityEngine;
using System;
using System.Globalization;

public class UI_FriendMessageListItem : MonoBehaviour
{
	[SerializeField]
	private UILabel m_CreatedAt;

	[SerializeField]
	private UILabel m_LevelLabel;

	[SerializeField]
	private UILabel m_MessageLabel;

	[SerializeField]
	private UILabel m_NameLabel;

	[SerializeField]
	private UISprite m_BalloonSprite;

	[SerializeField]
	private GameObject m_UnitIconParent;

	[SerializeField]
	private BoxCollider m_Collider;

	UI_UnitListItem m_UnitListItem;

	public UnitModel.Param m_Unit;

	public MessageInfo m_MessageInfo;

	public Action<UI_FriendList, int> m_RequestNextPageItems;

	public void CreateItem (MessageInfo messageInfo, UnitModel.Param unit, bool isHideCharacter = false)
	{
		m_MessageInfo = messageInfo;
		m_Unit = unit;

		DateTime dtNow = DateTime.Now;
		// createdAt must match yyyy-MM-dd HH:mm:ss exactly, or ParseExact throws. The parsed value
		// is compared with the local DateTime.Now.
		DateTime dtMentionInfo = DateTime.ParseExact(messageInfo.createdAt, "yyyy-MM-dd HH:mm:ss", (IFormatProvider)CultureInfo.InvariantCulture);
		TimeSpan ts = new TimeSpan(dtNow.Ticks - dtMentionInfo.Ticks);
		int totalSeconds = (int)ts.TotalSeconds;
		
		// Integer division picks the largest whole unit: 90000 seconds gives 1 day, 7300 gives 2
		// hours, and 59 gives just now. A timestamp in the future gives negative counts and also
		// falls through to just now.
		int totalDays = Mathf.FloorToInt(totalSeconds / (60 * 60 * 24));
		
		if (totalDays > 0)
		{
			m_CreatedAt.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.FRIEND_TIMESTANP_DAYS_AGO), totalDays);
		}
		else
		{
			int totalHours = Mathf.FloorToInt(totalSeconds / (60 * 60));
			if (totalHours > 0)
			{
				m_CreatedAt.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.FRIEND_TIMESTANP_HOURS_AGO), totalHours);
			}
			else
			{
				int totalMinutes = Mathf.FloorToInt(totalSeconds / (60 ));
				if (totalMinutes > 0)
				{
					m_CreatedAt.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.FRIEND_TIMESTANP_MINUTES_AGO), totalMinutes);
				}
				else
				{
					m_CreatedAt.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.FRIEND_TIMESTANP_JUST_NOW);
				}
			}
		}

		m_LevelLabel.text = "Lv." + messageInfo.level.ToString();
		m_MessageLabel.text = messageInfo.message;
		m_NameLabel.text = messageInfo.name;
		
		GameObject itemObject = (GameObject)Instantiate (Resources.Load ("UI/Prefabs/UI_UnitListItem"));
		itemObject.transform.parent = m_UnitIconParent.transform;
		itemObject.transform.localScale = Vector3.one;
		itemObject.transform.localPosition = Vector3.zero;

		m_UnitListItem = itemObject.GetComponent<UI_UnitListItem>();

		m_UnitListItem.Open(m_Unit, UI_UnitListItem.ParamShowType.None, false, isHideCharacter, false, false, false, false, null, QuestModel.Param.TrialNpcIconType.NORMAL, false, 0);

		// Touch is turned off so the icon does not react to taps.
		m_UnitListItem.SetTouchEnable (false);
	}

	public int GetBalloonHeight()
	{
		return m_BalloonSprite.height;
	}

	public void ResizeCollider()
	{
		// The collider's height is set to the balloon's, and its centre is moved down by half that
		// height. The collider then spans from the item's origin down to the balloon's bottom; for
		// example, a height of 100 gives size y 100 and centre y -50.
		m_Collider.size = new Vector3(m_Collider.size.x, m_BalloonSprite.height, m_Collider.size.z);
		m_Collider.center = new Vector3(m_Collider.center.x, -m_BalloonSprite.height *0.5f, m_Collider.center.z);
	}

	public void OpenTween(int delayIndex)
	{
		float time = .25f;
		float balloonTime = 0.5f;
		
		// Each item waits 0.05 s per index, and its balloon starts 0.1 s after its icon. For
		// example, index 3 starts the icon at 0.15 s and the balloon at 0.25 s.
		float  delayTime = 0.05f*delayIndex;
		
		iTween.ScaleFrom(m_UnitListItem.gameObject, iTween.Hash("scale", Vector3.zero, "time", time, "delay", delayTime) );
		iTween.ScaleFrom(m_BalloonSprite.gameObject, iTween.Hash("scale", Vector3.zero, "time", balloonTime, "delay", delayTime + 0.1f ) );
	}
}
