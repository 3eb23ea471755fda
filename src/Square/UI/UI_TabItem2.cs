using UnityEngine;

/// <summary>
/// Tab item variant with active and disabled buttons and a message label whose alpha pulses.
/// </summary>
public class UI_LocationTabItem2 : UI_LocationTabItem
{
    [SerializeField]
	private GameObject m_activeButton;
    [SerializeField]
	private GameObject m_disabledButton;
    [SerializeField]
    private UILabel m_message;
	
	public override void Setup(QuestListModel.LocationGroupInfo.Member location, System.Action<int> onSelect)
	{
		// Any nonzero disabled value counts as disabled.
		Setup(location.locationId, (location.disabled == 0) ? false : true, location.message, onSelect);
	}
	
	public void Setup(int locationId, bool disabled, string message, System.Action<int> onSelect)
	{
		m_message.text = message;
		m_activeButton.SetActive(!disabled);
		m_disabledButton.SetActive(disabled);
		base.Setup(locationId, onSelect);
	}
	
	protected override void Update()
	{
		base.Update();
		
		// The frame guard makes this second call harmless, and it lets the message pulse even when
		// the select sprite is missing or inactive.
		UpdateTimeAlpha();
		
		m_message.alpha = m_timeAlpha;
	}
}
