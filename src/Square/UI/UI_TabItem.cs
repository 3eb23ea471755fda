using UnityEngine;
using System;

/// <summary>
/// Base list item for a location tab. It keeps the location id and select callback, calls that
/// callback on click, tints itself for the selected and unselected states, and pulses the select
/// sprite's alpha with a sine timer.
/// </summary>
public class UI_LocationTabItem : MonoBehaviour
{
	[SerializeField]
	private GameObject m_Selected;
	[SerializeField]
	private UISprite m_Sprite;
	[SerializeField]
	private UISprite m_SelectSprite;
	[SerializeField]
	private UISprite m_Label;
	[SerializeField]
	private bool m_isColorLabelOnly;
	
	private UI_NewIconController m_newIcon;

	protected int m_LocationId;
	protected Action<int> m_OnSelect;
	
	private readonly Color SelectColor = Color.yellow;
	
	private UIWidget[] widgets;
	private UIWidget[] Widgets
	{
		get
		{
			if (widgets == null)
			{
				// Cached once, inactive children included; widgets added later are not picked up.
				widgets = gameObject.GetComponentsInChildren<UIWidget>(true);
			}
			return widgets;
		}
	}
	
	private float m_Timer = 0;
	[SerializeField]
	private float m_Speed = 2;
	protected float m_timeAlpha;
	private int m_LastUpdateTimeAlphaFrameCount;
	
	public int LocationId { get { return m_LocationId; } }
	
	public UISprite Sprite { get { return m_Sprite; } }
	
	public virtual void Setup(QuestListModel.LocationGroupInfo.Member location, Action<int> onSelect)
	{
		Setup(location.locationId, onSelect);
	}
	
	public virtual void Setup(int locationId, Action<int> onSelect)
	{
		m_LocationId = locationId;
		m_OnSelect = onSelect;
		m_Timer = 0;
	}
	
	protected virtual void OnClick(GameObject button)
	{
		if (m_OnSelect != null)
		{
			m_OnSelect(m_LocationId);
		}
	}
	
	public virtual void SetSelected(bool isSelected)
	{
		if (m_Selected != null)
		{
			m_Selected.SetActive(isSelected);
		}

		if (!m_isColorLabelOnly)
		{
			Color c = Color.white;
			if (!isSelected)
			{
				c = Color.gray;
			}
			for (int i = 0; i < Widgets.Length; i++)
			{
				Color color = c;
				// Each widget keeps its own alpha; only the tint changes.
				color.a = Widgets[i].color.a;
				Widgets[i].color = color;
			}
		}
		if (m_Label != null)
		{
			if (isSelected)
			{
				m_Label.color = (SelectColor);
			}
			else
			{
				m_Label.color = (new Color(0.78f, 0.78f, 0.78f, 1f));
			}
		}
		
		// Resets the timer so the pulse restarts from the middle.
		m_Timer = 0;
	}
	
	protected void UpdateTimeAlpha()
	{
		int frameCount = Time.frameCount;
		// The frame guard stops the timer advancing twice when a subclass also calls this in the
		// same frame.
		if (m_LastUpdateTimeAlphaFrameCount == frameCount)
		{
			return;
		}
		
		// Sine mapped to 0..1; with m_Speed 2 one full pulse takes π seconds, about 3.14 s.
		m_timeAlpha = Mathf.Sin(m_Timer) * 0.5f + 0.5f;
		
		m_Timer += Time.deltaTime * m_Speed;
		m_LastUpdateTimeAlphaFrameCount = Time.frameCount;
	}
	
	protected virtual void Update()
	{
		// There is no pulse while the select sprite is missing or inactive.
		if (m_SelectSprite == null) { return; }
		if (!m_SelectSprite.gameObject.activeSelf) { return; }
			
		UpdateTimeAlpha();
		m_SelectSprite.alpha = m_timeAlpha;
	}

	public virtual void SetClearStatus(QuestModel.Param.Status status, bool isSubComplete)
	{ }

	public void ShowNewIcon(bool flag)
	{
		// The controller is looked up lazily on the same GameObject.
		if (m_newIcon == null)
		{
			m_newIcon = GetComponent<UI_NewIconController>();
		}

		m_newIcon.Show(flag);
	}
}
