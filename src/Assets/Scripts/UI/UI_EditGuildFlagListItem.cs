/*
 * Shows one editor list item: Open stores the index and sets the sprite name and tint, with white
 * as the default tint.
 */
using UnityEngine;

public class UI_EditGuildFlagListItem : MonoBehaviour {
	[SerializeField]
	private UISprite m_Image;
	
	private int m_Index;
	
	public void Open(int index, string spriteName, Color color)
	{
		m_Index				= index;
		m_Image.spriteName	= spriteName;
		m_Image.color		= color;
	}

	public void Open(int index, string spriteName)
	{
		Open(index, spriteName, Color.white);
	}
}
