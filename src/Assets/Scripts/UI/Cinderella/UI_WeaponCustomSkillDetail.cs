/*
 * Shows a weapon's custom skills in a fixed set of item slots assigned in the inspector. Open
 * stores the weapon and unit, then rebuilds the view. Every slot is first cleared and hidden, the
 * skill list is regenerated from the weapon and unit, and then one slot per skill is filled and
 * shown in matching order. Any button except the detail one runs the close callback given to Open.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System;

public class UI_WeaponCustomSkillDetail : MonoBehaviour
{   
    [SerializeField]
    private UISprite m_SpriteBG;

    private WeaponModel.Param m_Weapon;
    private UnitModel.Param  m_Unit;
    private Action m_OnClose;

    private List<UI_WeaponSkillDetail.Skill> m_Skills = new List<UI_WeaponSkillDetail.Skill>();

    [SerializeField]
    private List<UI_WeaponCustomDetailItem> m_SkillDetailItems = new List<UI_WeaponCustomDetailItem>();
    
    /// <summary>
    /// Each call rebuilds from scratch, so reopening with another weapon leaves no slots from the
    /// previous weapon visible.
    /// </summary>
    public void Open(WeaponModel.Param weapon, UnitModel.Param unit = null, bool forceNoDetail = false, Action onComplete = null)
    {
        m_Unit = unit;
        m_Weapon = weapon;

        m_OnClose = onComplete;

        Setup();
    }

    private void Setup()
    {
        InitSkillDetailItems();
        SetupSkills();
        SetupSkillDetailItems();
    }

    /// <summary>
    /// Close deactivates nothing itself; it only runs the callback passed to Open, if there is one.
    /// </summary>
    private void Close()
    {
        if(m_OnClose != null)
        {
            m_OnClose();
        }
    }

    public void ForceClose()
    {
        Close();
    }

    private void InitSkillDetailItems()
    {
        // Hiding every slot first removes leftovers when the new weapon has fewer skills than the
        // previous one.
        for(int i = 0, max = m_SkillDetailItems.Count; i < max; ++i)
        {
            UI_WeaponCustomDetailItem orb = m_SkillDetailItems[i];
            if(orb != null)
            {
                orb.Setup(i, null, UI_WeaponCustomDetailItem.DisplayType.None);
                orb.gameObject.SetActive(false);
            }
            
        }
    }

    private void SetupSkillDetailItems()
    {
        // Skills beyond the slot count are dropped. A null skill leaves its slot hidden and does
        // not shift later skills into it; for example, skills [A, null, C] fill slots 0 and 2.
        for(int i = 0; i < m_Skills.Count; ++i)
        {
            UI_WeaponSkillDetail.Skill skill = m_Skills[i];
            if( skill == null )
            {
                continue;
            }

            if(m_SkillDetailItems.Count <= i)
            {
                break;
            }

            UI_WeaponCustomDetailItem item = m_SkillDetailItems[i];
            if(item != null)
            {
                item.gameObject.SetActive(true);
                item.Setup(i, skill, UI_WeaponCustomDetailItem.DisplayType.WeaponDetail);
            }
            
        }
    }

    private void SetupSkills()
    {
        if (null == m_Skills)
        {
            m_Skills = new List<UI_WeaponSkillDetail.Skill>();
        }
        m_Skills.Clear();
        m_Skills.AddRange(UI_WeaponSkillDetail.Skill.CreateCustomSkills(m_Weapon, m_Unit));
    }

    public void OnButton(GameObject buttonObj)
    {   
        // The button named "Button WeaponSkillDetail" does nothing here; any other button name
        // closes.
        switch(buttonObj.name)
        {
            case "Button WeaponSkillDetail":
                break;
            default:
                Close();
                break;
        }
    }
}
