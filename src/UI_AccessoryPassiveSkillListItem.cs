/*
 * Shows one selectable passive skill subgroup row whose toggle reports its state and id to a
 * callback. Init must run before any toggle change, since OnSelect calls that callback without a
 * null check.
 */
using System;
using UnityEngine;

public class UI_AccessoryPassiveSkillListItem : MonoBehaviour
{
	[SerializeField]
	private UI_Toggle m_Checker;

	[SerializeField]
	private UILabel m_SubGroupTitle;

	private int m_Id;

	private Action<bool, int> m_OnSelect;

	public void Init(Action<bool, int> onSelect)
	{
		m_OnSelect = onSelect;
	}

	public void Setup(string name, int id, bool selected)
	{
		m_SubGroupTitle.text = name;
		m_Id = id;
		m_Checker.SetDelegate(delegate(bool isValid)
		{
			OnSelect(isValid);
		});
		SetChecker(selected);
	}

	private void SetChecker(bool selected)
	{
		m_Checker.IsValid = selected;
		m_Checker.SetValid(selected);
	}

	/// <summary>
	/// The callback runs before the toggle is redrawn.
	/// </summary>
	public void OnSelect(bool isValid)
	{
		m_OnSelect(isValid, m_Id);
		SetChecker(isValid);
	}
}
