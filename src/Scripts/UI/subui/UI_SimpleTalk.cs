/*
 * Shows a paged conversation window. Open preloads every distinct face image and mask path through
 * ResourceManager in a coroutine while a frontal collider blocks input, then slides the window in
 * and opens page 0. Each page types its body out with an iTween value tween named "body", whose
 * update callback writes a growing prefix of the text. A page can also start an "auto" tween that
 * advances to the next page after a delay. Tapping the background collider first finishes the
 * typing, and a second tap moves on; opening an index past the last page calls the onComplete
 * passed to Open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UI_SimpleTalk : MonoBehaviour
{
    //==========================================================================================
    [Serializable]
    public class OpenInfo
    {
        /// <summary>
        /// Default is black at 25% alpha; Open applies it to the full-screen background sprite.
        /// </summary>
        public Color                    m_ColorBG           = new Color(0f, 0f, 0f, 0.25f);     // 背景色.
        /// <summary>
        /// Pages are shown in list order; with an empty list, OpenPage(0) calls the completion
        /// callback as soon as loading ends.
        /// </summary>
        public List<PageInfo>           m_PageInfos         = new List<PageInfo>();             // [ページ情報(複数可)].
    }
    //------------------------------------------------------------------------------------------
    [Serializable]
    public class PageInfo
    {
        public string                   m_Image             = string.Empty;                     // 画像.
        public string                   m_ImageMask         = string.Empty;                     // 画像(マスク).
        public Refer.WeaponType         m_ImageWeaponType;                                      // 画像(武器属性).
        public string                   m_Body              = string.Empty;                     // 文章.
        /// <summary>
        /// Local position of the body window, applied again on every OpenPage so each page can
        /// place it differently.
        /// </summary>
        public Vector2                  m_WindowPos         = new Vector2(0f, 300f);            // ウィンドウ位置.
        public Action                   m_OnStart;                                              // コールバック[本文開始].
        public Action                   m_OnEnd;                                                // コールバック[本文終了].
        /// <summary>
        /// Only values above zero start the auto-advance tween, so zero disables it as well as
        /// negatives.
        /// </summary>
        public float                    m_AutoEndTimer      = -1f;                              // 自動終了時間(負数なら自動終了しない！).

        /// <summary>
        /// Fills all three image fields from the card parameters for this character id and returns
        /// the same instance so the call can be chained.
        /// </summary>
        public PageInfo SetCharacter(int cId)
        {
            m_Image             = CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Icon, cId);
            m_ImageMask         = CardModel.Param.GetIconMaskPath(cId);
            m_ImageWeaponType   = CardModel.Param.GetStaticCharacterIconWeaponType(cId);
            return this;
        }

        /// <summary>
        /// Same as the id overload, but takes the image, mask and weapon type from the NPC talk
        /// icon tables.
        /// </summary>
        public PageInfo SetCharacter(CardModel.Param.NPCIndex npcIndex)
        {
            m_Image             = CardModel.Param.GetNPCTalkIconPath(npcIndex);
            m_ImageMask         = CardModel.Param.GetNPCTalkIconMaskPath(npcIndex);
            m_ImageWeaponType   = CardModel.Param.GetNPCTalkIconWeaponType(npcIndex);
            return this;
        }
    }

    //==========================================================================================
    [SerializeField] private GameObject     m_ObjWindow;
    [SerializeField] private UISprite       m_SpriteBG;
    [SerializeField] private UISprite       m_SpriteBodyBG;
    [SerializeField] private UILabel        m_LabelBody;
    [SerializeField] private UI_FaceIcon    m_FaceIcon;

    public  OpenInfo                        m_OpenInfo;
    /// <summary>
    /// Set by Open and invoked by OpenPage once the requested page index reaches the page count.
    /// </summary>
    private System.Action                   m_OnComplete;
    /// <summary>
    /// Current page index; both the background tap and the auto-advance callback open m_Page + 1
    /// from it.
    /// </summary>
    private int                             m_Page;
    /// <summary>
    /// Text of the current page, read by the typing callbacks through this field rather than from
    /// the page object.
    /// </summary>
    private string                          m_Body;
    /// <summary>
    /// Set by LoadPageData; IconUpdate looks up textures in it by path, which works because Open
    /// calls OpenPage only after loading finishes.
    /// </summary>
    private AssetsModel                     assets;

    /// <summary>
    /// Used as the iTween speed over the range 0 to body length, so at 20 a 40-character body takes
    /// about 2 seconds.
    /// </summary>
    public float    m_TestBodySpeed     = 20f;

    //------------------------------------------------------------------------------------------
    public void Open(OpenInfo openInfo, Action onComplete)
    {
        m_OpenInfo      = openInfo;
        m_OnComplete    = onComplete;

        m_SpriteBG.color = m_OpenInfo.m_ColorBG;

        // Kept hidden while assets load so an empty page never shows.
        m_ObjWindow.SetActive(false);
        StartCoroutine(LoadPageData(() => {
            m_ObjWindow.SetActive(true);

            OpenPage(0);

            // オープン演出(個別).
            m_ObjWindow.transform.localPosition = Vector3.right * 50f;
            // Slides the window from 50 units right back to its local origin over 0.75 seconds,
            // ignoring time scale.
            iTween.MoveTo(m_ObjWindow, iTween.Hash(
                              "position", Vector3.zero, "time", 0.75f,
                              "islocal", true, "ignoretimescale", true));
        }));
    }

    private IEnumerator LoadPageData(System.Action onComplete)
    {
        // Blocks input during loading; cleared again once the load callback has run.
        UIManager.I.CommonUI.FrontalCollider = true;

        // パス抽出.
        List<string> paths = new List<string>();
        // Collects image and mask paths, skipping empty ones and duplicates, so a portrait shared
        // by several pages is requested once.
        foreach (PageInfo info in m_OpenInfo.m_PageInfos) {
            // プロフィール写真.
            if (!string.IsNullOrEmpty(info.m_Image) && !paths.Contains(info.m_Image)) {
                paths.Add(info.m_Image);
            }

            // プロフィール写真(マスク).
            if (!string.IsNullOrEmpty(info.m_ImageMask) && !paths.Contains(info.m_ImageMask)) {
                paths.Add(info.m_ImageMask);
            }
        }

        // 読み込み.
        bool isWait = true;
        // The callback stores the loaded assets and clears isWait; the coroutine polls that flag
        // below.
        ResourceManager.I.LoadAsyncRequest(paths, this, (a) => {
            assets = a;

            isWait = false;
        }, true);

        // Checks once per frame with no timeout, so input stays blocked until the load callback
        // runs.
        while (isWait) {
            yield return new WaitForEndOfFrame();
        }

        UIManager.I.CommonUI.FrontalCollider = false;

        if (onComplete != null) {
            onComplete();
        }
    }

    //==========================================================================================
    public void OpenPage(int page)
    {
        m_Page = page;
        // Any index at or beyond the page count ends the conversation instead of showing a page.
        if (m_Page < m_OpenInfo.m_PageInfos.Count) {
            PageInfo pageInfo = m_OpenInfo.m_PageInfos[m_Page];

            // ウィンドウ座標.
            m_SpriteBodyBG.gameObject.SetActive(true);
            m_SpriteBodyBG.transform.localPosition = pageInfo.m_WindowPos;

            // 本文設定.
            m_Body = pageInfo.m_Body;
            System.Action cbStart = () => {
                if (pageInfo.m_OnStart != null) {
                    pageInfo.m_OnStart();
                }
            };

            // The tween value is truncated to a prefix length. The sound plays only when the
            // prefix grows and its new length is a multiple of 3: going from 5 to 6 characters
            // plays it, 6 to 7 does not.
            System.Action<float> onBodyUpdate = (v) => {
                int num = (int)v;

                // SE.
                if (num > m_LabelBody.text.Length && num % Mathf.Max(1, 3) == 0) {
                    SoundManager.I.Play(SoundManager.SE.text);
                }

                // num stays within 0 and the body length because the tween runs from 0 to
                // m_Body.Length.
                m_LabelBody.text = m_Body.Substring(0, num);
            };

            // On completion, or on StopAndComplete, runs the page's OnEnd and then writes the full
            // text in case the last update fell short.
            System.Action cbEnd = () => {
                if (pageInfo.m_OnEnd != null) {
                    pageInfo.m_OnEnd();
                }

                // アニメーション完了.
                onBodyUpdate(m_Body.Length);
            };

            // Clears the label first so the length comparison in the sound check starts from zero.
            onBodyUpdate(0);
            // Stops the previous page's typing tween so two tweens never write the same label.
            iTween.StopByName(m_ObjWindow, "body");
            iTween.ValueTo(m_ObjWindow, iTween.Hash(
                               "name", "body",
                               "from", 0, "to", m_Body.Length,
                               "speed", m_TestBodySpeed,
                               "ignoretimescale", true,
                               "onstart", cbStart,
                               "onupdate", onBodyUpdate,
                               "oncomplete", cbEnd
                               ));

            // Stopped on every page, so a page without an auto-end timer cancels any pending
            // auto-advance from the page before.
            iTween.StopByName(m_ObjWindow, "auto");
            if (pageInfo.m_AutoEndTimer > 0f) {
                // Completing an unfinished body first runs its OnEnd, so callbacks fire in order
                // before the next page opens.
                System.Action cbAutoEnd = () => {
                    if (iTween.IsRunningByName(m_ObjWindow, "body")) {
                        iTween.StopAndCompleteByName(m_ObjWindow, "body");
                    }

                    OpenPage(m_Page + 1);
                };

                // The 0-to-1 value is only a timer; what matters is its completion after
                // m_AutoEndTimer seconds.
                iTween.ValueTo(m_ObjWindow, iTween.Hash(
                                   "name", "auto",
                                   "from", 0, "to", 1,
                                   "time", pageInfo.m_AutoEndTimer,
                                   "ignoretimescale", true,
                                   "onupdate", "dummy",
                                   "oncomplete", cbAutoEnd
                                   ));
            }

            // プロフィール写真.
            m_FaceIcon.gameObject.SetActive(!String.IsNullOrEmpty(pageInfo.m_Image));
            // IconUpdate hides the icon and shows it again only if both textures load, so it has
            // the last word on visibility.
            IconUpdate(pageInfo);
        } else {
            if (m_OnComplete != null) {
                m_OnComplete();
            }
        }
    }

    //==========================================================================================
    private void IconUpdate(PageInfo pageInfo)
    {
        List<string> paths = new List<string>();
        paths.Add(pageInfo.m_Image);
        paths.Add(pageInfo.m_ImageMask);

        // まずは全非表示.
        m_FaceIcon.gameObject.SetActive(false);

        // 画像(プロフィール写真).
        AssetModel assetFace = assets.results[pageInfo.m_Image];
        // A null face entry leaves the icon hidden, because of the SetActive(false) above.
        if (assetFace == null) {
            return;
        }

        // 画像(マスク).
        AssetModel assetMask = assets.results[pageInfo.m_ImageMask];
        if (assetMask == null) {
            return;
        }

        // 画像適応.
        m_FaceIcon.Setup(
            assetFace.asset  as Texture2D, assetMask.asset as Texture2D
            );

        // カード属性を武器属性に変換して、背景.
        m_FaceIcon.SetBG(pageInfo.m_ImageWeaponType);

        // エボリューション(表示無し).
        m_FaceIcon.SetEvol(0);

        // 希少度(表示無し).
        m_FaceIcon.SetRare(0);

        // Shown only after textures, background, evolution and rarity are all set.
        m_FaceIcon.gameObject.SetActive(true);
    }

    //==========================================================================================
    public void OnButton(GameObject buttonObj)
    {
        // Dispatches on the clicked object's name; "BG Collider" is the only name handled.
        switch (buttonObj.name) {
        case "BG Collider":
            {
                // The first tap completes the typing through the tween's completion callback, and
                // a later tap advances the page.
                if (iTween.IsRunningByName(m_ObjWindow, "body")) {
                    iTween.StopAndCompleteByName(m_ObjWindow, "body");
                    break;
                }

                OpenPage(m_Page + 1);
            } break;
        }
    }

    //==========================================================================================
}
