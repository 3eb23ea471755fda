/*
 * A toggle for one present type that holds an omit flag, shows it by graying the sprite and
 * showing the off marker, and forwards clicks to a single listener.
 */
using UnityEngine;

public class UI_PresentFilterButton : MonoBehaviour
{
    [SerializeField]
    private PresentModel.Param.TypeIndex m_TypeIndex;
    [SerializeField]
    private GameObject m_OffMaker;
    [SerializeField]
    private UISprite m_ButtonSprite;

    public delegate void OnClick(UI_PresentFilterButton instance);

    private OnClick m_OnClick;

    private readonly Color ON_COLOR = Color.white;
    private readonly Color OFF_COLOR = Color.gray;

    private bool m_IsOmit;
    public bool IsOmit
    {
        get { return m_IsOmit; }
    }

    public PresentModel.Param.TypeIndex TypeIndex
    {
        get { return m_TypeIndex; }
    }

    public void AddListener(OnClick onClick)
    {
        // Each call replaces the previous listener, because only one is held.
        m_OnClick = onClick;
    }

    public void SetOmitStatus(bool isOmit)
    {
        if (isOmit)
        {
            SetColor(OFF_COLOR);
            m_OffMaker.SetActive(true);
        }
        else
        {
            SetColor(ON_COLOR);
            m_OffMaker.SetActive(false);
        }
        // IsOmit reads false until the first call here.
        m_IsOmit = isOmit;
    }

    private void SetColor(Color c)
    {
        m_ButtonSprite.color = c;
    }

    void OnClickButton(GameObject button)
    {
        if (m_OnClick != null)
        {
            // The button passes itself so the listener can read its TypeIndex and IsOmit.
            m_OnClick.Invoke(this);
        }
    }
}
