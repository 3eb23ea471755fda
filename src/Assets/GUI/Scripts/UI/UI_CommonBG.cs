/*
 * Shows a background texture cut to a variable height by moving it and shifting its UV rect. It
 * also shows a location image with a bar kept at its bottom edge, and an optional link button.
 * Init, called from Start, caches the original pixel heights of both textures, and the Height and
 * HeightLocationImg setters depend on those cached values, so they should not be set before Init
 * runs. Setting LinkUrl shows the link button only for a non-empty URL; clicking it opens that
 * URL, and its image can be swapped for an asynchronously loaded texture.
 */
using UnityEngine;

public class UI_CommonBG : MonoBehaviour{

    [SerializeField]
    private Texture m_TextureCommonBG = null;

    [SerializeField]
    private BoxCollider m_BoxCollider = null;

    [SerializeField]
    private UIButton m_ButtonLink = null;

    /// <summary>
    /// Every assignment also refreshes the link button's visibility.
    /// </summary>
    public string LinkUrl
    {
        get { return m_LinkUrl; }
        set
        {
            m_LinkUrl = value;
            UpdateLinkButton();
        }
    }

    private string m_LinkUrl;
    /// <summary>
    /// Set only through Height; the HeightLocationImg getter returns this same value, and its
    /// setter stores nothing.
    /// </summary>
    private float m_height = 0;

    //書き換え中に値がおかしくなるので、keepで初期値を取っておきたい
    private int heightTexture = 0;
    /// <summary>
    /// Cached in Init but re-read from the current texture height on every AdjustLocationHeight
    /// call.
    /// </summary>
    private int heightTextureLocationImage = 0;

    public float Height
    {
        get { return m_height; }
        set
        {
            AdjustHeight(value);
            m_height = value;
        }
    }
    public float HeightLocationImg
    {
        get { return m_height; }
        set
        {
            AdjustLocationHeight(value);
        }
    }


    /// <summary>
    /// Fetched in Init from this GameObject; AdjustHeight needs it to be assigned first.
    /// </summary>
    private UITexture m_Texture;

    public UITexture m_TextureLocation;
    public UISprite m_SpriteBar;

	void Start () {
        Init();

        
    }

    void Update()
    {
        
    }



    public void Init()
    {
        m_Texture = GetComponent<UITexture>();

        // Taken before any height adjustment, since the adjustments read these as the full-size
        // heights.
        heightTexture = m_Texture.height;
        heightTextureLocationImage = m_TextureLocation.height;

        m_height = 0;
    }

    private int currentY = 0;



    /// <summary>
    /// Moves the button under a new parent and places it at the given position in that parent's
    /// local space.
    /// </summary>
    public void UpdateLinkButtonPosition(Vector3 position, Transform _parent)
    {
        if (null == m_ButtonLink)
            return;

        m_ButtonLink.transform.SetParent(_parent);
        m_ButtonLink.transform.localPosition = position;
    }

    private void UpdateLinkButton()
    {
        if (null == m_ButtonLink)
            return;

        var nonEmptyLinkUrl = !string.IsNullOrEmpty(m_LinkUrl);
        // A null or empty URL hides the button.
        m_ButtonLink.gameObject.SetActive(nonEmptyLinkUrl);
    }

    
    public void SetCommonBGMode(bool bCommonMode)
    {
        if (bCommonMode)
        {
            m_TextureLocation.mainTexture = m_TextureCommonBG;
            // Common mode shows the shared background cropped to a band of the image starting at v
            // 0.33 and 0.43 high; the other mode clears the texture and uses the full UV range.
            m_TextureLocation.uvRect = new Rect(0, 0.33f, 1, 0.43f);
        }
        else
        {
            m_TextureLocation.mainTexture = null;
            m_TextureLocation.uvRect = new Rect(0, 0, 1, 1);
        }
    }

    private void AdjustHeight( float height )
    {
        // With a texture 400 high and height 100, y = 100 - 200 = -100 and v = 1 - 100 / 400 =
        // 0.75, so the UV rect is shifted to y -0.75 while its x, width and height stay the same.
        var y = height - (float)(heightTexture) / 2f;
        transform.localPosition = Vector3.up * y;


        //######################################
        // UV調整をしてサイズを指定する
        //######################################
        var v = 1f - (float)(height) / (float)(heightTexture);

        Rect rect = m_Texture.uvRect;
        m_Texture.uvRect = new Rect(rect.xMin,-v, rect.width,rect.height);
    }

    private void AdjustLocationHeight(float height)
    {
        heightTextureLocationImage = m_TextureLocation.height;
        m_TextureLocation.transform.localPosition = Vector3.up * height;
        
        // Uses the main texture's cached height: with 400, height 100 and a location image 200
        // high, the gap is 300 and v = 1 - 300 / 200 = -0.5.
        var heightGap = heightTexture - height;
        var v = 1 - ((float)heightGap) / heightTextureLocationImage;
        
        Rect rect = m_TextureLocation.uvRect;
        m_TextureLocation.uvRect = new Rect(rect.xMin, v, rect.width, rect.height);


        //バーをスプライトの底に持ってくる
        m_SpriteBar.transform.localPosition = m_TextureLocation.transform.localPosition + Vector3.down * heightTextureLocationImage;

    }

    //ボタンの画像をセットします
    public void SetNewsButtonImage(string btnImagePath)
    {
        // Does nothing unless the button exists and carries both a UITexture and a UISprite.
        if (null == m_ButtonLink)
            return;
        UITexture TextureButtonLink = m_ButtonLink.gameObject.GetComponent<UITexture>();
        UISprite SpriteButtonLink = m_ButtonLink.gameObject.GetComponent<UISprite>();

        if(null == TextureButtonLink|| null == SpriteButtonLink)
            return;

        //バナーが空だったらschedule画像に戻す
        if (string.IsNullOrEmpty(btnImagePath))
        {
            TextureButtonLink.enabled = false;
            SpriteButtonLink.enabled = true;
        }
        else
        {
            TextureButtonLink.enabled = true;
            SpriteButtonLink.enabled = false;
            // The button is hidden while the image loads. The callback shows it again on success
            // and on failure alike, whatever LinkUrl holds.
            m_ButtonLink.gameObject.SetActive(false);
            Singleton<ResourceManager>.I.LoadAsyncRequest(btnImagePath, this, (asset) =>
            {
                //画像の読み込みに失敗したらscheduleボタンを表示する
                if (null == asset || (null == asset.asset))
                {
                    m_ButtonLink.gameObject.SetActive(true);
                    TextureButtonLink.enabled = false;
                    SpriteButtonLink.enabled = true;
                }
                else
                {
                    m_ButtonLink.gameObject.SetActive(true);
                    TextureButtonLink.mainTexture = asset.asset as Texture2D;
                }
            });

        }
    }

    //ニュースボタンの表示非表示
    public void SetNewsButtonEnable(bool isEnabled)
    {

        // With no URL set, this call changes nothing, so the button stays hidden.
        if (false == string.IsNullOrEmpty(m_LinkUrl))
        {
            m_ButtonLink.gameObject.SetActive(isEnabled);
        }

    }

    //======================================================
    //      ボタン押下イベント
    //======================================================
    public void OnButton(GameObject buttonObj)
    {
        // Buttons are matched by GameObject name, including the trailing space, so the names must
        // match exactly.
        switch (buttonObj.name)
        {
            case "Button (btn_news) ":
                {
                    if (string.IsNullOrEmpty(m_LinkUrl))
                       break;

                    Singleton<NotificationManager>.I.Open(m_LinkUrl);
                    break;
                }
            // Leaves the in-game scene for the portal out-game scene.
            case "Button (btn_multibuttle) ":
                {
                    //ScenePortal へ遷移

                    SceneManager.ChangeOutGame(OutGameManager.Scene.Portal);
                    break;
                }


            default: break;
        }
    }

}
