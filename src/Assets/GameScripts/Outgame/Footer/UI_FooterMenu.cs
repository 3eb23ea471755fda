/*
 * Runs the footer bar, which holds main buttons indexed by FooterMainCategory value and tracks
 * which one has its sub-button list open, with MAX meaning none. Open passes the global footer
 * data to every main button, closes all lists, places the tutorial finger and lights the button
 * that matches the current out-game scene. Opening a list shows a full-height background and a
 * close button. Tapping the background, or sliding the bar with ScreenIn and ScreenOut, closes
 * every list again. Both slides use one tween name, so IsEnableOpenSubButtonList can tell whether
 * a slide is still running.
 */
using UnityEngine;

/// <summary>
/// フッターメニュー
/// </summary>
public class UI_FooterMenu : MonoBehaviour
{
    const string SCREEN_ANIM_NAME = "ScreenAnimation";  // アニメーション名
    public static readonly float m_subButtonSizeY = 140.0f;         // １個当たりのボタンの高さ
    public static readonly float m_subButtonOpenTime = 0.1f;        // 開く時間
    public static readonly float m_subButtonOpenTimeSpeed = 0.02f;  // 三人合わせの時の遅延時間

    public static readonly float m_subButtonListInitPosY;

    // メインボタンの種類
    public enum FooterMainCategory
    {
        QUEST = 0,      // クエスト
        TOWN,          // 街
        PARTY,          // パーティ
        PORTAL,         // 祠
        GACHA,          // ガチャ
        MAX,
    };

    [SerializeField]
    private UISprite m_backGround = null;
    [SerializeField]
    private UI_FooterMenu.FooterMainCategory m_currentSelectCategory = UI_FooterMenu.FooterMainCategory.MAX;
    public Transform SubButtonRuneDriverFingerPos;
    public UI_Finger TutorialFinger = null;
    [SerializeField]
    private GameObject m_CloseButton = null;

    [SerializeField]
    private UI_FooterMainButton[] m_mainButtons = new UI_FooterMainButton[(int)FooterMainCategory.MAX];

    //----------------------------------------------------
    // 開く
    public void Open()
    {
        // Every main button receives the same global footer data before the lists are reset, the
        // finger is placed and the select light is set.
        BaseModel.FooterData footerData = Singleton<GlobalDataManager>.I.m_FooterData;

        // メインボタン

        for (int i = 0; i < m_mainButtons.Length; i++)
        {
            m_mainButtons[i].Open(footerData);
        }

        ResetList();

        SetupTutorialFinger();

        SetupSelectLight();

        // 背景の高さを
        m_backGround.height = Singleton<UIManager>.I.ScreenHeight;
    }

    // リスト初期化
    public void ResetList()
    {
        // MAX marks that no sub-button list is open; OpenSubButtonList checks for it to know when
        // the background and close button must be shown again.
        m_currentSelectCategory = FooterMainCategory.MAX;
        m_backGround.gameObject.SetActive(false);
        m_CloseButton.SetActive(false);

        for (int i = 0; i < (int)FooterMainCategory.MAX; i++)
        {
            ChangeSubButtonListEnable(i, false);
        }
    }

    //----------------------------------------------------
    // スライダーついている場所を管理
    private void SetupSelectLight()
    {
        // Scenes not listed keep index 0, so any other scene lights the QUEST button. The button
        // at the chosen index is lit and every other one is turned off.
        int selectIndex = 0;

        switch ( Singleton<OutGameManager>.I.GetCurrentScene() )
        {
            case OutGameManager.Scene.Area:
                selectIndex = (int)FooterMainCategory.QUEST;
                break;

            case OutGameManager.Scene.Town:
                selectIndex = (int)FooterMainCategory.TOWN;
                break;

            case OutGameManager.Scene.Inn:
                selectIndex = (int)FooterMainCategory.PARTY;
                break;

            case OutGameManager.Scene.Portal:
                selectIndex = (int)FooterMainCategory.PORTAL;
                break;

            case OutGameManager.Scene.Gacha:
                selectIndex = (int)FooterMainCategory.GACHA;
                break;
        }

        for (int i = 0; i < m_mainButtons.Length; i++)
        {
            m_mainButtons[i].ChangeSelectLightEnable(i == selectIndex);
        }
    }

    //----------------------------------------------------
    // 通知マークの整理
    public void SetupNotificationIcons()
    {
        for (int i = 0; i < m_mainButtons.Length; i++)
        {
            m_mainButtons[i].SetupNotificationIcon();
        }
    }

    //----------------------------------------------------
    /// <summary>
    /// チュートリアル関連処理
    /// </summary>
	private void SetupTutorialFinger()
    {
        // 既にあったら消す
        if (TutorialFinger != null)
        {
            // Destroying the previous finger here removes it even when no button needs one this
            // time.
            Destroy(TutorialFinger.gameObject);
            TutorialFinger = null;
        }

        for (int i = 0; i < m_mainButtons.Length; i++)
        {
            // CreateFinger replaces any existing finger, so if several buttons need one, only the
            // last in array order keeps it.
            if (m_mainButtons[i].IsNeedTutorialFinger())
            {
                CreateFinger(m_mainButtons[i].transform);
            }
        }
    }

    //----------------------------------------------------

    public void CreateFinger(Transform parent)
    {
        if (TutorialFinger != null)
        {
            Destroy(TutorialFinger.gameObject);
            TutorialFinger = null;
        }

        // After reparenting, the local scale is reset to one and the finger is placed 75 units
        // above the button's origin, so its size and offset are the same for every parent button.
        var finger = UI_Finger.Create();
        finger.transform.SetParent(parent);
        finger.transform.localScale = Vector3.one;
        finger.transform.localPosition = Vector3.up * 75.0f;
        TutorialFinger = finger.GetComponent<UI_Finger>();
    }


    //---------------------------------------------
    // 現在選択されているメニューかどうか
    public bool IsCurrentSelectCategory(UI_FooterMenu.FooterMainCategory selectCategory)
    {
        return m_currentSelectCategory == selectCategory;
    }

    //-----------------------------------------------
    // 背景が押された時
    public void OnBackGround(GameObject buttonObj)
    {
        // サブボタン一覧を閉じる
        // 全部を無効にする
        ResetList();
    }

    //----------------------------------------------------
    // アニメーション中かどうか
    public bool IsEnableOpenSubButtonList()
    {
        // True while no tween named ScreenAnimation runs on this object, meaning the bar is not in
        // the middle of sliding in or out.
        return !iTween.IsRunningByName(this.gameObject, SCREEN_ANIM_NAME);
    }

    //----------------------------------------------------
    // サブボタン一覧を開く
    public void OpenSubButtonList(FooterMainCategory category)
    {
        // 一個前の状態を閉じる
        if (m_currentSelectCategory == FooterMainCategory.MAX)
        {
            // The background and close button are switched on only when coming from the closed
            // state; when moving from one category to another they are already visible.
            m_backGround.gameObject.SetActive(true);
            m_CloseButton.SetActive(true);
        }

        // The new list is opened before the previous one is closed. When nothing was open the
        // previous index is MAX, which the length check in ChangeSubButtonListEnable skips.
        ChangeSubButtonListEnable((int)category, true);
        ChangeSubButtonListEnable((int)m_currentSelectCategory, false);

        m_currentSelectCategory = category;
    }

    //----------------------------------------------------
    private void ChangeSubButtonListEnable(int categoryIndex, bool enable)
    {
        // Indices at or past the array length are ignored; with the default array of MAX entries,
        // this makes MAX, the nothing-open value, a no-op.
        if (categoryIndex >= m_mainButtons.Length)
        {
            return;
        }

        if (enable)
        {
            m_mainButtons[categoryIndex].OpenSubButtonList();
        }
        else
        {
            m_mainButtons[categoryIndex].CloseSubButtonList();
        }
    }

    //----------------------------------------------------
    // 画面入る
    public void ScreenIn(float time = 1.0f)
    {
        // A slide that is already running is stopped first so it doesn't keep moving the bar
        // against the new tween; then the lists are closed and the button anchors restored.
        iTween.StopByName(this.gameObject, SCREEN_ANIM_NAME);

        // 全部のサブボタン無効
        ResetList();


        for (int i = 0; i < m_mainButtons.Length; i++)
        {
            m_mainButtons[i].InitAnchorPos();
        }

        // 入るアニメーション
        if (time == 0.0f)
        {
            // With a time of exactly 0 the bar jumps straight to y 0. Any other time starts it 250
            // units lower and eases it up to 0 over that many seconds, one by default.
            this.transform.localPosition = Vector3.zero;
        }
        else
        {
            this.transform.localPosition = new Vector3(0.0f, -250.0f);

            iTween.MoveTo(this.gameObject,
                iTween.Hash("name", SCREEN_ANIM_NAME
                            , "y", 0.0f
                            , "islocal", true
                            , "time", time
                            , "easetype", iTween.EaseType.easeOutQuad
                            ));
        }
    }

    //----------------------------------------------------
    // 画面出る
    public void ScreenOut(float time = 1.0f)
    {
        iTween.StopByName(this.gameObject, SCREEN_ANIM_NAME);

        // 全部のサブボタン無効
        ResetList();

        for (int i = 0; i < m_mainButtons.Length; i++)
        {
            m_mainButtons[i].InitAnchorPos();
        }

        // 出るアニメーション
        if (time == 0.0f)
        {
            // Mirrors ScreenIn: a time of 0 jumps to the hidden position 250 units down, and any
            // other time starts at y 0 and eases down to -250.
            this.transform.localPosition = new Vector3(0.0f, -250.0f);
        }
        else
        {
            this.transform.localPosition = Vector3.zero;

            iTween.MoveTo(this.gameObject,
                iTween.Hash("name", SCREEN_ANIM_NAME
                            , "y", -250.0f
                            , "islocal", true
                            , "time", time
                            , "easetype", iTween.EaseType.easeOutQuad
                            ));
        }
    }
    
    //----------------------------------------------------
	/// <summary>
	/// NEWテクスチャ解除
	/// </summary>
	public void Close()
    {
        // Close only clears the NEW markers on every main button; it neither closes the lists nor
        // moves the bar.
        InactiveBottomButtonNew();
    }
    private void InactiveBottomButtonNew()
    {
        for (int i = 0; i < m_mainButtons.Length; i++)
        {
            m_mainButtons[i].InactiveBottomButtonNew();
        }
    }
    public void InactiveBottomButtonNew(FooterMainCategory kind)
    {
        int i = (int)kind;
        // Values at or beyond MAX, including MAX itself, are ignored.
        if (i < (int)FooterMainCategory.MAX)
        {
            m_mainButtons[i].InactiveBottomButtonNew();
        }
    }
    //----------------------------------------------------
}
