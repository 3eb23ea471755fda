/*
 * One row of a stat breakdown, with labels for base, weapon, town, skill, board and total plus a
 * power-up icon. Every label and the icon may be unassigned; each setter skips what is missing.
 * Bonus columns are shown with a sign. The skill bonus also picks a color and is stored, and
 * SetTotalValue colors the total by that stored value, so SetSkillValue must run before
 * SetTotalValue. InitParam clears the texts, hides the icon and resets the stored bonus, but
 * leaves colors as they were.
 */
using UnityEngine;

public class UI_UnitDetailParameterItem : MonoBehaviour
{
    public UILabel  baseValue;
    public UILabel  weaponValue;
    public UILabel  townValue;
    public UILabel  skillValue;
    public UILabel  boardValue;
    public UILabel  totalValue;
	public GameObject powerUpIcon;

    /// <summary>
    /// Color for positive bonuses, and for the base value when a dedicated weapon raises the stat.
    /// </summary>
    public Color SkillBoostColor = new Color(0/255.0f, (46/255.0f), 255f/255.0f);
    public Color SkillBoostMinusColor = new Color(255/255.0f, (46 / 255.0f), (0 / 255.0f));
    public Color DefaultColor = new Color(120/255.0f, (17 / 255.0f), (17 / 255.0f));

    /// <summary>
    /// Last value passed to SetSkillValue; it is stored even when the skill label is missing, and
    /// only the total's color reads it.
    /// </summary>
    private int m_nSkillValue;

    /// <summary>
    /// Writes the sign and then the absolute value, so -5 gives "-5", 12 gives "+12" and 0 gives
    /// "+0".
    /// </summary>
    private string GetParam(int val)
    {
        string ret = string.Empty;
        ret += (val < 0) ? "-" : "+";
       
        ret += Mathf.Abs(val).ToString();
        return ret;
    }

    /// <summary>
    /// Positive values get the boost color, negative ones the minus color, and zero the default
    /// color.
    /// </summary>
    private Color GetColor(int val)
    {
        if (val > 0)
        {
            return SkillBoostColor;

        }else if (val < 0)
        {
            return SkillBoostMinusColor;
        }
        return DefaultColor;
    }

    public void SetBaseValue(int val)
    {
        if (baseValue != null)
        {
            // The base value is shown without a sign.
            baseValue.text = "" + val;
        }
    }
    public void SetWeaponValue(int val)
    {
        if (weaponValue != null)
        {
            weaponValue.text = GetParam(val);
        }
    }
    public void SetTownValue(int val)
    {
        if (townValue != null)
        {
            townValue.text = GetParam(val);
        }
    }
    public void SetSkillValue(int val)
    {
        if (skillValue != null)
        {
            skillValue.text = GetParam(val);
            skillValue.color = GetColor(val);
        }
        m_nSkillValue = val;
    }
    public void SetBoardValue(int val)
    {
        if (boardValue != null)
        {
            boardValue.text = GetParam(val);
        }
    }
    public void SetTotalValue(int val)
    {
        if (totalValue != null)
        {
            totalValue.text = "" + val;
            // The color follows the skill bonus, not the total; a skill bonus of -3 tints the
            // total with the minus color even when the total is large.
            totalValue.color = GetColor(m_nSkillValue);
        }
    }

	public void SetDedicatedWeapon(bool isUp)
	{
		if (baseValue != null)
		{
			// The base label is highlighted and the icon shown together, both driven by the same
			// flag.
			baseValue.color = isUp ? SkillBoostColor : DefaultColor;
		}
		if (powerUpIcon != null)
		{
			powerUpIcon.SetActive(isUp);
		}
	}

    /// <summary>
    /// Only texts, the icon and the stored bonus are reset; label colors stay as the last setters
    /// left them.
    /// </summary>
    public void InitParam()
    {
        if (baseValue != null)
        {
            baseValue.text = string.Empty;
        }
        if (weaponValue != null)
        {
            weaponValue.text = string.Empty;
        }
        if (townValue != null)
        {
            townValue.text = string.Empty;
        }
        if (skillValue != null)
        {
            skillValue.text = string.Empty;
        }
        if (boardValue != null)
        {
            boardValue.text = string.Empty;
        }
        if (totalValue != null)
        {
            totalValue.text = string.Empty;
        }
        if (powerUpIcon != null)
        {
            powerUpIcon.SetActive(false);
        }
        m_nSkillValue = 0;
    }
}
