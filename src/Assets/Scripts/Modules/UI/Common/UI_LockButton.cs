/*
 * Shows a button as locked or unlocked: SetLock tints the listed sprites and the button's normal
 * and hover colors gray or white, toggles the lock icon, then records the state in IsLock.
 */
using UnityEngine;

/// <summary>
/// ロックボタン
/// </summary>
public class UI_LockButton : MonoBehaviour
{
	[SerializeField] private GameObject m_LockIcon;
	[SerializeField] private UIButton m_Button;
	/// <summary>
	/// Every slot must be assigned, because SetGrayout sets the color on each entry without a null
	/// check.
	/// </summary>
	[SerializeField] UISprite[] m_DisableSpriteList = new UISprite[0];
	
	public bool IsLock { get; private set; }

	public void SetLock(bool isLock)
	{
		SetGrayout(isLock);
		SetActiveLockIcon(isLock);
		IsLock = isLock;
	}

	public void SetGrayout(bool isGrayout)
	{
		Color color = Color.white;
		if (isGrayout)
		{
			color = Color.gray;
		}

		//全パーツをグレー化
		for (int iter = 0; iter < m_DisableSpriteList.Length; iter++)
		{
			m_DisableSpriteList[iter].color = color;
		}

		//暗くする。
		m_Button.defaultColor = color;
		m_Button.hover = color;
		m_Button.UpdateColor(true, true);
	}


	public void SetActiveLockIcon(bool isActive)
	{
		m_LockIcon.gameObject.SetActive(isActive);
	}
}
