/*
 * Drives one gacha tab button: it passes selection to its toggle, lazily creates a ticket-expiry
 * alert under a locator and refreshes it with item ids, and swaps its label and icon sprites
 * between two variants chosen by a promotion flag.
 */
using System.Collections.Generic;
using UnityEngine;

public class UI_GachaTabButton : MonoBehaviour
{
    const int MAX_SPRITE = 2;

    [SerializeField]
    private UI_Toggle m_toggle;
    [SerializeField]
    private Transform m_ticketAlertLocator;

    [SerializeField]
    private UISprite[] m_ButtonLabelSprite;
    [SerializeField]
    private UISprite[] m_ButtonIconSprite;

    /// <summary>
    /// Created on the first RefreshTicketLimitAlert call and then reused, so later refreshes only
    /// call Setup again.
    /// </summary>
    private UI_GachaTicketLimitAlert m_ticketAlert;

    public void SetSelected(bool selected)
    {
        m_toggle.SetValid(selected);
    }

    public void RefreshTicketLimitAlert(IEnumerable<int> iIds)
    {
        // A button whose prefab has no locator skips the alert entirely.
        if (m_ticketAlertLocator == null)
        {
            return;
        }

        if (m_ticketAlert == null)
        {
            m_ticketAlert = UI_Util.CreateUI<UI_GachaTicketLimitAlert>(m_ticketAlertLocator, "Gacha/UI_GachaTicketLimitAlert");
        }

        m_ticketAlert.Setup(iIds);
    }

    public void ChangeRevivalButtonImage(bool isPromotion)
    {
        // The sprites stay unchanged when either array is empty.
        if(m_ButtonLabelSprite.Length <= 0 || m_ButtonIconSprite.Length <= 0)
        {
            return;
        }

        string text         = string.Empty;
        string strSpriteKey = string.Empty;
        float xPos          = 14f;
        if (isPromotion)
        {
            text = "txt_gacha_tub_reappearance";
            strSpriteKey = "icn_gacha_tab_reappearance";
            // After MakePixelPerfect resizes the label, the promotion label sits at x 17 instead
            // of the default 14.
            xPos = 17f;
        }
        else
        {
            text = "txt_gacha_tub_again";
            strSpriteKey = "icn_gacha_tab_again";
        }
        // The first MAX_SPRITE entries of both arrays get the same sprite names, and each label
        // gets the same x position.
        for (int index = 0; index < MAX_SPRITE; index ++)
        {
            m_ButtonLabelSprite[index].SetSprite(text);
            m_ButtonLabelSprite[index].MakePixelPerfect();
            m_ButtonLabelSprite[index].transform.SetLocalPositionX(xPos);
            m_ButtonIconSprite[index].SetSprite(strSpriteKey);
            m_ButtonIconSprite[index].MakePixelPerfect();
        }
    }
}
