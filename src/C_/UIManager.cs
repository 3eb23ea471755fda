/*
 * Singleton that owns the NGUI root and cameras, creates the notification and common UI prefabs
 * under the system GUI camera in Awake, and exposes the scene's UI anchors. It fixes the root's
 * manual height from the screen aspect and derives the UI-space screen size from it. The three
 * button methods share m_Disabling and m_ButtonsEnableCache in the order cache, disable, restore.
 * m_Disabling stops a cache taken while buttons are already disabled from overwriting the saved
 * states.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UIManager : Singleton<UIManager>
{
	public const int DEFAULT_HEIGHT = 1280;
	public const float RATIO_9_16 = 9f / 16f;

	private UIRoot m_UIRoot;

	[SerializeField]
	private UICamera m_UICamera;
	[SerializeField]
	private UICamera m_SystemGUICamera;
	[SerializeField]
	private UICamera m_OverlaySystemGUICamera;

	[SerializeField]
	private GameObject uiHpBars;
	[SerializeField]
	private UIPanel uiHpBarsPanel;
	[SerializeField]
	private GameObject uiEnvironmentScreenEffect;
	[SerializeField]
	private GameObject uiScreenEffect;
	[SerializeField]
	private GameObject uiLogoRoot;

	private ScreenSafeArea.EdgeInsets edgeInsets;

	[SerializeField]
	private UIFont uiMainFont;

	private bool m_Disabling;

	/// <summary>
	/// Each button's enabled state as saved by CacheButtonsEnable; emptied after every restore.
	/// </summary>
	protected Dictionary<UIButton, bool> m_ButtonsEnableCache = new Dictionary<UIButton, bool>();

	//========================================================================================
	public UIRoot UIRoot
	{
		get {
			if (m_UIRoot == null) {
				m_UIRoot = GetComponentInChildren<UIRoot>();
			}
			return m_UIRoot;
		}
	}
	public UI_Common CommonUI { get; private set; }
	public UICamera UICamera { get { return m_UICamera; } }
	public GameObject UIParent { get { return m_UICamera.gameObject; } }

	public UICamera SystemGUICamera { get { return m_SystemGUICamera; } }
	public GameObject SystemGUIParent { get { return m_SystemGUICamera.gameObject; } }
	
	public UICamera OverlaySystemGUICamera { get { return m_OverlaySystemGUICamera; } }
	public GameObject OverlaySystemGUIParent { get { return m_OverlaySystemGUICamera.gameObject; } }

	public GameObject UIHpBars { get { return uiHpBars; } }
	public UIPanel UIHpBarsPanel { get { return uiHpBarsPanel; } }
	public float HPBarsPanelWidth { get; private set; }
	public float HPBarsPanelHeight { get; private set; }

	public GameObject UIEnvironmentScreenEffect { get { return uiEnvironmentScreenEffect; } }
	public GameObject UIScreenEffect { get { return uiScreenEffect; } }
	public GameObject UILogoRoot { get { return uiLogoRoot; } }
	public ScreenSafeArea.EdgeInsets EdgeInsets
	{
		get
		{
			// Computed on first access and kept afterwards, so later safe area changes are not
			// picked up.
			if ( edgeInsets == null )
			{
				edgeInsets = ScreenSafeArea.GetSafeArea();
			}
			return edgeInsets;
		}
	}

	/// <summary>
	/// UIのデフォルトスケール (通常 1280/activeHeight)
	/// </summary>
	public float DefaultPerActiveHeightRatio { get { return (float)DEFAULT_HEIGHT / UIRoot.activeHeight; } }

    /// <summary>
    /// NGUIのメインフォント
    /// </summary>
    public UIFont UIMainFont
    {
        get
        {
            return uiMainFont;
        }
    }
	//========================================================================================
	// 初期化
	//========================================================================================
	protected override void Awake()
	{
		base.Awake();

		// The manual height is set before any of the UI prefabs below are instantiated.
		FixNGUIManualHeight();

		// 通知
		var uiNotification = (GameObject)GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_Notification"));
		uiNotification.transform.parent = this.SystemGUIParent.transform;
		uiNotification.transform.localScale = Vector3.one;

        // 共通
        var uiGameObject = Instantiate(Resources.Load("UI/Prefabs/BuiltIn/UI_Common")) as GameObject;
		uiGameObject.transform.parent = this.SystemGUIParent.transform;
		uiGameObject.transform.localScale = Vector3.one;
		this.CommonUI = uiGameObject.GetComponent<UI_Common>();
		this.CommonUI.Open(null);
        
        // The panel is read from the HP bars object, and its width and height are recorded once
        // here.
        this.uiHpBarsPanel = this.uiHpBars.GetComponent<UIPanel>();
        this.HPBarsPanelWidth = this.uiHpBarsPanel.width;
        this.HPBarsPanelHeight = this.uiHpBarsPanel.height;

        // The loading animation is set only when a GraphicsManager instance exists.
        if (Singleton<GraphicsManager>.IsValid())
        {
            if (Singleton<GraphicsManager>.I.LoadingSpriteAnimation != null)
            {
                this.CommonUI.SetCustomLoadingAnimation(Singleton<GraphicsManager>.I.LoadingSpriteAnimation);
            }
            else
            {
                this.CommonUI.SetDefaultLoadingAnimation();
            }
        }

		var anchor = UIEnvironmentScreenEffect.GetComponent<UIAnchor>();
		anchor.ignoreSafeAreaY = true;
		anchor.ManualUpdate();
	}

	/// <summary>
	///	アクティブな高さを扱いやすくするため、UIRootのmanualHeightを16:9基準の値に更新して固定する
	/// </summary>
	private void FixNGUIManualHeight()
	{
		var aspect = (float)Screen.width / (float)Screen.height;
		// Example: 1080x1920 has aspect 0.5625 and gives 1280, while 1125x2436 gives about 1559.
		// Any screen wider than 9:16, such as 1920x1080, falls back to 1280 through the Max.
		var manualHeight = (int)(RATIO_9_16 / aspect * DEFAULT_HEIGHT);
		UIRoot.manualHeight = Mathf.Max(DEFAULT_HEIGHT, manualHeight);
	}

	//========================================================================================
	//  プロパティ
	//========================================================================================

	public int ScreenWidth {
		get {
			// Screen width scaled by the same factor as the height; 1080x1920 with manual height
			// 1280 gives 720.
			return (int)((float)Screen.width * ((float)ScreenHeight / (float)Screen.height));
		}
	}
	public int ScreenHeight {
		get {
			return UIRoot.manualHeight;
		}
	}
	public Vector2 ScreenToUIPos(Vector2 spos)
	{	
		// Maps pixels to UI units centered on the screen. On 1080x1920 with ScreenHeight 1280 and
		// ScreenWidth 720, (540,960) becomes (0,0) and (1080,1920) becomes (360,640).
		spos.x = spos.x / Screen.width;
		spos.y = spos.y / Screen.height;
		spos.x = spos.x - 0.5f;
		spos.y = spos.y - 0.5f;
		spos.x = spos.x * ScreenWidth;
		spos.y = spos.y * ScreenHeight;
		return spos;
	}

	//========================================================================================
	//  ヘルパー関数
	//========================================================================================

	public int CullingMask {
		get {
			// Combines only the main UI camera's and the system GUI camera's masks.
			int mask = 0;
			mask |= UICamera.camera.cullingMask;
			mask |= m_SystemGUICamera.camera.cullingMask;
			return mask;
		}
	}

	/// <summary>
	/// Buttonを選択したオブジェクト以外は有効にしないようにする
	/// </summary>
	public void DisableButtonsExceptTarget(GameObject target)
	{
		// Setting this first makes CacheButtonsEnable do nothing until RestoreButtonsEnable clears
		// it.
		m_Disabling = true;

		// A button under the manager stays enabled only if it is in the target's hierarchy;
		// buttons outside the manager are not touched.
		List<UIButton> enableButtons = new List<UIButton>(target.GetComponentsInChildrenRecursively<UIButton>());
		foreach(var button in UIManager.I.GetComponentsInChildrenRecursively<UIButton>())
		{
			bool enabled = enableButtons.Contains(button);
			button.isEnabled = enabled;
		}
	}

	/// <summary>
	/// ButtonのEnableをキャッシュしておく
	/// </summary>
	public void CacheButtonsEnable()
	{
		if (m_Disabling)
		{
			return;
		}

		// Existing entries are overwritten, so caching twice keeps the later states.
		foreach (var button in gameObject.GetComponentsInChildrenRecursively<UIButton>())
		{
			m_ButtonsEnableCache[button] = button.isEnabled;
		}
	}

	/// <summary>
	/// キャッシュしたButtonのEnableを元に戻す
	/// </summary>
	public void RestoreButtonsEnable()
	{
		m_Disabling = false;

		foreach (var button in gameObject.GetComponentsInChildrenRecursively<UIButton>())
		{
			// Buttons created after the cache was taken have no entry and keep their current
			// state.
			if (!m_ButtonsEnableCache.ContainsKey(button))
			{
				continue;
			}

			button.isEnabled = m_ButtonsEnableCache[button];
		}

		m_ButtonsEnableCache.Clear();
	}
}
