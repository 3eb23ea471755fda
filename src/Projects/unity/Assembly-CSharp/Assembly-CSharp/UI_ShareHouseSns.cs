/*
 * Hosts the share-house SNS screen, which is a footer of tab buttons plus one child view loaded
 * from Resources under m_UIRoot. Open starts a coroutine that shows a splash and waits for a sound
 * load and an album request. It then updates the album badge, swaps in the chosen view and fades
 * the splash out. Footer clicks go through OnClickButton, which checks the current view's CanClose
 * before destroying it and opening the next. Child views call back into OnMoveFooter,
 * OnUpdateNewCount, OnResizePanel and OnClose, and m_CurrentUIComponent tracks the one live view.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// シェアハウスSNS画面.
/// </summary>
public class UI_ShareHouseSns : MonoBehaviour
{
    [SerializeField]
    protected UIGridCustom m_FooterGrid;

    [SerializeField]
    protected Transform m_UIRoot;

    // fotter
    [SerializeField]
    protected UI_ShareHouseSnsFooterButton[] m_Buttons;

    // Splash
    [SerializeField]
    protected UIPanel m_Splash;

    [SerializeField]
    protected Transform m_FooterRoot;

    [SerializeField]
    protected UIWidget m_FooterBGWidget;

    //--------------------------------
    protected Action m_OnClose;
    /// <summary>
    /// Holds the running _Open coroutine; it is set back to null once the splash has faded out.
    /// </summary>
    protected Coroutine m_OpenCoroutine;

	/// <summary>
	/// The single view now shown; CloseUI destroys it and sets it to null, and OpenUI sets it to
	/// the new view.
	/// </summary>
	protected UI_ShareHouseSnsViewBase m_CurrentUIComponent;

    void Start()
    {
        var screenSize = UI_Util.GetScreenSize();
        // Splits the screen width evenly across the footer buttons; for example, 1080 wide with 3
        // buttons gives cells 360 wide.
        float pNum = Mathf.Round(screenSize.x/(float)m_Buttons.Length);
        m_FooterGrid.cellWidth = pNum;
        // The grid is disabled and laid out once, by an explicit Reposition call with the new cell
        // width.
        m_FooterGrid.enabled = false;
        m_FooterGrid.Reposition();

        for (int i = 0; i < m_Buttons.Length; i++)
        {
            // Every button reports its own Type to OnClickButton.
            m_Buttons[i].Setup(OnClickButton);
        }
    }

    /// <summary>
    /// 開く.
    /// </summary>
    /// <param name="onClose">Callback when closed </param>
    public void Open(Action onClose, UI_ShareHouseSnsFooterButton.Type type = UI_ShareHouseSnsFooterButton.Type.Mission)
    {
        m_OnClose = onClose;
        // type falls back to Mission when the caller gives none.
        m_OpenCoroutine = StartCoroutine(_Open(type));
    }

    IEnumerator _Open(UI_ShareHouseSnsFooterButton.Type type)
    {
        m_Splash.gameObject.SetActive(true);
        // The splash starts fully opaque and covers the screen while the steps below load.
        m_Splash.alpha = 1f;

		// SE.
		string path = AssetModel.Sound.GetAssetPath("dl_se_house_splash");
		bool done = false;
		// Waits for the splash sound to load before playing it; the load is owned by this object,
		// so OnDestroy releases it.
		Singleton<ResourceManager>.I.LoadAsyncRequest(path, this.gameObject, (asset) => done = true, true, false, true);
		while(!done) yield return null;
		Singleton<SoundManager>.I.PlaySplitSE("dl_se_house_splash");

        // アルバム更新
        bool isAlbumRequest = false;
        ShareHouseAlbumModel.Param albumResult = null;
        // Requests the album with argument 0 and waits frame by frame until the callback fires,
        // even when it hands back null.
        UI_ShareHouseAlbum.RequestShareHouseAlbum(0, ret=>{
            isAlbumRequest = true;
            albumResult = ret;
        });
        while (isAlbumRequest == false)
        {
            yield return null;
        }

        // アルバムの新着数を更新.
        if (albumResult != null)
        {
            // A null album result skips the badge and status update, but the screen still opens.
            int newCount = UI_ShareHouseAlbum.CalculateNewCount(albumResult.stillList);
            OnUpdateNewCount(UI_ShareHouseSnsFooterButton.Type.Album, newCount);

            // ステータスに情報を反映しておく
            Singleton<GlobalDataManager>.I.UpdateSharehouseStatus((status)=>{
                // Stores the still list as an array in the shared status.
                status.album = albumResult.stillList.ToArray();
            });
        }

        SetSelectButton(type);

        bool isFinishedOpen = false;

        // Removes any view left from an earlier Open before the new one is built.
        CloseUI();
        // For Mission, the view itself reports completion; every other type reports it inside
        // OpenUI. This loop waits for either.
        OpenUI(type, onOpenComplete: ()=>{
            isFinishedOpen = true;
        });

        while (isFinishedOpen == false)
        {
            yield return null;
        }

        float duration = 0.5f;

        while(duration >= 0f)
        {
            // Fades alpha from 1 to 0 over half a second: with 0.25 left, ratio is 0.5 and alpha
            // is 0.5. The loop runs until duration drops below zero.
            float ratio = 1f - duration / 0.5f;
            m_Splash.alpha = Mathf.Lerp(1f, 0f, ratio);
            duration -= Time.deltaTime;
            yield return null;
        }

        m_Splash.gameObject.SetActive(false);
        m_OpenCoroutine = null;
    }

    /// <summary>
    /// Instantiates the prefab for type under m_UIRoot and hands it the callbacks it needs; types
    /// outside the switch create no view.
    /// </summary>
    protected virtual void OpenUI(UI_ShareHouseSnsFooterButton.Type type, Action onOpenComplete)
    {
        switch (type)
        {
            case UI_ShareHouseSnsFooterButton.Type.Mission:
                {
                    UnityEngine.Object uiObject = Resources.Load("UI/Prefabs/Area/ShareHouse/UI_ShareHouseMission");
                    GameObject go = (GameObject)UnityEngine.Object.Instantiate(uiObject);
                    go.transform.SetParent(m_UIRoot, false);

                    UI_ShareHouseMission ui = go.GetComponent<UI_ShareHouseMission>();
                    // Mission gets onOpenComplete so it can report when it is ready, plus a
                    // callback that keeps its footer badge current.
                    ui.Open(onOpenComplete, OnMoveFooter,count=>OnUpdateNewCount(UI_ShareHouseSnsFooterButton.Type.Mission, count), OnClose);

                    m_CurrentUIComponent = ui;
                }
                break;

            case UI_ShareHouseSnsFooterButton.Type.Status:
                {
                    UnityEngine.Object uiObject = Resources.Load("UI/Prefabs/Area/ShareHouse/UI_ShareHouseStatus");
                    GameObject go = (GameObject)UnityEngine.Object.Instantiate(uiObject);
                    go.transform.SetParent(m_UIRoot, false);

                    UI_ShareHouseStatus ui = go.GetComponent<UI_ShareHouseStatus>();
                    ui.Open(OnClose);

                    m_CurrentUIComponent = ui;
                }
                break;

            case UI_ShareHouseSnsFooterButton.Type.Album:
                UnityEngine.Object uiObject2 = Resources.Load("UI/Prefabs/Area/ShareHouse/UI_ShareHouseAlbum");
                GameObject go2 = (GameObject)UnityEngine.Object.Instantiate(uiObject2);
                go2.transform.SetParent(m_UIRoot, false);

                UI_ShareHouseAlbum ui2 = go2.GetComponent<UI_ShareHouseAlbum>();
                // The album view also gets OnResizePanel so its clip area can make room for the
                // footer.
                ui2.Open(
                    false, 
                    0, 
                    OnResizePanel, 
                    OnMoveFooter, 
                    count=>OnUpdateNewCount(UI_ShareHouseSnsFooterButton.Type.Album, count), 
                    OnClose);

				m_CurrentUIComponent = ui2;
                break;

            default:
                break;
        }

        // ローカルポジションを変えることで表示位置を決めているため、最初に初期化を行っておく
        OnMoveFooter(Vector3.zero);

        // Only Mission defers completion; every other type reports done right away.
        if (type != UI_ShareHouseSnsFooterButton.Type.Mission)
        {
            Util.SafeInvoke(onOpenComplete);
        }
    }

    // 画面を閉じる
    protected void CloseUI()
	{
        if(m_CurrentUIComponent != null)
        {
            // DestroyImmediate removes the old view at once, so it never shares m_UIRoot with the
            // next view in the same frame.
            DestroyImmediate(m_CurrentUIComponent.gameObject);
            m_CurrentUIComponent = null;
        }
    }

    // 閉じた時のコールバック
    protected void OnClose()
    {
        CloseUI();

        // Closing any child view also closes the whole screen through the caller's onClose.
        Util.SafeInvoke(m_OnClose);
    }

    // フッター押下時
    void OnClickButton(UI_ShareHouseSnsFooterButton.Type type)
    {
		// A view whose CanClose returns false blocks the tab switch, and the footer selection
		// stays unchanged.
		if(m_CurrentUIComponent != null && !m_CurrentUIComponent.CanClose())
		{
			return;
		}

        SetSelectButton(type);

        CloseUI();
        // No completion callback is passed here, since nothing waits on a tab switch.
        OpenUI(type, null);
    }

    void SetSelectButton(UI_ShareHouseSnsFooterButton.Type type)
    {
        for (int i = 0; i < m_Buttons.Length; i++)
        {
            // Buttons whose type matches show the selected look; all the others show the
            // unselected look.
            m_Buttons[i].SetSelected(m_Buttons[i].ButtonType == type);
        }
    }

    // フッター移動時のハンドリング
    protected void OnMoveFooter(Vector3 position)
    {
        // ローカルポジションを変更して調整
        m_FooterRoot.localPosition = position;
    }

    // 新着情報を更新
    protected void OnUpdateNewCount(UI_ShareHouseSnsFooterButton.Type type, int count)
    {
        for (int i = 0; i < m_Buttons.Length; i++)
        {
            // Every button with the matching type is updated, so buttons sharing a type stay in
            // step.
            if (m_Buttons[i].ButtonType == type)
            {
                m_Buttons[i].UpdateNewCount(count);
            }
        }
    }

    // エリアの開放が終わったあと、フッターのサイズにあわせてサイズを変更させる
    protected void OnResizePanel(UIPanel panel)
    {
        // In NGUI, baseClipRegion holds center x, center y, width and height.
        var region = panel.baseClipRegion;

        float add = m_FooterBGWidget.height;
        // Shrinks the height by the footer height and moves the center up by half of it, so the
        // top edge stays and the bottom edge rises. For example, y 0, height 1000 and footer 100
        // give y 50 and height 900, which moves the bottom from -500 to -400.
        panel.baseClipRegion = new Vector4(region.x, region.y + add * 0.5f, region.z, region.w - add);
    }

    void OnDestroy()
    {
        // Releases resources loaded with this object as owner, such as the splash sound, and does
        // so only while the manager still exists.
        if (Singleton<ResourceManager>.IsValid() == true)
        {
            Singleton<ResourceManager>.I.Unload(this.gameObject);
        }
    }
}
