/*
 * Sets the panel texture to the given object, or clears it when the object isn't a Texture2D.
 */
using UnityEngine;

public class UI_InfiniteMonsterItem : MonoBehaviour
{
	[SerializeField]
	private UITexture m_texture;

	public void Open(Object obj)
	{
		m_texture.mainTexture = (obj as Texture2D);
	}
}
