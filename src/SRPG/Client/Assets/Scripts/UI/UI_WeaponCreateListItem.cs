/*
 * Holds inspector references for one weapon list entry: lines, joint, weapon texture, rarity stars
 * and mask.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_WeaponCreateListItem : MonoBehaviour
{
	[SerializeField]
	public List<UISimpleLine> m_Lines = null;

	[SerializeField]
	public GameObject m_LineJoint = null;

	[SerializeField]
	public UITexture m_TextureWeapon = null;

	[SerializeField]
	public List<UISprite> m_RaritySters = null;

	[SerializeField]
	public UISprite m_Mask = null;
}
