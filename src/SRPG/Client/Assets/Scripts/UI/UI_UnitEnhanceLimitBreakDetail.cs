/*
 * A panel that slides in to show limit-break costs as rune buttons. Setup marks stars for
 * completed limit breaks and shows the count. At the maximum it shows a message; otherwise it
 * clones the template button once per cost, centred in a row, with scrolling and cursor arrows
 * when there are more than four. Rune buttons call back through LimitBreak to m_OnClickRune. The
 * BG button calls Close, which slides the panel back and then calls m_OnClickCancel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UI_UnitEnhanceLimitBreakDetail : MonoBehaviour
{
	public enum ResultType
	{
		Rare1Open = 0,
		Rare2Open,
		Rare3Open,
		Rare4Open,
		Crystal,
		Cancel,
	}

	[SerializeField]
	private UI_UnitEnhanceLimitBreakRuneButton m_LimitBreakRuneButton;
	[SerializeField]
	private GameObject m_ButtonRoot;
	[SerializeField]
	private List<UITexture> stars = new List<UITexture>();

	[SerializeField]
	private UILabel labelNum;
	[SerializeField]
	private UILabel maxMessage;

	private List<UI_UnitEnhanceLimitBreakRuneButton> buttons = new List<UI_UnitEnhanceLimitBreakRuneButton>();
	private UIScrollView m_ScrollView;
	private float m_ScrollMin;
	private float m_ScrollMax;

	[SerializeField] private GameObject m_CursorRight;
	[SerializeField] private GameObject m_CursorLeft;

	public Action m_OnClickCancel;
	public Action<UI_UnitEnhanceLimitBreakRuneButton> m_OnClickRune;

	public void Setup(UnitModel.Param unit, List<SkillTreeListModel.ExceedCost> exceeds)
	{
		// The stars list needs at least exceedCnt entries. Each completed limit break gets a
		// RainbowStarIcon, added only once.
		for (int i = 0; i < unit.Card.exceedCnt; i++)
		{
			if (stars[i].GetComponent<RainbowStarIcon>() == null)
			{
				stars[i].gameObject.AddComponent<RainbowStarIcon>();
			}
		}

		labelNum.text = unit.Card.exceedCnt.ToString() + " / " + unit.Card.exceedMaxCnt.ToString();

		if (unit.Card.exceedCnt >= unit.Card.exceedMaxCnt)
		{
			maxMessage.gameObject.SetActive(true);
			m_CursorLeft.SetActive(false);
			m_CursorRight.SetActive(false);
		}
		else
		{
			maxMessage.gameObject.SetActive(false);

			// Layout example: 3 costs with width 100 and spacing 25 give t = 300 + 50 = 350 and
			// start x = -175 + 50 = -125. The buttons land at -125, 0 and 125, centred on zero.
			int index = exceeds.Count;
			float space = 25;
			// More than four buttons use the tighter spacing of 15.
			if (index > 4)
			{
				space = 15;
			}
			int count = exceeds.Count - 1;
			float size = m_LimitBreakRuneButton.bg.width;
			float t = index * size + space * count;
			float x = -t * 0.5f  + m_LimitBreakRuneButton.bg.width * 0.5f;
			int n = 0;
			foreach (var exceed in exceeds)
			{
				// The serialized template is cloned, and each clone gets this panel and its cost
				// before Start runs.
				UI_UnitEnhanceLimitBreakRuneButton button = ((GameObject)Instantiate(this.m_LimitBreakRuneButton.gameObject)).GetComponent<UI_UnitEnhanceLimitBreakRuneButton>();
				button.transform.parent = this.m_ButtonRoot.transform;
				button.transform.localScale = Vector3.one;
				button.transform.localPosition = new Vector3( x + (n * (size+space)), 0, 0);
				button.detail = this;
				button.cost = exceed;
				buttons.Add(button);
				n++;
			}

			m_ScrollView = m_ButtonRoot.GetComponent<UIScrollView>();
			// Scrolling is enabled only with more than four buttons. The left arrow starts hidden
			// because the row begins at its reset position.
			if (exceeds.Count > 4)
			{
				m_ScrollView.enabled = true;
				m_ScrollView.ResetPosition();
				m_CursorLeft.SetActive(false);
			}
			else
			{
				m_ScrollView.enabled = false;
				m_CursorLeft.SetActive(false);
				m_CursorRight.SetActive(false);
			}

			UIPanel panel = m_ButtonRoot.GetComponent<UIPanel>();
			// The bounds are half of the row's overflow past the panel. Example: t = 650 and panel
			// width 500 give min -75 and max 75.
			m_ScrollMin = -(t / 2) + (panel.width / 2);
			m_ScrollMax = (t / 2) - (panel.width / 2);
		}

		// The panel slides in to local y 700 over half a second.
		iTween.MoveTo(gameObject, iTween.Hash(
			"y", 700f,
			"islocal", true,
			"time", 0.5f
			));
	}

	void Update()
	{
		// Arrows are updated only below the maximum and while scrolling is enabled.
		if (!maxMessage.gameObject.activeSelf)
		{
			if (m_ScrollView != null && m_ScrollView.enabled)
			{
				UpdateCursorArrow();
			}
		}
	}

	void UpdateCursorArrow()
	{
		Vector3 pos = m_ButtonRoot.transform.localPosition;

		// The left arrow shows while the root x is at or below m_ScrollMax. The right arrow shows
		// while x is at or above m_ScrollMin.
		if (pos.x > m_ScrollMax)
		{
			if (m_CursorLeft.activeSelf)
				m_CursorLeft.SetActive(false);
		}
		else
		{
			if(!m_CursorLeft.activeSelf)
				m_CursorLeft.SetActive(true);
		}

		if (m_ButtonRoot.transform.localPosition.x < m_ScrollMin)
		{
			if (m_CursorRight.activeSelf)
				m_CursorRight.SetActive(false);
		}
		else
		{
			if (!m_CursorRight.activeSelf)
				m_CursorRight.SetActive(true);
		}
	}

	private void OnClickBack()
	{
		Close();
	}

	public void LimitBreak(UI_UnitEnhanceLimitBreakRuneButton button)
	{
		if (this.m_OnClickRune != null)
		{
			this.m_OnClickRune(button);
		}
	}

	public void Close()
	{
		// The panel slides back to y 0, and m_OnClickCancel runs only when that tween completes.
		iTween.MoveTo(gameObject, iTween.Hash(
			"y", 0.0f,
			"islocal", true,
			"time", 0.5f,
			"oncomplete", (Action)(() =>
			{
				if( m_OnClickCancel != null)
				{
					m_OnClickCancel();
				}
			})
			));
	}

	private void OnButton(GameObject buttonObj)
	{
		// Only the object named BG is handled, as the back action.
		switch (buttonObj.name)
		{
			case "BG":
				this.OnClickBack();
				break;
		}
	}
}
