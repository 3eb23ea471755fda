/*
 * Drives one main button of the bottom footer menu and the vertical list of sub-buttons that
 * slides out above it. Open rebuilds everything from footer data: it sets the main sprite and
 * enabled state, decides which sub-buttons show and where they stack, then clears and reloads
 * banners and the NEW icon, though the reloading is skipped during the tutorial. Subclasses supply
 * the category, sprite names, enabled check and per-sub-button visibility through virtual hooks.
 * Clicks go through the owning UI_FooterMenu, which decides whether to open this list or reset it.
 * The sub-button count recorded at Open sets how far below its open position the list is parked
 * when closed.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_FooterMainButton : MonoBehaviour
{
	/// <summary>
	/// Sprite names shown on the main button and its title while the list is open;
	/// CloseSubButtonList puts the normal ones back through SetupMainButton and GetTitleSpriteName.
	/// </summary>
	public const string MAIN_BUTTON_CLOSE_SPRITE_NAME = "btn_bottom_close";
	public const string MAIN_BUTTON_CLOSE_TITLE_SPRITE_NAME = "btn_bottom_close_txt";
	public const string NEW_ICON_PREFAB_PATH = "UI/Prefabs/Common/UI_NewIcon";
	/// <summary>
	/// Name tag given to the list's slide tween, so IsSubButtonListMoving and CloseSubButtonList
	/// can find that tween by name.
	/// </summary>
	private const string LIST_MOVE_ANIM_NAME = "ScreenIn";

	[SerializeField] protected UI_FooterMenu m_ownerMenu;
	[SerializeField] UIButton m_button;
	[SerializeField] UISprite m_buttonSprite;
	[SerializeField] UISprite m_titleSprite;

	/// <summary>ボタン位置合わせ用</summary>
	[SerializeField] UIAnchor m_buttonAnchor;
	/// <summary>現在選択中適用画像位置</summary>
	[SerializeField] GameObject m_selectLight;

	private UI_NewIcon m_newIcon = null;
	[SerializeField]
	private GameObject m_newIconRoot = null;
	[SerializeField]
	private UITexture m_textureBanner = null;
	[SerializeField] GameObject m_subButtonListRoot;
	[SerializeField]
	private List<UI_FooterSubButton> m_subButtons = new List<UI_FooterSubButton>();
	/// <summary>UIリスト上サブボタン個数(メニュー移動完了時に更新。ActiveSelfじゃだめだった)</summary>
	private int m_activeSubButtonsCount = -1;
	/// <summary>バナーがサブボタンに設定されている</summary>
	private bool m_isNeedBannerOnSubButton = false;

	/// <summary>
	/// The base returns MAX and subclasses override it; cast to int, the value is also the key for
	/// banner lookups.
	/// </summary>
	protected virtual UI_FooterMenu.FooterMainCategory GetMainCategory() { return UI_FooterMenu.FooterMainCategory.MAX; }
	/// <summary>
	/// SetupMainButton appends "_off" to this name when the button is disabled, so
	/// "btn_bottom_gacha" becomes "btn_bottom_gacha_off".
	/// </summary>
	protected virtual string GetButtonSpriteName() { return string.Empty; }
	protected virtual string GetTitleSpriteName() { return string.Empty; }

	/// <summary>サブボタンリストが動作中</summary>
	public bool IsSubButtonListMoving() { return iTween.IsRunningByName(m_subButtonListRoot, LIST_MOVE_ANIM_NAME); }

	/// <summary>
	/// The anchor is given the system GUI camera before it positions anything.
	/// </summary>
	void Awake()
	{
		//UIカメラのセット
		m_buttonAnchor.uiCamera = Singleton<UIManager>.I.SystemGUICamera.camera;
	}

	public virtual void Open(BaseModel.FooterData footerData)
	{
		// The main button is set up first so its sprite reflects the current enabled state.
		// SetupSubButtonList then re-activates every sub-button before the subclass hook may hide
		// it.
		SetupMainButton();

		//初期状態ではライトを非表示に
		m_selectLight.gameObject.SetActive(false);

		SetupSubButtonList(footerData);

		//これはRefreshBottomButtonsで呼ばれるのでこの位置で初期化しないと参照しているところがおかしくなる
		ClearBanner();
		//バナーの前に消しておく必要がある
		InactiveBottomButtonNew();

		// Clearing above runs every time, so a banner from an earlier Open never lingers, even in
		// the tutorial when nothing new is loaded.
		if (this.IsEnableFooterBanner())
		{
			// SetupNewIcon hides the NEW icon whenever this category has a configured main banner
			// image, so the two never show together.
			SetupBanner();
			//---------------------
			//メインボタンの下部分に出るＮＥＷを作る
			//---------------------
			SetupNewIcon();
		}

		SetupNotificationIcon();
	}

	/// <summary>
	/// A disabled button gets the "_off" sprite, loses both its collider and its UIButton state,
	/// and hides its title.
	/// </summary>
	private void SetupMainButton()
	{
		string spriteName = this.GetButtonSpriteName();

		bool isActive = this.IsButtonEnable();
		if (!isActive)
		{
			spriteName += "_off";
		}

		m_buttonSprite.spriteName = spriteName;
		var enable = isActive;
		m_button.collider.enabled = enable;
		m_button.isEnabled = enable;
		m_titleSprite.gameObject.SetActive(isActive);
	}

	private bool IsEnableFooterBanner()
	{
		//チュートリアル中表示しない
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial())
		{
			return false;
		}

		return true;
	}

	protected virtual bool IsButtonEnable()
	{
		return true;
	}

	/// <summary>
	/// Every sub-button is activated first and the hook may hide it; only buttons still active are
	/// counted and placed, stacked upward with no gaps. For example, if the second of three buttons
	/// is hidden, the first sits at one button height and the third at two.
	/// </summary>
	private void SetupSubButtonList(BaseModel.FooterData footerData)
	{
		m_activeSubButtonsCount = 0;
		for (int i = 0; i < m_subButtons.Count; i++)
		{
			var button = m_subButtons[i];
			button.gameObject.SetActive(true);
			this.SetupSubButton(button, footerData);
			if (button.gameObject.activeSelf)
			{
				m_activeSubButtonsCount++;
				button.transform.SetLocalPositionY(UI_FooterMenu.m_subButtonSizeY * m_activeSubButtonsCount);
			}
		}
	}

	protected virtual void SetupSubButton(UI_FooterSubButton button, BaseModel.FooterData footerData) { }
	public virtual void SetupNotificationIcon()
	{ }
	public virtual bool IsNeedTutorialFinger() { return false; }

	/// <summary>
	/// The list is re-activated, the close sprites are swapped in, and the list tweens its local y
	/// to 0. The main banner is hidden when a sub-button already carries a banner.
	/// </summary>
	public void OpenSubButtonList()
	{
		//何度もクリックしたときが怖いので念のため
		m_subButtonListRoot.SetActive(true);

		m_buttonSprite.spriteName = MAIN_BUTTON_CLOSE_SPRITE_NAME;
		m_titleSprite.spriteName = MAIN_BUTTON_CLOSE_TITLE_SPRITE_NAME;
		m_titleSprite.MakePixelPerfect();

		if (m_isNeedBannerOnSubButton)
		{
			m_textureBanner.gameObject.SetActive(false);
		}

		iTween.MoveTo(m_subButtonListRoot, iTween.Hash("name", LIST_MOVE_ANIM_NAME, "y", 0f, "islocal", true, "time", UI_FooterMenu.m_subButtonOpenTime, "easetype", iTween.EaseType.easeOutQuad));
	}

	public void CloseSubButtonList()
	{
		
		iTween.StopByName(this.gameObject, LIST_MOVE_ANIM_NAME);
		m_subButtonListRoot.SetActive(false);

		// Stack height of the visible sub-buttons; with 4 visible buttons 100 units tall, the list
		// is parked at y = -400, so the next open slides it up by that amount.
		float buttonSize = UI_FooterMenu.m_subButtonSizeY * m_activeSubButtonsCount ;

		// Restores the normal or "_off" sprite and title visibility before the title sprite name
		// is reset.
		this.SetupMainButton();
		m_titleSprite.spriteName = this.GetTitleSpriteName();
		m_titleSprite.MakePixelPerfect();
		m_subButtonListRoot.transform.SetLocalPositionY(-1 * buttonSize);

		// Shown again whether or not a texture is loaded; after ClearBanner its texture is null.
		m_textureBanner.gameObject.SetActive(true);
	}

	/// <summary>
	/// Resets only the anchor's local y to 0 and keeps x and z.
	/// </summary>
	public void InitAnchorPos()
	{
		var pos		= m_buttonAnchor.gameObject.transform.localPosition;
		pos.y		= 0;

		m_buttonAnchor.gameObject.transform.localPosition	= pos;
	}

	public void ChangeSelectLightEnable(bool enable)
	{
		m_selectLight.SetActive(enable);
	}

	#region 通信系
	/// <summary>
	/// In the tutorial the press goes straight to the subclass's tutorial action without asking the
	/// owner; otherwise the owner must allow the list to open.
	/// </summary>
	public void OnMainButton()
	{
		if (this.IsMainButtonInTutorial())
		{
			//チュートリアル中
			this.OnMainButtonInTutorial();
		}
		else
		{
			if (!m_ownerMenu.IsEnableOpenSubButtonList())
			{
				return;
			}
			
			//サブボタンが展開されていたら、閉じる。閉じていれば開く。
			this.OnMainButtonDefault();
		}
	}

	bool IsMainButtonInTutorial()
	{
		return Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial();
	}

	protected virtual void OnMainButtonInTutorial()
	{
		Singleton<SoundManager>.I.Play(SoundManager.SE.decide, false, 0.0f);
		//デフォルトは何もしない。
	}

	/// <summary>
	/// Acts as a toggle: pressing the category that is already selected resets the owner's list,
	/// and any other press opens this category's list.
	/// </summary>
	protected virtual void OnMainButtonDefault()
	{
		Singleton<SoundManager>.I.Play(SoundManager.SE.off, false, 0.0f);
		//同じカテゴリが押されたらサブボタンを閉じる
		if (m_ownerMenu.IsCurrentSelectCategory(GetMainCategory()))
		{
			m_ownerMenu.ResetList();
		}
		else
		{
			m_ownerMenu.OpenSubButtonList(GetMainCategory());
		}
	}

	/// <summary>
	/// Subclasses call this first, so the list is reset before they change scene.
	/// </summary>
	public virtual void OnSubButton(int subCategoryIndex)
	{
		//サブボタンが押されたらリストを再表示させる
		m_ownerMenu.ResetList();
	}
	#endregion

	#region NewIcon
	/// <summary>
	/// Both null checks are needed because the icon is created lazily and the root may be
	/// unassigned.
	/// </summary>
	public void InactiveBottomButtonNew()
	{
		if (m_newIcon != null)
		{
			m_newIcon.StopAnimation();
			m_newIcon.gameObject.SetActive(false);
		}

		if (m_newIconRoot != null)
			m_newIconRoot.SetActive(false);
	}

	public virtual bool IsNeedNewIcon() { return false; }
	/// <summary>
	/// The icon shows only when the subclass wants it and no main banner is configured. The prefab
	/// is instantiated once under the root with unit scale and zero position, then reused on later
	/// calls.
	/// </summary>
	public void SetupNewIcon()
	{
		if (this.IsNeedNewIcon() && !this.IsNeedBanner())
		{
			if (m_newIcon == null)
			{
				//作成
				GameObject iconObj = Instantiate(Resources.Load(NEW_ICON_PREFAB_PATH)) as GameObject;
				if (iconObj != null)
				{
					iconObj.transform.parent = m_newIconRoot.transform;
					iconObj.transform.localScale = Vector3.one;
					iconObj.transform.localPosition = Vector3.zero;
					m_newIcon = iconObj.gameObject.GetComponent<UI_NewIcon>();
				}
			}
			m_newIconRoot.gameObject.SetActive(true);
			m_newIcon.gameObject.SetActive(true);
			m_newIcon.PlayAnimation();
		}
		else
		{
			this.InactiveBottomButtonNew();
		}
	}
	#endregion

	#region バナー関連
	/// <summary>
	/// Hides the main banner, drops its texture, and clears each sub-button's banner as well.
	/// </summary>
	public void ClearBanner()
	{
		m_textureBanner.gameObject.SetActive(false);
		m_textureBanner.mainTexture = null;
		for (int i = 0; i < m_subButtons.Count; i++)
		{
			m_subButtons[i].ClearBanner();
		}
	}

	/// <summary>
	/// True only when banner data exists for this category's int value and names a non-empty image.
	/// </summary>
	public bool IsNeedBanner()
	{
		var bannerData = Singleton<GlobalDataManager>.I.GetFooterBannerData((int)this.GetMainCategory());

		if (bannerData == null || string.IsNullOrEmpty(bannerData.image))
		{
			return false;
		}
		return true;
	}
	/// <summary>
	/// Loads both the main banner and every sub-banner keyed by the same category number.
	/// </summary>
	public void SetupBanner()
	{
		int mainCategorySerialNo = (int)this.GetMainCategory();
		this.SetupMainBanner(mainCategorySerialNo);
		this.SetupAllSubBanners(mainCategorySerialNo);
	}

	private void SetupMainBanner(int iconType)
	{
		//------------------------------------------
		// アセット取得
		//------------------------------------------
		BaseModel.FooterBanner bannerData = Singleton<GlobalDataManager>.I.GetFooterBannerData(iconType);
		// With no data or an empty image nothing is loaded, and the banner stays as ClearBanner
		// left it.
		if (bannerData == null || string.IsNullOrEmpty(bannerData.image))
		{
			return;
		}

		string path = bannerData.GetImagePath();

		//チラつき防止
		m_textureBanner.gameObject.SetActive(false);

        // The request is registered with this component as owner, which is what OnDestroy passes
        // to Unload.
        Singleton<ResourceManager>.I.LoadAsyncRequest(path, this, (assets) =>
        {
            if (assets.asset == null)
            {
                return;
            }
            Texture tex = assets.asset as Texture;
            m_textureBanner.mainTexture = tex;

            m_textureBanner.gameObject.SetActive(true);
            // A positive buttonNo also puts the main banner's texture on that sub-button; the
            // number is 1-based.
            if (bannerData.buttonNo > 0)
            {
                this.SetupSubBanner(bannerData.buttonNo, tex);
            }
        });
	}

	private void SetupAllSubBanners(int iconType)
	{
		var subBanners = Singleton<GlobalDataManager>.I.GetFooterSubBannerDatas(iconType);
		if (subBanners == null)
		{
			return;
		}
		//-------------------
		for (int i = 0; i < subBanners.Count; i++)
		{
			var data = subBanners[i];
			// Entries without an image are skipped. Each remaining entry loads on its own, and its
			// callback applies the texture to the sub-button given by its buttonNo.
			if (string.IsNullOrEmpty(data.image))
				continue;

			//---------------------
			string path = data.GetImagePath();
            Singleton<ResourceManager>.I.LoadAsyncRequest(path, this, (assets) =>
            {
                if (assets.asset == null)
                {
                    return;
                }
                Texture tex = assets.asset as Texture;
                SetupSubBanner(data.buttonNo, tex);
            });
		}
	}

	/// <summary>
	/// buttonNo is 1-based and Subcategory is 0-based, so buttonNo 3 matches Subcategory 2. Only
	/// active sub-buttons take the banner, and setting one makes OpenSubButtonList hide the main
	/// banner.
	/// </summary>
	private void SetupSubBanner(int buttonNo, Texture tex)
	{
		for (int i = 0; i < m_subButtons.Count; i++)
		{
			var button = m_subButtons[i];

			if (button.Subcategory == buttonNo - 1 && button.gameObject.activeSelf)
			{
				m_isNeedBannerOnSubButton = true;
				button.SetBanner(tex);
			}
		}
	}

	#endregion

	private void OnDestroy()
	{
		// Unloading is skipped when the ResourceManager singleton is no longer valid.
		if(!Singleton<ResourceManager>.IsValid()){
			return;
		}

		Singleton<ResourceManager>.I.Unload(this);
	}
}
