/*
 * Hosts the town shop window: a framed panel with tabs that switches between four sub-menus
 * (build, level-up, build-complete and storage), each driven through ShopMenuInterface. Open
 * initializes the sub-menus once, hides them all, plays a short scale-in animation and hands the
 * starting tab to the tab bar; OnChangeTab then closes the current sub-menu and opens the chosen
 * one. Sub-menus report back through OnCompleted, which passes the result once to the caller's
 * callback and hides the shop. The flag m_IsTabChanged mutes sub-menu callbacks while a tab switch
 * is in progress.
 */
using UnityEngine;

public class ShopMenu : MonoBehaviour {
    public enum Category
    {
        House, Laboratory, Training, Resource, Decoration, Storage, Character,
        None,
    }

    [SerializeField] private GameObject frameObject = null;

    [SerializeField] private ShopMenuTab m_Tab = null;
    [SerializeField] private ShopMenuBuild m_BuildMenu = null;
    [SerializeField] private ShopMenuLevelUp m_LevelUpMenu = null;
    [SerializeField] private ShopMenuBuildComp m_BuildCompMenu = null;
    [SerializeField] private ShopMenuStorage m_StorageMenu = null;

    private System.Action<bool> callbackComplete;

    /// <summary>
    /// Initialize only runs the first time, so the sub-menus receive the frame callback and the tab
    /// listener is added just once.
    /// </summary>
    private bool m_IsInitialized = false;
    private bool m_IsTabChanged = false;
    private ShopMenuInterface m_CurrentMenu = null;
    private UIKeyBinding m_KeyBinding = null;

    private void Initialize() {
        if (m_IsInitialized)
        {
            return;
        }
        m_IsInitialized = true;

        // 各メニュー初期化
        m_BuildMenu.Initialize(OnChangeFrameActive);
        m_LevelUpMenu.Initialize(OnChangeFrameActive);
        m_BuildCompMenu.Initialize(OnChangeFrameActive);
        m_StorageMenu.Initialize(OnChangeFrameActive);
        // Looks up the back-key binding on the close button by its child path under the frame.
        m_KeyBinding = frameObject.transform.FindChild("Title/CloseButton").GetComponent<UIKeyBinding>();

        m_Tab.AddListener(OnChangeTab);
    }

    public void Open(ShopMenuTab.Type type, System.Action<bool> onComplete)
    {
        Destroy();
        Initialize();
        // Forces the frame visible in case a sub-menu hid it during an earlier session.
        OnChangeFrameActive(true);

        // 全メニュー非表示
        m_BuildMenu.gameObject.SetActive(false);
        m_LevelUpMenu.gameObject.SetActive(false);
        m_BuildCompMenu.gameObject.SetActive(false);
        m_StorageMenu.gameObject.SetActive(false);

        // 画面表示
        m_CurrentMenu = m_BuildMenu;
        iTween.StopByName(frameObject.gameObject, "open");
        // The frame starts flattened to y = 0 and grows to 1 over 0.2 s; stopping the earlier
        // "open" tween first keeps repeated opens from stacking animations.
        frameObject.transform.localScale = new Vector3(1.0f, 0.0f);
        iTween.ScaleTo(frameObject.gameObject, iTween.Hash("name", "open", "y", 1.0f, "islocal", true, "time", 0.2f, "easetype", iTween.EaseType.linear));
        m_Tab.Setup(type);

        callbackComplete = onComplete;
        gameObject.SetActive(true);
    }

    public void UpdateDisplay()
    {
        if (m_CurrentMenu != null)
        {
            m_CurrentMenu.UpdateDisplay();
        }
    }

    public void Destroy()
    {
        gameObject.SetActive(false);
    }

    private void OnShopClose(GameObject button)
    {
        if (m_CurrentMenu != null)
        {
            m_CurrentMenu.Close(false);
        }
        Destroy();
    }

    private void OnChangeTab(ShopMenuTab.Type type)
    {
        // While set, OnCompleted and OnChangeFrameActive ignore calls, so closing the old sub-menu
        // (whose Close invokes its completion callback) does not finish or hide the whole shop.
        m_IsTabChanged = true;
        if (m_CurrentMenu != null)
        {
            m_CurrentMenu.Close(false);
        }

        // The back key is switched back on for every tab.
        SetBackKeyEnable(true);
        switch (type)
        {
            case ShopMenuTab.Type.Build:
                m_BuildMenu.Open(OnCompleted);
                m_CurrentMenu = m_BuildMenu;
                break;
            case ShopMenuTab.Type.LevelUp:
                m_LevelUpMenu.Open(OnCompleted);
                m_CurrentMenu = m_LevelUpMenu;
                break;
            case ShopMenuTab.Type.BuildComp:
                m_BuildCompMenu.Open(OnCompleted);
                m_CurrentMenu = m_BuildCompMenu;
                break;
            case ShopMenuTab.Type.Strage:
                m_StorageMenu.Open(OnCompleted);
                m_CurrentMenu = m_StorageMenu;
                break;
        }

        // メモリ掃除
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
        m_IsTabChanged = false;
    }

    private void OnChangeFrameActive(bool isActive)
    {
        if (m_IsTabChanged)
        {
            return;
        }
        // Only toggles when the state actually changes.
        if (frameObject.activeSelf != isActive)
        {
            frameObject.SetActive(isActive);
        }
    }

    //===================================================================================
    //===================================================================================
    private void OnCompleted(bool isResult)
    {
    	if (m_IsTabChanged) {
    		return;
    	}
        // The callback is cleared after it is called, so the caller is told the result only once
        // per Open.
        if (callbackComplete != null)
        {
			callbackComplete(isResult);
			callbackComplete = null;
		}
        Destroy();
	}

	//チュートリアル用	
	private bool IsTutorialEnable { get; set; }

	//===================================================================================
	//===================================================================================
	public void SetTutorial( bool isTutorialEnable ) {
		// Passes the tutorial flag on to the tab bar and to all four sub-menus.
		IsTutorialEnable = isTutorialEnable;
		m_Tab.SetTutorial( isTutorialEnable );
		m_BuildMenu.SetTutorial( isTutorialEnable );
		m_LevelUpMenu.SetTutorial( isTutorialEnable );
		m_BuildCompMenu.SetTutorial( isTutorialEnable );
		m_StorageMenu.SetTutorial( isTutorialEnable );
	}

	/// <summary>
	/// ショップメニューの左上ボタンのバックキーの有効/無効を切り替える
	/// </summary>
	/// <param name="isEnable"></param>
	public void SetBackKeyEnable(bool isEnable) {
	    // Before Initialize has run there is no binding, and the call does nothing.
	    if (m_KeyBinding == null)
	        return;

	    m_KeyBinding.enabled = isEnable;
	}
}
