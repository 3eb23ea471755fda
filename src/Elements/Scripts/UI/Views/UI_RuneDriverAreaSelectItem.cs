/*
 * Shows one banner in the area carousel, either a real area or a jump to the previous or next
 * world, depending on which Open overload ran. LateUpdate polls every frame, and while the item is
 * active, not loading and still without a banner texture, it requests its images from
 * ResourceManager. The completion callback fills the textures, may add a New icon, or starts the
 * coroutine that cross-fades an unknown banner into the real one. m_isLoading gates the polling:
 * an empty result clears it so the request repeats, while a finished load leaves it set so no
 * further request is made.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UI_RuneDriverAreaSelectItem : MonoBehaviour
{
    [SerializeField]
    private UITexture m_TextureImg;
    [SerializeField]
    private UITexture m_TextureCapture;
    [SerializeField]
    private UISprite m_SpriteBG;
    [SerializeField]
    private UIPanel m_Panel;
    [SerializeField]
    private UIDragScrollView m_DragScrollView;
    [SerializeField]
    private UITexture m_TextureFade;
    [SerializeField]
    private float fadeSpeed = 0.1f;
    [SerializeField]
    private UISprite m_SpriteClear;
    [SerializeField]
    private UISprite m_SpriteComplete;
    /// <summary>
    /// Asset names for the banner and chapter images of a closed area and for the two world-change
    /// banners; WorldModel turns them into paths.
    /// </summary>
    private readonly string UNKNOWN_BANNER_ASSET = "runeDriverBannerUnknown";
    private readonly string UNKNOWN_CHAPTER_ASSET = "driverChapterUnknown";
    private readonly string PREV_WORLD_BANNER_ASSET = "runeDriverBannerPrevWorld";
    private readonly string NEXT_WORLD_BANNER_ASSET = "runeDriverBannerNextWorld";
    [SerializeField]
    private Transform m_NewRoot;
    [SerializeField]
    protected UITexture m_TextureBadge;
    [SerializeField]
    protected UILabel m_LabelBadgeText;

    /// <summary>
    /// Null for world-change items; IsPrevWorld and IsNextWorld test this together with
    /// m_changeState.
    /// </summary>
    private AreaModel.Param m_areaInfo;
    private System.Action<AreaModel.Param> m_onTouchArea;
    private System.Action m_onTouchWorldChange;
    private System.Action m_onCompleteOpenNewArea; 
    /// <summary>
    /// True from a request until its callback, and left true after a completed load so LateUpdate
    /// stops requesting.
    /// </summary>
    private bool m_isLoading = false;
    private UI_NewIcon m_NewUI;
    public enum ChangeWorldState
    {
        None,
        Prev,
        Next,
    }
    private ChangeWorldState m_changeState;
    private bool IsChangeWorld
    {
        get
        {
            return (IsPrevWorld || IsNextWorld);
        }
    }

    private bool IsPrevWorld
    {
        get
        {
            return (m_areaInfo == null && m_changeState == UI_RuneDriverAreaSelectItem.ChangeWorldState.Prev);
        }
    }

    private bool IsNextWorld
    {
        get
        {
            return (m_areaInfo == null && m_changeState == UI_RuneDriverAreaSelectItem.ChangeWorldState.Next);
        }
    }
    /// <summary>
    /// Set by the area Open and cleared when PlayNewAreaOpenEffect finishes; it decides which
    /// assets are requested and whether the callback runs the open effect.
    /// </summary>
    private bool m_isNeedNewAreaOpenEffect = false;

    /// <summary>
    /// Drops texture references and destroys the New icon if one was made. It also releases
    /// resources loaded for this item, but only while the ResourceManager singleton is still valid.
    /// </summary>
    private void OnDestroy()
    {
        m_TextureCapture.mainTexture = null;
        m_TextureImg.mainTexture = null;
        m_TextureBadge.mainTexture = null;

        if (m_NewUI != null)
        {
            Destroy(m_NewUI.gameObject);
            m_NewUI = null;
        }
        if (Singleton<ResourceManager>.IsValid() == true)
        {
            Singleton<ResourceManager>.I.Unload(this);
        }
    }

    /// <summary>
    /// Links the item to the shared scroll view for dragging. It shows the clear or complete mark
    /// from the area's progress and hides the badge until this item becomes centered.
    /// </summary>
    public void Open(AreaModel.Param param, UIScrollView parent, System.Action<AreaModel.Param> onTouch, bool isNeedNewAreaOpenEffect, System.Action onCompleteNewAreaOpenEffect = null)
    {
        m_DragScrollView.scrollView = parent;
        m_areaInfo = param;
        m_onTouchArea = onTouch;
        m_onCompleteOpenNewArea = onCompleteNewAreaOpenEffect;
        SetProgressBadge(true);
        m_TextureBadge.gameObject.SetActive(false);
        m_isNeedNewAreaOpenEffect = isNeedNewAreaOpenEffect;
    }

    /// <summary>
    /// For this overload m_areaInfo stays null, so only the world-change callback fires on touch.
    /// Progress marks are hidden directly rather than through SetProgressBadge, which reads
    /// m_areaInfo.
    /// </summary>
    public void Open(ChangeWorldState state, UIScrollView parent, System.Action onTouch)
    {
        m_DragScrollView.scrollView = parent;
        m_changeState = state;
        m_onTouchWorldChange = onTouch;
        m_SpriteClear.gameObject.SetActive(false);
        m_SpriteComplete.gameObject.SetActive(false);
    }

    public void LateUpdate()
    {
        if (m_areaInfo != null)
        {
            if (IsNeedDownloadAsset())
            {
                DownloadRequest();
            }
        }
        else if (IsChangeWorld && IsNeedDownloadAsset())
        {
            DownloadRequestWorldChange();
        }
    }

    /// <summary>
    /// A null banner texture is the only signal that loading is still needed; inactive items wait
    /// until they are shown.
    /// </summary>
    private bool IsNeedDownloadAsset()
    {
        if (this.gameObject.activeSelf == false)
        {
            return false;
        }
        if (m_isLoading == true)
        {
            return false;
        }
        if (m_TextureImg.mainTexture == null)
        {
            return true;
        }
        return false;
    }

    private void DownloadRequest()
    {
        // Event areas request nothing and never set m_isLoading, so this check runs again on every
        // frame.
        if (m_areaInfo.IsEvent)
        {
            return;
        }

        List<string> cacheURLs = new List<string>();
        // The open effect needs both the real art and the unknown placeholder art to cross-fade
        // between, plus the badge if the area has one; closed areas load only the placeholders.
        if (m_isNeedNewAreaOpenEffect)
        {
            GetAreaAssetPaths(cacheURLs);
            GetClosedAreaAssetPaths(cacheURLs);
            if (m_areaInfo.HasRuneDriverBadge)
            {
                cacheURLs.Add(WorldModel.GetImageAreaBadgePath(m_areaInfo.runeDriverBadgeImg));
            }
        }
        else if (m_areaInfo.IsAreaCloseStatus)
        {
            GetClosedAreaAssetPaths(cacheURLs);
        }
        else
        {
            GetAreaAssetPaths(cacheURLs);
            if (m_areaInfo.HasRuneDriverBadge)
            {
                cacheURLs.Add(WorldModel.GetImageAreaBadgePath(m_areaInfo.runeDriverBadgeImg));
            }
        }

        m_isLoading = true;
        // Passes this item as the owner argument, the same object OnDestroy later passes to
        // Unload.
        Singleton<ResourceManager>.I.LoadAsyncRequest(cacheURLs, this, OnCompleteDownloadRequest, true, false);
    }

    private void GetAreaAssetPaths(List<string> paths)
    {
        string bannerPath = WorldModel.GetImageAreaBannerPath(m_areaInfo.runeDriverBannerImg);
        string chapterPath = WorldModel.GetImageAreaChapterPath(m_areaInfo.runeDriverChapterImg);
        paths.Add(bannerPath);
        paths.Add(chapterPath);
    }

    private void GetClosedAreaAssetPaths(List<string> paths)
    {
        string bannerPath = WorldModel.GetImageAreaBannerPath(UNKNOWN_BANNER_ASSET);
        string chapterPath = WorldModel.GetImageAreaChapterPath(UNKNOWN_CHAPTER_ASSET);
        paths.Add(bannerPath);
        paths.Add(chapterPath);
    }

    private void OnCompleteDownloadRequest(AssetsModel asset)
    {
        m_isLoading = false;
        // Unity's overloaded equality makes a destroyed item compare equal to null, so a callback
        // that arrives after destruction stops here.
        if (this == null)
        {
            return;
        }

        // On an empty result m_isLoading stays false, so LateUpdate sends the request again on a
        // later frame.
        if (asset == null || asset.results == null)
        {
            return;
        }

        // A New status adds the UI_NewIcon prefab under m_NewRoot, with the sprite named
        // UI_NewIcon at depth 15 and every other sprite at depth 16.
        if (m_areaInfo.AreaStatus == AreaModel.Param.Status.New)
        {
            GameObject newEffectObj = (GameObject)Instantiate(Resources.Load("UI/Prefabs/Common/UI_NewIcon"));
            newEffectObj.transform.SetParent(m_NewRoot);
            newEffectObj.transform.localScale = Vector3.one;
            newEffectObj.transform.localPosition = Vector3.zero;
            UISprite[] sprites = newEffectObj.GetComponentsInChildren<UISprite>(true);
            foreach (UISprite sprite in sprites)
            {
                if (sprite.name == "UI_NewIcon")
                {
                    sprite.depth = 15;
                }
                else
                {
                    sprite.depth = 16;
                }
            }
            m_NewUI = newEffectObj.GetComponent<UI_NewIcon>();
            m_NewUI.PlayAnimation();
        }

        // A pending open effect takes priority over the closed state, which takes priority over
        // normal setup; this matches the asset set that DownloadRequest chose.
        if (m_isNeedNewAreaOpenEffect)
        {
            StartCoroutine(PlayNewAreaOpenEffect(asset));
        }
        else if (m_areaInfo.IsAreaCloseStatus)
        {
            string banner = WorldModel.GetImageAreaBannerPath(UNKNOWN_BANNER_ASSET);
            if (asset.results.ContainsKey(banner))
            {
                m_TextureImg.mainTexture = (Texture2D)asset.results[banner].asset;
            }
            string capture = WorldModel.GetImageAreaChapterPath(UNKNOWN_CHAPTER_ASSET);
            if (asset.results.ContainsKey(capture))
            {
                m_TextureCapture.mainTexture = (Texture2D)asset.results[capture].asset;
            }
        }
        else
        {
            SetupUI(asset);
        }
        // Leaves loading set so IsNeedDownloadAsset keeps returning false; if an expected key was
        // missing and the banner is still null, no further request is made.
        m_isLoading = true;
    }

    /// <summary>
    /// The banner and chapter are set only if their keys are in the results, while the badge
    /// texture is read directly and its label is taken from the area.
    /// </summary>
    private void SetupUI(AssetsModel asset)
    {
        // Chage images.
        string banner = WorldModel.GetImageAreaBannerPath(m_areaInfo.runeDriverBannerImg);
        if (asset.results.ContainsKey(banner))
        {
            m_TextureImg.mainTexture = (Texture2D)asset.results[banner].asset;
        }
        string capture = WorldModel.GetImageAreaChapterPath(m_areaInfo.runeDriverChapterImg);
        if (asset.results.ContainsKey(capture))
        {
            m_TextureCapture.mainTexture = (Texture2D)asset.results[capture].asset;
        }

        if (m_areaInfo.HasRuneDriverBadge)
        {
            m_TextureBadge.mainTexture = (Texture2D)asset.results[WorldModel.GetImageAreaBadgePath(m_areaInfo.runeDriverBadgeImg)].asset;
            m_TextureBadge.MakePixelPerfect();
            m_LabelBadgeText.text = m_areaInfo.runeDriverBadgeTxt;
        }
    }

    private void DownloadRequestWorldChange()
    {
        if (IsChangeWorld == false)
        {
            return;
        }

        List<string> cacheURLs = new List<string>();
        if (IsPrevWorld)
        {
            string banner = WorldModel.GetImageAreaBannerPath(PREV_WORLD_BANNER_ASSET);
            cacheURLs.Add(banner);
        }
        else if (IsNextWorld)
        {
            string banner = WorldModel.GetImageAreaBannerPath(NEXT_WORLD_BANNER_ASSET);
            cacheURLs.Add(banner);
        }

        m_isLoading = true;
        Singleton<ResourceManager>.I.LoadAsyncRequest(cacheURLs, this, OnCompleteDownloadRequestWorldChange, true, false);
    }

    private void OnCompleteDownloadRequestWorldChange(AssetsModel asset)
    {
        m_isLoading = false;
        if (this == null)
        {
            return;
        }

        if (asset == null || asset.results == null)
        {
            return;
        }

        string banner = string.Empty;
        if (IsPrevWorld)
        {
            banner = WorldModel.GetImageAreaBannerPath(PREV_WORLD_BANNER_ASSET);
        }
        else if (IsNextWorld)
        {
            banner = WorldModel.GetImageAreaBannerPath(NEXT_WORLD_BANNER_ASSET);
        }
        if (asset.results.ContainsKey(banner))
        {
            m_TextureImg.mainTexture = (Texture2D)asset.results[banner].asset;
        }
        m_isLoading = true;
    }

    public void SetAlpha(float alpha)
    {
        // Only the background sprite follows the list-wide alpha; the banner textures are left as
        // they are.
        Color color = new Color(1.0f, 1.0f, 1.0f, alpha);
        m_SpriteBG.color = color;
    }

    public void SetFadeAlpha(float alpha)
    {
        // The distance passed by the select view becomes the alpha of a black overlay, clamped to
        // 0..1, so items one unit or more from the center are fully covered.
        float clampAlpha = Mathf.Clamp01(alpha);
        m_TextureFade.color = new Color(0, 0, 0, clampAlpha);
        return;
    }

    public void SetPanelDepth(int val)
    {
        m_Panel.depth = val;
    }

    public void SetBadgeEnable(bool enable)
    {
        // Items without an area or without a badge ignore this; the activeSelf check avoids
        // redundant SetActive calls.
        if (m_areaInfo == null || !m_areaInfo.HasRuneDriverBadge)
        {
            return;
        }
        if (m_TextureBadge.gameObject.activeSelf == enable)
        {
            return;
        }
        m_TextureBadge.gameObject.SetActive(enable);
    }

    public string GetAreaName()
    {
        if (IsPrevWorld)
        {
            return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WORLD_PREV_MAP);
        }
        else if (IsNextWorld)
        {
            return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WORLD_NEXT_MAP);
        }
        if (m_areaInfo == null)
        {
            return string.Empty;
        }
        // Closed areas and areas that need an update show the unknown-area message instead of
        // their real name.
        if (m_areaInfo.AreaStatus == AreaModel.Param.Status.Closed || 
            m_areaInfo.AreaStatus == AreaModel.Param.Status.UpdateRequired)
        {
            return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WORLD_UNKNOWN_AREA);
        }
        return m_areaInfo.name;
    }

    /// <summary>
    /// Responds only to the object named BG. Area items pass their area to m_onTouchArea and world
    /// items call m_onTouchWorldChange, since each Open overload sets only one of the two.
    /// </summary>
    private void OnButton(GameObject obj)
    {
        switch (obj.name)
        {
            case "BG":
                {
                    if (m_onTouchArea != null)
                    {
                        m_onTouchArea(m_areaInfo);
                    }
                    if (m_onTouchWorldChange != null)
                    {
                        m_onTouchWorldChange();
                    }
                }
                break;
        }
    }

    public IEnumerator PlayNewAreaOpenEffect(AssetsModel asset)
    {
        // Clones of the banner and chapter textures carry the unknown art one depth above the
        // originals, so they cover the real art while it fades in underneath.
        UITexture textureImgBefore = Util.Clone(m_TextureImg.gameObject).GetComponent<UITexture>();
        UITexture textureChapterBefore = Util.Clone(m_TextureCapture.gameObject).GetComponent<UITexture>();

        string textureAreaPath = WorldModel.GetImageAreaBannerPath(UNKNOWN_BANNER_ASSET);
        string textureChapterPath = WorldModel.GetImageAreaChapterPath(UNKNOWN_CHAPTER_ASSET);

        textureImgBefore.mainTexture = (Texture2D)asset.results[textureAreaPath].asset;
        textureChapterBefore.mainTexture = (Texture2D)asset.results[textureChapterPath].asset;

        // エリアリスト向けのsortingOrder坂
        textureImgBefore.depth += 1;
        textureChapterBefore.depth += 1;

        // Hides the clear marks, badge and New icon for the length of the effect;
        // SetOptionalUIEnable(true) restores them at the end.
        SetOptionalUIEnable(false);

        SetupUI(asset);

        m_TextureImg.alpha = 0f;
        m_TextureCapture.alpha = 0f;

        // The wait below ends on whichever of PlayAction's two callbacks runs, and it polls once
        // per fixed update.
        bool playActionPreloadComplete = false;
        DailyBonusModel.LoginEvent effectData = Singleton<GlobalDataManager>.I.LoginEventInOtherSceneData;
        Singleton<OutGameManager>.I.PlayAction(effectData.action, () =>
        {
            playActionPreloadComplete = true;
        }, () =>
        {
            playActionPreloadComplete = true;
        });

        while (playActionPreloadComplete == false)
        {
            yield return new WaitForFixedUpdate();
        }

        yield return new WaitForSeconds(1.0f);

        float alpha = 0;
        // Each fixed update adds fadeSpeed to the real art's alpha and takes it from the clones;
        // with the default of 0.1 this takes about ten steps, and alpha is then forced to exactly
        // 1.
        while (alpha < 0.99f)
        {
            alpha += fadeSpeed;
            m_TextureImg.alpha = alpha;
            m_TextureCapture.alpha = alpha;
            textureImgBefore.alpha = 1f - alpha;
            textureChapterBefore.alpha = 1f - alpha;
            yield return new WaitForFixedUpdate();
        }

        yield return new WaitForSeconds(1.0f);

        alpha = 1f;
        m_TextureImg.alpha = alpha;
        m_TextureCapture.alpha = alpha;

        Object.Destroy(textureImgBefore.gameObject);
        Object.Destroy(textureChapterBefore.gameObject);

        if (string.IsNullOrEmpty(effectData.message) == false)
        {
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, effectData.message, null, false);
        }
        // Restores the optional UI and clears the effect flag so later loads use normal setup. It
        // then records the tutorial as done and invokes the completion callback.
        SetOptionalUIEnable(true);
        m_isNeedNewAreaOpenEffect = false;
        Singleton<GlobalDataManager>.I.SetNewStoryAreaOpenTutorialDone();
        Util.SafeInvoke(m_onCompleteOpenNewArea);
       
        yield break;
    }

    private void SetOptionalUIEnable(bool enable)
    {
        SetProgressBadge(enable);
        m_TextureBadge.gameObject.SetActive(enable);
        if(m_NewUI != null)
        {
            m_NewUI.gameObject.SetActive(enable);
        }
    }

    /// <summary>
    /// The clear mark shows when an area is cleared but not complete, and the complete mark alone
    /// shows when it is complete; for example, an area that is both cleared and complete gets only
    /// the complete mark.
    /// </summary>
    private void SetProgressBadge(bool enable)
    {
        if (enable)
        {
            bool cleared = m_areaInfo.hasAreaCleard;
            bool allCleared = m_areaInfo.IsNormalAreaComplete;
            m_SpriteClear.gameObject.SetActive(cleared && !allCleared);
            m_SpriteComplete.gameObject.SetActive(allCleared);
        }
        else
        {
            m_SpriteClear.gameObject.SetActive(false);
            m_SpriteComplete.gameObject.SetActive(false);
        }
    }
}
