/*
 * Shows a weapon's name, level, base stats, element, status effect and rarity stars in a panel,
 * and forwards any button press to a callback. Assigning m_WeaponAfter stores the weapon and
 * redraws the serialized ViewParam labels and sprites at once.
 */
using UnityEngine;
using System.Collections.Generic;
using System;




public class UI_WeaponEvolutionResult : MonoBehaviour
{
	
	
	[Serializable]
	public class ViewParam
	{
		
		public UILabel	m_LabelName;
		
		public UILabel	m_LabelLevel;
		
		public UILabel	m_LabelAtk;

		
		public UILabel	m_LabelDef;
		
		public UILabel	m_LabelHit;

		
		public UILabel	m_LabelAgi;
		
		public UILabel	m_LabelElm;

		
		public UISprite	m_SpriteElm;
		
		public UISprite	m_SpriteElmName;

		
		public UISprite	m_SpriteBad;
		
		public UISprite	m_SpriteBadName;

		
		public UILabel	m_LabelBad;

		
		public List<UISprite>	m_SpritesRarity;

		
		
		/// <summary>
		/// Fills every label and sprite from one weapon, so it can be called again with another
		/// weapon to redraw the panel.
		/// </summary>
		public void	UpdateView(WeaponModel.Param weapon)
		{
			
			m_LabelName.text = weapon.name;

			
			m_LabelLevel.text = string.Format("Lv {0}/{1}", weapon.level, weapon.levelMax);

			
			// The shown stats exclude enhancement bonuses: atk 120 with EnhanceAtk 20 is shown as
			// 100.
			int atk = weapon.atk - (weapon.EnhanceAtk);
			int def = weapon.def - (weapon.EnhanceDef);
			int hit = weapon.hit - (weapon.EnhanceHit);
			int elemAtk = weapon.elemAtk - (weapon.EnhanceElemAtk);

			
			m_LabelAtk.text = atk.ToString();

			
			m_LabelDef.text = def.ToString();

			
			m_LabelHit.text = hit.ToString();

			
			// Both of these texts are always overwritten by the element and status branches below.
			m_LabelElm.text = weapon.elem.ToString();

			
			m_LabelBad.text = weapon.stat.ToString();

			
			if(weapon.HasElementDamage() == true)
			{
				// The "#,0" format groups thousands, so 1500 is shown as "1,500" in cultures that
				// use a comma separator.
				m_LabelElm.text = elemAtk.ToString("#,0");
				m_SpriteElmName.spriteName = weapon.GetSpriteElementName();

				m_SpriteElm.gameObject.SetActive(true);
			}
			else
			{
				m_LabelElm.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_ATTRIBUTE_EFFECT_NONE);

				
				m_SpriteElmName.gameObject.SetActive(false);
				m_SpriteElm.gameObject.SetActive(false);
			}

			
			if(weapon.HasBadStatus() == true)
			{
				
				m_LabelBad.text = string.Format("{0}{1}", Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV), weapon.statLv);

				
				m_SpriteBadName.spriteName = weapon.GetSpriteBadStatusName();

				
				m_SpriteBad.gameObject.SetActive(true);
			}
			else
			{
				m_LabelBad.text = weapon.GetBadStatusName();

				
				m_SpriteBadName.gameObject.SetActive(false);
				m_SpriteBad.gameObject.SetActive(false);
			}

			
			// Every star gets the same sprite, and only the first weapon.rarity stars stay active:
			// rarity 3 with five sprites shows indices 0 to 2.
			for(int i=0; i<m_SpritesRarity.Count; ++i)
			{
				m_SpritesRarity[i].spriteName = weapon.GetRarityStarSpriteName(false);
				m_SpritesRarity[i].gameObject.SetActive(i < weapon.rarity);
			}
		}
	}


	[SerializeField]
	private ViewParam	m_ViewParam;

	private WeaponModel.Param	_m_WeaponAfter;

	
	/// <summary>
	/// Setting this property redraws the view at once, so m_ViewParam must be assigned before the
	/// first assignment.
	/// </summary>
	public WeaponModel.Param	m_WeaponAfter
	{	
		get { return _m_WeaponAfter; }
		set
		{ 
			_m_WeaponAfter = value;

			m_ViewParam.UpdateView(_m_WeaponAfter);
		}
	}
	
	
	

	public System.Action	m_OnButton;

	/// <summary>
	/// Whatever object was pressed, m_OnButton runs once after the switch, and a null callback is
	/// skipped.
	/// </summary>
	private void	OnButton(GameObject buttonObj)
	{
		switch(buttonObj.name)
		{
			case "BG Collider":
				{

				}			
				break;

			default: 
				break;
		}

		
		if( m_OnButton != null ) m_OnButton();
		
	}



}
