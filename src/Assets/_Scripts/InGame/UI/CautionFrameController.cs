/*
 * Draws a four-sided caution frame from four sprites that share one color. Each call to
 * UpdateFrameSprites stretches each edge along the panel, pins it to its side and sets its alpha.
 * The caller first sets the sprites and base color, then drives the alpha every frame. SetVisible
 * shows or hides the edges together.
 */
using UnityEngine;

public class CautionFrameController
{
	private UISprite m_SpriteTop;
	private UISprite m_SpriteBottom;
	private UISprite m_SpriteLeft;
	private UISprite m_SpriteRight;
	/// <summary>
	/// One shared color for all four edges. SetBaseColor sets its RGB, and UpdateFrameSprites
	/// overwrites its alpha on every call.
	/// </summary>
	private Color m_Color;

	public bool IsVisible { get; private set; }

	public void SetFrameSprites(UISprite top, UISprite bottom, UISprite left, UISprite right)
	{
		m_SpriteTop = top;
		m_SpriteBottom = bottom;
		m_SpriteLeft = left;
		m_SpriteRight = right;
	}

	public void SetBaseColor(Color color)
	{
		m_Color = color;
	}

	/// <summary>
	/// Alpha is colorRate times timeRate, clamped to 0..1; for example, 0.8 and 0.5 give 0.4. Top
	/// and bottom get a length of the panel width and left and right the panel height, rounded up.
	/// Each edge is placed half a panel dimension from the center, pulled inward by half a sprite
	/// width. Any edge left null is skipped.
	/// </summary>
	public void UpdateFrameSprites(float panelWidth, float panelHeight, float colorRate, float timeRate)
	{
		m_Color.a = Mathf.Clamp01(colorRate * timeRate);

		if (m_SpriteTop != null)
		{
			Vector3 position = m_SpriteTop.transform.localPosition;
			position.y = (panelHeight - m_SpriteTop.width) * 0.5f;
			m_SpriteTop.transform.localPosition = position;
			m_SpriteTop.height = Mathf.CeilToInt(panelWidth);
			m_SpriteTop.color = m_Color;
		}
		if (m_SpriteBottom != null)
		{
			Vector3 position = m_SpriteBottom.transform.localPosition;
			position.y = (-panelHeight + m_SpriteTop.width) * 0.5f;
			m_SpriteBottom.transform.localPosition = position;
			m_SpriteBottom.height = Mathf.CeilToInt(panelWidth);
			m_SpriteBottom.color = m_Color;
		}
		if (m_SpriteLeft != null)
		{
			Vector3 position = m_SpriteLeft.transform.localPosition;
			position.x = (-panelWidth + m_SpriteTop.width) * 0.5f;
			m_SpriteLeft.transform.localPosition = position;
			m_SpriteLeft.height = Mathf.CeilToInt(panelHeight);
			m_SpriteLeft.color = m_Color;
		}
		if (m_SpriteRight != null)
		{
			Vector3 position = m_SpriteRight.transform.localPosition;
			position.x = (panelWidth - m_SpriteTop.width) * 0.5f;
			m_SpriteRight.transform.localPosition = position;
			m_SpriteRight.height = Mathf.CeilToInt(panelHeight);
			m_SpriteRight.color = m_Color;
		}
	}

	public void SetVisible(bool isVisible)
	{
		// IsVisible is set even when no sprites are assigned, so callers can use it as the frame's
		// on/off state.
		IsVisible = isVisible;
		if (m_SpriteTop != null)
		{
			m_SpriteTop.gameObject.SetActive(isVisible);
		}
		if (m_SpriteBottom != null)
		{
			m_SpriteBottom.gameObject.SetActive(isVisible);
		}
		if (m_SpriteLeft != null)
		{
			m_SpriteLeft.gameObject.SetActive(isVisible);
		}
		if (m_SpriteRight != null)
		{
			m_SpriteRight.gameObject.SetActive(isVisible);
		}
	}
}
