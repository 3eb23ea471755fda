/*
 * Holds one inspector-set color and toggles its selection sprite for a photo-studio color choice.
 */
using UnityEngine;

public class UI_PhotoStudioColorButton : MonoBehaviour {
	[SerializeField]
	private Color m_Color;

	[SerializeField]
	private UISprite m_SelectSprite;

	public Color Color
	{
		get{ return m_Color; }
	}

	public void SetSelect(bool isSelect)
	{
		m_SelectSprite.gameObject.SetActive(isSelect);
	}
}
