/*
 * One sub-button in a footer list. A press forwards its serialized sub-category index to the
 * owning main button, which decides what happens. The owner can also give it a banner texture with
 * a fitted frame, grey it out with a lock icon, or swap its icon and title between two sprite
 * sets.
 */
using UnityEngine;

/// <summary>
/// サブボタン
/// </summary>
public class UI_FooterSubButton : MonoBehaviour
{
    [SerializeField] private UI_FooterMainButton m_owner = null;                    // 所属ボタン
    [SerializeField] private UITexture m_textureBanner = null;
    [SerializeField] private UISprite m_textureBannerFrame = null;
    [SerializeField] private GameObject m_lockIcon = null;                          // ロックアイコン
    [SerializeField] private UISprite m_backGround = null;
    [SerializeField] private UISprite m_icon = null;
    [SerializeField] private UISprite m_title = null;
    [SerializeField] private int m_subCategoryIndex = 0;                                    // サブボタンの種類

    private int m_bannerFrameWidthMargin = 20;

    //-----------------------------------------------
    // カテゴリ取得
    public int Subcategory
    {
        get { return m_subCategoryIndex;}
    }

    //-----------------------------------------------
    // ボタンが押された時
    public void OnButton()
    {
		// The index is the one set in the Inspector, also exposed as Subcategory, and owners cast
		// it to their own sub-category enum, as the town button does.
		m_owner.OnSubButton( m_subCategoryIndex );
    }

    //----------------------------------------------------
    public void SetBanner( Texture tex )
    {
        m_textureBanner.mainTexture = tex;
        m_textureBanner.gameObject.SetActive( true );
        m_textureBanner.MakePixelPerfect();

        m_textureBannerFrame.gameObject.SetActive( true );
        // The frame is 20 wider than the texture, so a 300-pixel banner gets a 320-pixel frame.
        // MakePixelPerfect, just before this, sizes the banner to its texture.
        m_textureBannerFrame.width = tex.width + m_bannerFrameWidthMargin;
    }

    //----------------------------------------------------
    public void ClearBanner()
    {
        m_textureBanner.mainTexture = null;
        m_textureBanner.gameObject.SetActive( false );

        m_textureBannerFrame.gameObject.SetActive( false );
    }

    //-----------------------------------------------
    // ボタンが押せるようにするかどうか
    public void SetButtonEnable(bool enable)
    {
        // Disabled tints the background, icon and title gray and shows the lock icon; enabled
        // restores white and hides the lock. OnButton still forwards presses either way, so owners
        // check their own state, as the town button does for the basement.
        Color color = enable ? Color.white : Color.gray;
        m_backGround.color = color;
        m_icon.color = color;
        m_title.color = color;

        m_lockIcon.SetActive( !enable );
    }

    //-----------------------------------------------
    // ボタン変更
    public void SetRevivalButtonImage(bool isPromotion)
    {
        string titleSpriteName;
        string iconSpriteName;
        float iconX = 1.0f;
        float iconY = 23.0f;
        int iconW = 114;
        int iconH = 94;

        // The promotion set moves the icon to (-1, 6) and sizes it 117 by 116; otherwise the icon
        // sits at (1, 23) at 114 by 94. The title is sized from its sprite, while the icon gets
        // these sizes explicitly.
        if (isPromotion)
        {
            titleSpriteName = "footer_icon_reappearance_txt";
            iconSpriteName = "footer_icon_reappearance";
            iconX = -1.0f;
            iconY = 6.0f;
            iconW = 117;
            iconH = 116;
        }
        else
        {
            titleSpriteName = "footer_icon_gaisen_txt";
            iconSpriteName = "footer_icon_gaisen";
        }

        m_title.SetSprite(titleSpriteName);
        m_title.MakePixelPerfect();

        m_icon.SetSprite(iconSpriteName);
        m_icon.transform.SetLocalPositionX(iconX);
        m_icon.transform.SetLocalPositionY(iconY);
        m_icon.width = iconW;
        m_icon.height = iconH;
    }
}
