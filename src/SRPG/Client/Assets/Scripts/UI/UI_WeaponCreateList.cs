/*
 * Holds inspector references for the weapon creation list display: panel, drag background, weapon
 * image, rarity stars, name, stat and skill labels, cursor and create button. No behaviour is
 * defined here.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_WeaponCreateList : MonoBehaviour
{
	[SerializeField]
	private UIPanel m_UIPanel = null;

	[SerializeField]
	private UISprite m_DragItemBG = null;

	[SerializeField]
	private UISprite m_WeaponModelParent = null;

	[SerializeField]
	private UITexture m_TextureWeapon = null;

	[SerializeField]
	private List<UISprite> m_RateStars = null;

	[SerializeField]
	private UILabel m_LabelName = null;

	[SerializeField]
	private UILabel m_LabelAtk = null;

	[SerializeField]
	private UILabel m_LabelDef = null;

	[SerializeField]
	private UILabel m_LabelHit = null;

	[SerializeField]
	private UILabel m_LabelAgi = null;

	[SerializeField]
	private UILabel m_LabelSkillDescription = null;

	[SerializeField]
	private UISprite m_Cursor;

	[SerializeField]
	public UIButton m_ButtonCreate = null;
}
