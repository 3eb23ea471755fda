/*
 * Lets the player choose between opening a slot and customizing a skill. OnButton records the
 * choice in m_Select and then invokes m_OnButton; a click on the background reports None. Setup
 * ignores its arguments and only runs SetupUI, which calls SetBottomLine(false).
 */
using UnityEngine;
using System;

public class UI_WeaponCustomMenu : MonoBehaviour
{
	[SerializeField]
	private UIButton m_BtnSlotOpen;
	[SerializeField]
	private UIButton m_BtnSkillCustom;	
	/// <summary>
	/// Read by the m_OnButton handler to learn which button was pressed.
	/// </summary>
	public UI_WeaponCustomMenu.Select m_Select;
	public Action<UI_WeaponCustomMenu> m_OnButton;

	public enum Select{
		None = 0,
		SlotOpen,
		SkillCustom,
	}



	/// <summary>
	/// セットアップ
	/// </summary>
	public void Setup(UI_WeaponSkillDetail.Skill skill, bool isRelease)
	{
		this.SetupUI();
	}

	public void SetBottomLine(bool isVisible)
	{
	}

	/// <summary>
	/// UIのセットアップ
	/// </summary>
	private void SetupUI()
	{
		//ボトムラインを非表示にする
		this.SetBottomLine(false);
	}

	private void SetupActionSkillUI()
	{
	}

	private void SetupAutoSkillUI()
	{
	}

	/// <summary>
	/// UIボタンイベント
	/// </summary>
	public void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
		case "Button Slot Open":
			this.m_Select = UI_WeaponCustomMenu.Select.SlotOpen;
			this.m_OnButton(this);
			break;
		case "Button Skill Custom":		
			this.m_Select = UI_WeaponCustomMenu.Select.SkillCustom;
			this.m_OnButton(this);
			break;
		case "Collider BG":
			this.m_Select = UI_WeaponCustomMenu.Select.None;
			this.m_OnButton(this);
			break;
		// An unknown button name resets the selection to None but does not invoke the callback.
		default:
			this.m_Select = UI_WeaponCustomMenu.Select.None;
			break;
		}
	}

}
