/*
 * Shows the result of an enhance as two stat panels, before and after. Each panel is a ViewParam
 * that fills its labels from one weapon. Assigning either weapon redraws the after panel using the
 * before weapon as its comparison baseline, so the final picture is correct in either assignment
 * order. Assigning the after weapon may also put a tutorial finger on the back button. Every click
 * reports false through m_OnButton.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class UI_WeaponEnhanceResult : MonoBehaviour
{
	#region ViewParam
	/// <summary>
	/// Holds the labels and sprites for one weapon panel, each with its own default and improve
	/// colours.
	/// </summary>
	[Serializable]
	public class ViewParam
	{
		public UILabel m_LabelName;
		public UILabel m_LabelLevel;
		public UILabel m_LabelAtk;
		public UILabel m_LabelDef;
		public UILabel m_LabelHit;
		public UILabel m_LabelAgi;
		public UILabel m_LabelElm;
		public UISprite m_SpriteElm;
		public UISprite m_SpriteElmName;
		public UISprite m_SpriteElmArrow;
		public UISprite m_SpriteBad;
		public UISprite m_SpriteBadName;
		public UISprite m_SpriteBadArrow;
		public UILabel m_LabelBad;
		public List<UISprite> m_SpritesRarity;

		[SerializeField]
		private Color m_ColorDefault;
		[SerializeField]
		private Color m_ColorImprove;

		/// <summary>
		/// A null weapon leaves the panel as it was. Without compare, all colours are default and
		/// the "none" texts are shown.
		/// </summary>
		public void UpdateView(WeaponModel.Param weapon, WeaponModel.Param compare = null)
		{
			if (weapon == null)
			{
				return;
			}

			m_LabelName.text = weapon.name;
			m_LabelLevel.text = weapon.level.ToString();

			// 作った石の強化分は引く(元の値を表示したいので)
			int atk_edited = weapon.atk - weapon.EnhanceAtk;
			int def_edited = weapon.def - weapon.EnhanceDef;
			int hit_edited = weapon.hit - weapon.EnhanceHit;
			int elemAtk_edited = weapon.elemAtk - weapon.EnhanceElemAtk;

			m_LabelAtk.text = atk_edited.ToString();
			m_LabelDef.text = def_edited.ToString();
			m_LabelHit.text = hit_edited.ToString();
			m_LabelAgi.text = weapon.agi.ToString();
			m_LabelElm.text = elemAtk_edited.ToString();
			m_LabelBad.text = string.Format("{0}{1}", Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV), weapon.statLv);

			// Improve colour only when a comparison weapon exists and this weapon's value is
			// strictly greater. Example: level 12 against 10 is highlighted; 10 against 10 is not.
			m_LabelLevel.color = compare != null ? weapon.level > compare.level ? m_ColorImprove : m_ColorDefault : m_ColorDefault;

			// 比較優位表示
			m_LabelAtk.color = compare != null ?      weapon.atk      > compare.atk      ? m_ColorImprove : m_ColorDefault : m_ColorDefault;
			m_LabelDef.color = compare != null ?      weapon.def      > compare.def      ? m_ColorImprove : m_ColorDefault : m_ColorDefault;
			m_LabelHit.color = compare != null ?      weapon.hit      > compare.hit      ? m_ColorImprove : m_ColorDefault : m_ColorDefault;
			m_LabelAgi.color = compare != null ?      weapon.agi      > compare.agi      ? m_ColorImprove : m_ColorDefault : m_ColorDefault;
			m_LabelElm.color = compare != null ?      weapon.elemAtk  > compare.elemAtk  ? m_ColorImprove : m_ColorDefault : m_ColorDefault;
			m_LabelBad.color = compare != null ?      weapon.statLv   > compare.statLv   ? m_ColorImprove : m_ColorDefault : m_ColorDefault;

			if (weapon.HasElementDamage())
			{
				m_LabelElm.text = elemAtk_edited.ToString();
				m_SpriteElmName.spriteName = weapon.GetSpriteElementName();
				m_SpriteElm.gameObject.SetActive(true);
			}
			else
			{
				// With a comparison, the after panel leaves the label blank rather than repeating
				// the "none" message.
				m_LabelElm.text = compare == null ? Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_ATTRIBUTE_EFFECT_NONE) : string.Empty;
				// Arrows and names are only hidden here, never re-shown, so a reused panel keeps
				// them hidden.
				m_SpriteElmArrow.gameObject.SetActive(false);
				m_SpriteElmName.gameObject.SetActive(false);
				m_SpriteElm.gameObject.SetActive(false);
			}

			if (weapon.HasBadStatus())
			{
				m_LabelBad.text = string.Format("{0}{1}", Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV), weapon.statLv);
				m_SpriteBadName.spriteName = weapon.GetSpriteBadStatusName();
				m_SpriteBad.gameObject.SetActive(true);
			}
			else
			{
				// Same rule as the element label: blank when comparing, the status name otherwise.
				m_LabelBad.text = compare != null ? string.Empty : weapon.GetBadStatusName();
				m_SpriteBadArrow.gameObject.SetActive(false);
				m_SpriteBadName.gameObject.SetActive(false);
				m_SpriteBad.gameObject.SetActive(false);
			}

			// Shows the first rarity stars, one per rarity point, up to the sprites available.
			for (int i = 0; i < m_SpritesRarity.Count; i++)
			{
				m_SpritesRarity[i].spriteName = weapon.GetRarityStarSpriteName(false);
				m_SpritesRarity[i].gameObject.SetActive(i < weapon.rarity);
			}
		}
	}
	#endregion

	[SerializeField]
	private ViewParam m_ViewParamBefore;
	[SerializeField]
	private ViewParam m_ViewParamAfter;

	public Action<bool> m_OnButton;

	private WeaponModel.Param _m_WeaponBefore = null;
	private WeaponModel.Param _m_WeaponAfter = null;
	[SerializeField]
	private GameObject m_ObjBackButton;
	private UI_Finger m_Finger = null;

	[SerializeField]
	private UILabel m_LabelGoldValue;

	public WeaponModel.Param m_WeaponBefore
	{
		get { return _m_WeaponBefore; }
		set
		{
			_m_WeaponBefore = value;
			m_ViewParamBefore.UpdateView(_m_WeaponBefore);
			// The after panel is redrawn because its baseline changed; while no after weapon is
			// set, UpdateView returns at once.
			m_ViewParamAfter.UpdateView(_m_WeaponAfter, _m_WeaponBefore);
		}
	}

	public WeaponModel.Param m_WeaponAfter
	{
		get { return _m_WeaponAfter; }
		set
		{
			_m_WeaponAfter = value;
			m_ViewParamAfter.UpdateView(_m_WeaponAfter, _m_WeaponBefore);
			// Runs on every assignment; CreateFinger removes the previous finger first, so repeats
			// don't stack.
			SetupTutorial();
		}
	}

	private UI_Finger CreateFinger(GameObject parent)
	{
		DestroyFinger();

		var obj = Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;
		obj.transform.parent = parent.transform;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.zero;
		m_Finger = obj.GetComponent<UI_Finger>();

		return m_Finger;
	}

	private void DestroyFinger()
	{
		if ((m_Finger != null))
		{
			Destroy(m_Finger.gameObject);
			m_Finger = null;
		}
	}

	private void SetupTutorial()
	{
		// The finger appears only in the tutorial-end state and while the save data has not
		// recorded "weapon_enhance_end".
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsWeaponEnhanceTutorialEnd()
			&& !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("weapon_enhance_end"))
		{
			CreateFinger(m_ObjBackButton);
		}
	}


	private void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
			case "BG Collider":
				break;
		}

		// Any clicked object, whatever its name, reports false.
		if (m_OnButton != null)
		{
			m_OnButton(false);
		}
	}
}
