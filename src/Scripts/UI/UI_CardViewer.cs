/*
 * Holds two UITexture references, m_Texture and m_BG, set in the Inspector.
 */
using UnityEngine;

public class UI_CardViewer : MonoBehaviour
{
	public UITexture m_Texture;
	public UITexture m_BG;
}
