/*
 * Shows the result screen of a multi-weapon gacha draw. Open fills a fixed set of icon slots with
 * the drawn weapons. It sets the pull-count badge and cost display from Owner.LastWeaponGachaInfo,
 * shows the held crystals or the cost-item possession panel, and shows the campaign banner and
 * retry button before fading in. Tapping an icon hides the list and buttons and instantiates a
 * single-weapon detail prefab, and closing that detail restores them. The two button handlers
 * report true or false through the callback given to Open. Owner must be set before Open, because
 * several steps read it.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class UI_GachaWeaponResultMulti : MonoBehaviour
{
    /// <summary>
    /// One digit drawn by a sprite and its shadow. Both setters push the value straight to the
    /// sprites.
    /// </summary>
    [System.Serializable]
    public class DigitSprite
    {
        [SerializeField]
        public UISprite m_Sprite;

        [SerializeField]
        public UISprite m_SpriteShadow;

        private int num;
        private bool enable;

        public int Num
        {
            get
            {
                return num;
            }

            set
            {
                this.num = value;

                if (m_Sprite != null)
                {
                    // The sprite name is built from the value, e.g. 7 gives "txt_7" and
                    // "txt_7_shadow". NumSprite only passes values 0 to 9 for non-negative
                    // numbers.
                    m_Sprite.spriteName = string.Format("txt_{0}", this.num);
                }

                if (m_SpriteShadow != null)
                {
                    m_SpriteShadow.spriteName = string.Format("txt_{0}_shadow", this.num);
                }
            }
        }

        public bool Enable
        {
            get
            {
                return enable;
            }

            set
            {
                this.enable = value;

                if (m_Sprite != null)
                {
                    // The sprite and its shadow are always shown or hidden together.
                    m_Sprite.gameObject.SetActive(this.enable);
                }

                if (m_SpriteShadow != null)
                {
                    m_SpriteShadow.gameObject.SetActive(this.enable);
                }
            }
        }
    }

    [System.Serializable]
    public class NumSprite
    {
        [SerializeField]
        public List<DigitSprite> digitList;

        private int num;

        public int Num
        {
            get
            {
                return num;
            }

            set
            {
                this.num = value;

                // Every digit is hidden first, so slots left over from a longer previous number
                // disappear.
                if (digitList != null && digitList.Count > 0)
                {
                    foreach (var item in digitList)
                    {
                        item.Enable = false;
                    }

                    // The digit count comes from Log10: for 345, Log10 is 2.54, giving 3. Zero is
                    // special-cased to 1 because Log10(0) is negative infinity.
                    int num_digit = (value != 0) ? (int)(Mathf.Log10(value) + 1) : 1;
                    int tmpNum = num;
                    // Filling starts at the first used slot with the ones digit. For 345 with 5
                    // slots, [2]=5, [3]=4 and [4]=3, while [0] and [1] stay hidden.
                    for (int i = digitList.Count - num_digit; i < digitList.Count; i++)
                    {
                        var tmp = tmpNum % 10;
                        digitList[i].Enable = true;
                        digitList[i].Num = tmp;
                        tmpNum /= 10;
                    }
                }
            }
        }
    }

    [System.Serializable]
    public class GachaWeaponResultInfo
    {
        /// <summary>
        /// One result slot holding an icon.
        /// </summary>
        [SerializeField]
        public UI_WeaponEditListItem m_Icon;
    }

    /// <summary>
    /// Read by Open and SetupButtonSprite, and passed on to the detail screen.
    /// </summary>
    public UI_Gacha Owner { get; set; }

    [SerializeField]
    private List<GachaWeaponResultInfo> m_GachaWeaponResultInfoList;

    [SerializeField]
    public UIButton m_ButtonBack;

    [SerializeField]
    public UIButton m_ButtonOnceMore;

    [SerializeField]
    public GameObject m_WeaponListRoot;

    [SerializeField]
    public GameObject m_ButtonRoot;

    [SerializeField]
    private NumSprite m_NumJewel;

    [SerializeField]
    private GameObject m_JewelSprite;

    [SerializeField]
    private UITexture m_ItemTexture;

    [SerializeField]
    private UISprite m_SpriteRenzoku;

    [SerializeField]
    private UILabel m_LabelCrystalNum;

    [SerializeField]
    private Transform m_ItemPossessionRoot;
    /// <summary>
    /// Created on first need under m_ItemPossessionRoot, then reused.
    /// </summary>
    private UI_GachaItemPossession m_ItemPossesion;

    [SerializeField]
    private UITexture m_TextureButtonOverlay;

    [SerializeField]
    private Transform m_campaignBannerLocator;
    /// <summary>
    /// Created on first need under m_campaignBannerLocator, then reused or hidden.
    /// </summary>
    private UI_GachaButtonBanner m_campaignBanner;

    /// <summary>
    /// Stored by Open. OnButtonGacha passes true and OnButtonBack passes false. While it is null,
    /// both buttons do nothing.
    /// </summary>
    private System.Action<bool> completeCallback = null;

    /// <summary>
    /// The detail screen currently open. At most one exists, because opening another closes this
    /// one first.
    /// </summary>
    private UI_GachaWeaponResult m_WeaponResult;

    public void Open(GachaWeaponExeModel.Param result, System.Action<bool> onComplete)
    {
        // Raised at the start and cleared at the end of this same synchronous call.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

        completeCallback = onComplete;

        // 所持武器アイコン生成.
        CreateWeaponList(result.weapons);

        // ボタン表示設定.
        SetupButtonSprite();

        // RefreshCrystalNum reads costItem directly, so LastWeaponGachaInfo must be non-null here,
        // unlike in SetupButtonSprite.
        RefreshCrystalNum(Owner.LastWeaponGachaInfo);

        // キャンペーンバナー表示設定.
        UpdateCampaignInfo(result.campaignGachaInfo);
        m_ButtonOnceMore.gameObject.SetActive(result.EnableRetry);

        // BGMを再生.
        Singleton<SoundManager>.I.Play(SoundManager.BGM.Menu);

        // 0.3f演出ありのフェードイン.
        float FADE_TIME = 0.3f;
        // Fades in from 0 over FADE_TIME seconds.
        Singleton<TransitionManager>.I.FadeIn(0f, FADE_TIME);
        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
    }

    /// <summary>
    /// 武器アイコン生成.
    /// </summary>
    private void CreateWeaponList(List<WeaponModel.Param> weapons)
    {
        // With no slots configured, no icons are shown and the list root keeps its position.
        if (m_GachaWeaponResultInfoList == null)
        {
            return;
        }

        // アイテム一覧生成実行.

        foreach (var item in m_GachaWeaponResultInfoList.Select((v, i) => new { v, i }))
        {
            
            // Slot i shows weapons[i]. Slots past the weapon count are hidden, and weapons past
            // the slot count are not shown. For example, 3 weapons and 10 slots show slots 0-2 and
            // hide 3-9.
            if (weapons.Count <= item.i)
            {
                item.v.m_Icon.gameObject.SetActive(false);
            }
            else
            {
                item.v.m_Icon.gameObject.SetActive(true);

                var itemModel = weapons[item.i];
                var icon = item.v.m_Icon;
                if (icon != null)
                {
                    icon.Open(itemModel, true);
                    icon.SetEquiped(false);
                    icon.LoadWeaponObject();

                    // itemModel is declared inside the loop, so each lambda captures its own
                    // weapon.
                    icon.m_OnClick = (UI_WeaponEditListItem Item) =>
                    {
                        OpenGachaWeaponResult(itemModel);
                    };
                }
            }
        }

        if (m_WeaponListRoot != null)
        {
            // With more than five weapons the list sits at its origin. With five or fewer it is
            // shifted 160 along x.
            if (weapons.Count > 5)
            {
                m_WeaponListRoot.transform.localPosition = Vector3.zero;
            }
            else
            {
                m_WeaponListRoot.transform.localPosition = new Vector3(160f, 0f, 0f);
            }
        }
    }

    private void OpenGachaWeaponResult(WeaponModel.Param weapon)
    {
        // Closes any earlier detail first, so only one exists at a time.
        CloseGachaWeaponResult();

        if (m_ButtonRoot != null)
        {
            m_ButtonRoot.gameObject.SetActive(false);
        }

        if (m_WeaponListRoot != null)
        {
            m_WeaponListRoot.gameObject.SetActive(false);
        }

        // Which prefab is loaded depends on the player's IsEnableWeaponSkill flag.
        string path = Singleton<GlobalDataManager>.I.m_Player.IsEnableWeaponSkill
            ? "UI/Prefabs/Gacha/UI_GachaWeaponResult_v2"
            : "UI/Prefabs/Gacha/UI_GachaWeaponResult";

        GameObject obj = Instantiate(Resources.Load(path)) as GameObject;
        // Assigning transform.parent keeps the world transform. The local position, scale and
        // rotation are therefore reset so the detail sits at this screen's origin.
        obj.transform.parent = transform;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;
        obj.transform.localRotation = Quaternion.identity;

        UI_GachaWeaponResult ui_GachaWeaponResult = obj.GetComponent<UI_GachaWeaponResult>();
        ui_GachaWeaponResult.Owner = Owner; // 他画面から開かれるため、加えて.
        ui_GachaWeaponResult.ButtonEnable = false;

        // The close callback destroys the detail through m_WeaponResult, which is assigned only
        // after Open returns. The callback must therefore fire later, not during Open.
        ui_GachaWeaponResult.Open(weapon, false, false, false, (bool ret) =>
        {
            if (m_ButtonRoot != null)
            {
                m_ButtonRoot.gameObject.SetActive(true);
            }

            if (m_WeaponListRoot != null)
            {
                m_WeaponListRoot.gameObject.SetActive(true);
            }

            Destroy(m_WeaponResult.gameObject);
            m_WeaponResult = null;
        });

        m_WeaponResult = ui_GachaWeaponResult;
    }

    /// <summary>
    /// 現在表示中の武器詳細結果を終了します.
    /// </summary>
    private void CloseGachaWeaponResult()
    {
        if (m_WeaponResult != null)
        {
            Destroy(m_WeaponResult.gameObject);
        }

        m_WeaponResult = null;
    }

    private void SetupButtonSprite()
    {
        // Without gacha info, the badge, cost digits and cost icons are left unchanged.
        var info = Owner.LastWeaponGachaInfo;
        if (info == null)
            return;

        if (m_SpriteRenzoku != null)
        {
            m_SpriteRenzoku.gameObject.SetActive(true);
            // Only 5-pull and 10-pull draws have a badge, and any other count hides it.
            // MakePixelPerfect resizes the sprite to its native size.
            switch (info.num)
            {
                case 5:
                    m_SpriteRenzoku.spriteName = "gacha_icn_5ren";
                    m_SpriteRenzoku.MakePixelPerfect();
                    break;

                case 10:
                    m_SpriteRenzoku.spriteName = "gacha_icn_10ren";
                    m_SpriteRenzoku.MakePixelPerfect();
                    break;

                default:
                    m_SpriteRenzoku.gameObject.SetActive(false);
                    break;
            }
            // This happens inside the null check, so the overlay is left as it is when
            // m_SpriteRenzoku is unassigned.
            m_TextureButtonOverlay.gameObject.SetActive(false);
        }

        var costItem = info.costItem;

        if (m_NumJewel != null)
        {
            // With no cost item, the crystal price is shown; otherwise the item count is shown.
            // For example, a crystalNum of 250 shows the digits 2, 5 and 0.
            m_NumJewel.Num = (costItem == null) ? info.crystalNum : costItem.num;
        }

        if (m_JewelSprite != null)
        {
            // The jewel icon and the item texture are always shown exclusively, chosen by whether
            // costItem is null.
            m_JewelSprite.gameObject.SetActive(costItem == null);
        }

        if (m_ItemTexture != null)
        {
            m_ItemTexture.gameObject.SetActive(!(costItem == null));
            if (costItem != null)
            {
                m_ItemTexture.mainTexture = Singleton<ResourceManager>.I.Load<Texture>(costItem.GetImagePath());
            }
        }
    }

    public void RefreshCrystalNum(GachaWeaponInfoModel.Param.Info gachaMaster)
    {
        // The crystal label and the possession panel are shown exclusively by costItem. The label
        // text is formatted even when it is hidden.
        m_LabelCrystalNum.gameObject.SetActive(gachaMaster.costItem == null);
        m_LabelCrystalNum.text
            = string.Format(
                Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GACHA_HOLD_CRYSTAL),
                Singleton<GlobalDataManager>.I.m_Player.status.crystal);

        m_ItemPossessionRoot.gameObject.SetActive(gachaMaster.costItem != null);
        if (gachaMaster.costItem != null)
        {
            if (m_ItemPossesion == null)
            {
                // Built on first use only. Later calls only rerun Setup.
                m_ItemPossesion = UI_Util.CreateUI<UI_GachaItemPossession>(m_ItemPossessionRoot, "Gacha/UI_GachaItemPossession_Result");
            }
            m_ItemPossesion.Setup(gachaMaster.costItem);
        }
    }

    public void UpdateCampaignInfo(CampaignGachaInfo campaignInfo)
    {
        // バナーが必要なのはキャンペーン中のみ & 上部バナーの画像が設定されているときのみ.
        if (campaignInfo == null || string.IsNullOrEmpty(campaignInfo.buttonTopImgPath))
        {
            // Hidden rather than destroyed, so a later campaign reuses the same instance.
            if (m_campaignBanner != null)
            {
                m_campaignBanner.gameObject.SetActive(false);
            }

            return;
        }

        // 表示用インスタンス生成.
        if (m_campaignBanner == null)
        {
            GameObject obj = Instantiate(Resources.Load("UI/Prefabs/Gacha/UI_GachaButtonBanner")) as GameObject;
            // Passing false keeps the prefab's local layout relative to the locator.
            obj.transform.SetParent(m_campaignBannerLocator, false);
            m_campaignBanner = obj.GetComponent<UI_GachaButtonBanner>();
        }

        m_campaignBanner.gameObject.SetActive(true);
        m_campaignBanner.Setup(campaignInfo.buttonTopImgPath);
    }

    /// <summary>
    /// Neither handler closes this screen itself; closing is left to whoever receives the callback.
    /// </summary>
    private void OnButtonGacha()
    {
        if (completeCallback != null)
        {
            completeCallback(true);
        }
    }

    private void OnButtonBack()
    {
        if (completeCallback != null)
        {
            completeCallback(false);
        }
    }
}
