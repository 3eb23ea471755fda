/*
 * Implements a single footer tab that holds its Type, swaps between selected and unselected
 * visuals, shows a new-item count and forwards clicks to the callback given in Setup.
 */
using UnityEngine;
using System;

/// <summary>
/// フッターボタン
/// </summary>
public class UI_ShareHouseSnsFooterButton : MonoBehaviour
{
    [SerializeField]
    private Type m_Type;

    [SerializeField]
    private GameObject m_Selected;

    [SerializeField]
    private GameObject m_NonSelected;

    [SerializeField]
    private UILabel m_NewCountLabel;

    Action<Type> m_OnClick;

    public Type ButtonType { get { return m_Type; } }

    public enum Type
    {
        Mission,
        Status,
        Album,

		Status2,

		// 来訪者
		VisitorList,

		// リフォーム
		Renovation,
    }

    public void Setup(Action<Type> onClick)
    {
        m_OnClick = onClick;
    }

    void OnClick(GameObject button)
    {
        // Sends this button's own Type, so one handler can serve all buttons.
        Util.SafeInvoke(m_OnClick, m_Type);
    }

    public void SetSelected(bool isSelected)
    {
        m_Selected.SetActive(isSelected);
        m_NonSelected.SetActive(!isSelected);
    }

    public void UpdateNewCount(int count)
    {
        if (m_NewCountLabel == null)
        {
            return;
        }

        // The badge hides for zero or negative counts, but its text is still updated.
        m_NewCountLabel.gameObject.SetActive(count > 0);
        m_NewCountLabel.text = count.ToString();
    }
}
