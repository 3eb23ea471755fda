/*
 * Shows one enhance category's total as an icon and a number that counts toward the latest stored
 * value. StoreValue sets the target and picks a step direction, and each OnUpdateTime call moves
 * the shown value until it reaches that target.
 */
using UnityEngine;
using System;

public class UI_InGameWeaponEnhanceLog : MonoBehaviour
{
	[SerializeField]
	public UILabel m_num;

	[SerializeField]
	public UISprite m_icon;

	[SerializeField]
	public GameObject m_point;

	[SerializeField]
	public Animation m_anim;

	int m_value;
	int m_tmpValue;
	bool m_dirty;
	Func<int, int, int> m_updateFunc;

	private static Color normalColor = Color.white;
	private static Color warningColor = Color.red;

	public void Setup(WeaponModel.WeaponEnhanceCategory category, QuestGenerateModel.Param generate)
	{
		// Sprite names are 1-based with two digits, so category index 0 gives the suffix 01.
		m_icon.spriteName = string.Format("ingame_w-strengthen_icn_{0:D2}", (int)category + 1);
	}


	public void OnUpdateTime()
	{
		// Only StoreValue sets m_dirty to true, and it also sets m_updateFunc, so the function is
		// never called unset.
		if(!m_dirty) { return; }
		m_tmpValue = m_updateFunc(m_tmpValue, m_value);
		// Positive values show with a plus sign and thousands separators, and negatives with a
		// minus sign in red. Zero falls to the "#" section and shows as blank.
		m_num.text = m_tmpValue.ToString("+#,0;-#,0;#");
		m_num.color = m_tmpValue < 0 ? warningColor : normalColor;
		m_dirty = (m_tmpValue != m_value);
	}

	public void StoreValue(int value)
	{
		m_value = value;
		m_updateFunc = get_update_func(m_tmpValue, value);
		m_dirty = (m_tmpValue != value);
	}

	public void Popup()
	{
		m_anim.Play();
	}

	public GameObject GetDropItemPoint()
	{
		return m_point.gameObject;
	}

	private int update_func_pass(int tmp, int value)
	{
		return tmp;
	}
	private int update_func_add(int tmp, int value)
	{
		// The step scales with frame time: a 0.016 s frame moves 16 points, and the Min keeps the
		// shown value from passing the target.
		int speed = (int)(Singleton<TimeManager>.I.DeltaTime3D * 1000f);
		return Mathf.Min(tmp + speed, value);
	}

	private int update_func_sub(int tmp, int value)
	{
		int speed = (int)(Singleton<TimeManager>.I.DeltaTime3D * 1000f);
		return Mathf.Max(tmp - speed, value);
	}

	private Func<int, int, int> get_update_func(int tmp, int value)
	{
		Func<int, int, int> func = null;
		if(tmp < value)
		{
			func = update_func_add;
		}
		else if(tmp > value)
		{
			func = update_func_sub;
		}
		else
		{
			func = update_func_pass;
		}
		return func;
	}
}
