/*
 * Runs a tab bar that maps each button in m_TabButtonList to a Type through its array index.
 * Selecting a tab disables that button and, in tutorial mode, the LevelUp, BuildComp and Strage
 * buttons as well. It then reports the type to the single listener and records it in CurrentType.
 */
using System;
using UnityEngine;

public class ShopMenuTab : MonoBehaviour
{
	public enum Type
	{
		None = -1,
		Build,
		LevelUp,
		BuildComp,
		Strage
	}

	public delegate void OnChangeTab(ShopMenuTab.Type type);

	private ShopMenuTab.OnChangeTab m_OnChangeTab;

	private bool m_IsTutorial;

	/// <summary>
	/// Order matters: the button at index i stands for the Type whose value is i, so index 0 is
	/// Build.
	/// </summary>
	[SerializeField]
	private GameObject[] m_TabButtonList = new GameObject[0];

	public ShopMenuTab.Type CurrentType
	{
		get;
		private set;
	}

	/// <summary>
	/// For an index inside the array, this simulates a click on the matching button.
	/// </summary>
	public void Setup(ShopMenuTab.Type type)
	{
		this.CurrentType = type;
		if ((int)type < this.m_TabButtonList.Length)
		{
			this.OnClickTab(this.m_TabButtonList[(int)type]);
		}
	}

	private void OnClickTab(GameObject button)
	{
		ShopMenuTab.Type typeFromGameObject = this.GetTypeFromGameObject(button);
		if (typeFromGameObject == ShopMenuTab.Type.None)
		{
			return;
		}
		for (int i = 0; i < this.m_TabButtonList.Length; i++)
		{
			// A button stays usable only if it is not the selected one and is not locked by the
			// tutorial. For example, with Build selected in tutorial mode, all four buttons end up
			// disabled.
			bool isActive = this.m_TabButtonList[i] != button;
			isActive &= !this.IsTutorialDisable(this.GetTypeFromGameObject(this.m_TabButtonList[i]));
			this.SetActiveButton(this.m_TabButtonList[i], isActive);
		}
		this.ChangeTab(typeFromGameObject);
	}

	private void SetActiveButton(GameObject button, bool isActive)
	{
		if (button == null)
		{
			return;
		}
		UIButton uIButton = button.GetComponent<UIButton>();
		if (uIButton == null)
		{
			return;
		}
		// Switches both the collider and isEnabled.
		uIButton.collider.enabled = isActive;
		uIButton.isEnabled = isActive;
	}

	private ShopMenuTab.Type GetTypeFromGameObject(GameObject button)
	{
		for (int i = 0; i < this.m_TabButtonList.Length; i++)
		{
			if (this.m_TabButtonList[i] == button)
			{
				return (ShopMenuTab.Type)i;
			}
		}
		return ShopMenuTab.Type.None;
	}

	/// <summary>
	/// Replaces any earlier listener instead of adding another.
	/// </summary>
	public void AddListener(ShopMenuTab.OnChangeTab onChangeTab)
	{
		this.m_OnChangeTab = onChangeTab;
	}

	/// <summary>
	/// The listener runs before CurrentType changes, so during a click the callback still sees the
	/// previous tab.
	/// </summary>
	private void ChangeTab(ShopMenuTab.Type type)
	{
		if (this.m_OnChangeTab != null)
		{
			this.m_OnChangeTab(type);
		}
		this.CurrentType = type;
	}

	private void OnDestroy()
	{
		this.m_OnChangeTab = null;
	}

	public void SetTutorial(bool isEnable)
	{
		this.m_IsTutorial = isEnable;
	}

	/// <summary>
	/// Only Build stays unlocked in tutorial mode; outside the tutorial, nothing is locked.
	/// </summary>
	private bool IsTutorialDisable(ShopMenuTab.Type type)
	{
		if (!this.m_IsTutorial)
		{
			return false;
		}
		ShopMenuTab.Type type2 = type;
		if (type2 == ShopMenuTab.Type.LevelUp || type2 == ShopMenuTab.Type.BuildComp || type2 == ShopMenuTab.Type.Strage)
		{
			return true;
		}
		return false;
	}
}
