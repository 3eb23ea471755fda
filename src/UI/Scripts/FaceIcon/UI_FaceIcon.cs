/*
 * Drives a character face icon built from NGUI widgets: the character texture, a weapon
 * background, frames tinted by attribute, evolution wings, a rare glitter background, an elite
 * frame, a limit-break bar and a lock overlay. Each setter changes only its own widgets. A caller
 * builds an icon by calling Setup or SetupHideCharacter, then whichever of SetEvol, SetRare,
 * SetElite, SetBG and the rest it needs. The setters are virtual so a subclass can apply the same
 * settings to other sprites. Lock goes through SetCharaColor, so it follows such an override.
 */
using UnityEngine;

public class UI_FaceIcon : MonoBehaviour
{
    [SerializeField]
    protected UISprite bg;
    [SerializeField]
    protected UITexture kiraBG;
    [SerializeField]
    protected UISprite[] frames;
    [SerializeField]
    protected UISprite[] frames2;
    [SerializeField]
    public UISprite eliteFrame;

    [SerializeField]
    protected UITexture chara;
    [SerializeField]
    protected UISprite wingObj;
    [SerializeField]
    protected UISprite wingObj2;
    [SerializeField]
    protected GameObject limitBreak;

    [SerializeField]
    protected UIButton btn;

    [SerializeField]
    protected UIButtonMessage btnMsg;

    [SerializeField]
    protected UIButtonScale btnScale;

    [SerializeField]
    protected GameObject _lock;

    [HideInInspector]
    public Texture2D charaTex;

    [HideInInspector]
    public Texture2D maskTex;

	private bool isFirstSetup = true;

    /// <summary>
    /// Indexed by attribute number. SetFrameAttributeColor reads only indices 1 through 5, so index
    /// 0 is not read there.
    /// </summary>
    protected Color[] attributeColors = new Color[6] {
                                                        new Color(1f,1f,1f),                //!< 無し
                                                        new Color(1f,120f/255f,120f/255f),  //!< 火
                                                        new Color(120f/255f,1f,1f),         //!< 水
                                                        new Color(1f,210f/255f,0f),         //!< 風
                                                        new Color(210f/255f,80f/255f,1f),   //!< 闇
                                                        new Color(1f,1f,1f)                 //!< 光 ※現在存在しない属性なので適当
                                                    };

    /// <summary>
    /// Stores both textures for later readers, but only the character texture is shown; the mask is
    /// kept in maskTex without being applied here. The default attribute of -1 gives the plain
    /// white frame.
    /// </summary>
    public virtual void Setup(Texture2D chara, Texture2D mask, int charaId = -1, int attribute = -1)
    {
        this.charaTex = chara;
        this.maskTex = mask;

		if (this.isFirstSetup)
		{
			this.isFirstSetup = false;
		}

		this.chara.mainTexture = chara;

        SetFrameAttributeColor(attribute);
    }

    /// <summary>
    /// Puts the icon into a neutral state. Optional decorations are hidden, the background stays
    /// visible with its sprite name cleared, and frames go back to the plain white style through
    /// SetFrameAttributeColor(-1).
    /// </summary>
    public virtual void SetupHideCharacter(Texture2D chara, Texture2D mask)
    {
        charaTex = chara;
        maskTex = mask;

        if (isFirstSetup)
        {
            isFirstSetup = false;
        }

        this.chara.mainTexture = chara;

        // 非表示にできるものをOFF
        if (kiraBG != null) kiraBG.gameObject.SetActive(false);
        if (wingObj != null) wingObj.gameObject.SetActive(false);
        if (wingObj2 != null) wingObj2.gameObject.SetActive(false);
        if (limitBreak != null) limitBreak.gameObject.SetActive(false);

        if(bg != null)
        {
            bg.gameObject.SetActive(true);
            bg.spriteName = string.Empty;
        }
        SetFrameAttributeColor(-1);
    }

    /// <summary>
    /// Splits on evolution stage: below 2 shows the first frame set, 2 or more shows frames2. For
    /// example, evolNum 0 shows frames with no wing, 1 shows frames plus wingObj, and 3 shows
    /// frames2 plus wingObj2. Entries inside both arrays must be non-null.
    /// </summary>
    public virtual void SetEvol(int evolNum)
    {
        if (this.frames != null)
        {
            for (int i = 0; i < this.frames.Length; i++)
            {
                UISprite f = this.frames[i];
                f.gameObject.SetActive((evolNum < 2));
            }
        }

        if (this.frames2 != null)
        {
            for (int i = 0; i < this.frames2.Length; i++)
            {
                UISprite f = this.frames2[i];
                f.gameObject.SetActive((evolNum >= 2));
            }
        }


        if (this.wingObj != null)
        {
            this.wingObj.gameObject.SetActive(evolNum == 1);
        }
        if (this.wingObj2 != null)
        {
            this.wingObj2.gameObject.SetActive((evolNum >= 2));
        }
    }

    public virtual void SetRare(int rare)
    {
        // Rarity 5 and above turns the glitter background on; lower values just hide kiraBG.
        bool kira = (rare >= 5);

        if (kiraBG != null)
        {
            kiraBG.gameObject.SetActive(kira);
            
            if (kira)
            {
                // Reuses an existing TweenAlpha so repeated calls reconfigure one tween instead of
                // adding more. The tween fades alpha between 0 and 0.5 and back, each way taking
                // half a second.
                TweenAlpha ta = kiraBG.GetComponent<TweenAlpha>();
                if (ta == null)
                {
                    ta = kiraBG.gameObject.AddComponent<TweenAlpha>();
                }

                ta.from = 0f;
                ta.to = 0.5f;
                ta.duration = 0.5f;
                ta.style = TweenAlpha.Style.PingPong;
            }
        }
    }

    public virtual void SetElite(int rank)
    {
        if (eliteFrame != null)
        {
            eliteFrame.enabled = true;
            // Ranks 1 to 4 pick an elite frame sprite. Any other rank, including 0, leaves the
            // frame disabled.
            switch (rank)
            {
                case 1:
                    eliteFrame.spriteName = "icn_frame_copper";
                    break;
                case 2:
                    eliteFrame.spriteName = "icn_frame_silver";
                    break;
                case 3:
                    eliteFrame.spriteName = "icn_frame_gold";
                    break;
                case 4:
                    eliteFrame.spriteName = "icn_frame_diamond";
                    break;
                default:
                    eliteFrame.enabled = false;
                    break;
            }
        }
    }

    public virtual void SetBG(Refer.WeaponType weapon)
    {
        // Weapon types not listed here leave the current background sprite unchanged. bg has to be
        // assigned for this method.
        switch (weapon)
        {
            case Refer.WeaponType.Axe:
                bg.spriteName = "icn_bg_axe";
                break;
            case Refer.WeaponType.Bow:
                bg.spriteName = "icn_bg_bow";
                break;
            case Refer.WeaponType.Glove:
                bg.spriteName = "icn_bg_glv";
                break;
            case Refer.WeaponType.Rod:
                bg.spriteName = "icn_bg_rod";
                break;
            case Refer.WeaponType.Spear:
                bg.spriteName = "icn_bg_lnc";
                break;
            case Refer.WeaponType.Sword:
                bg.spriteName = "icn_bg_swd";
                break;
            case Refer.WeaponType.DoubleSword:
                bg.spriteName = "icn_bg_wswd";
                break;
            case Refer.WeaponType.RiderLance:
                bg.spriteName = "icn_bg_ride";
                break;
            case Refer.WeaponType.Orb:
                bg.spriteName = "icn_bg_change";
                break;
            case Refer.WeaponType.Berserker:
                bg.spriteName = "icn_bg_lswd";
                break;
            case Refer.WeaponType.RuneSaber:
                bg.spriteName = "icn_bg_rune";
                break;
            case Refer.WeaponType.None:
                bg.spriteName = "icn_bg_none";
                break;
        }
    }

    public virtual void SetCharaColor(Color color)
    {
        if (chara != null)
        {
            chara.color = color;
        }
    }

    /// <summary>
    /// Turns click handling, button messages and press scaling on or off together. A component that
    /// is not assigned is skipped.
    /// </summary>
    public void SetButtonEnable(bool enable)
    {
        if (this.btn != null)
        {
            this.btn.enabled = enable;
        }
        if (this.btnMsg != null)
        {
            this.btnMsg.enabled = enable;
        }
        if (this.btnScale != null)
        {
            this.btnScale.enabled = enable;
        }
    }

    public void SetLimitBreakBar(int exceedCnt)
    {
        // A count of zero or less leaves limitBreak as it is, so it is not hidden here. Otherwise
        // SetupRainbow runs for indices 0 up to exceedCnt - 1; for example, 3 calls it with 0, 1
        // and 2.
        if (exceedCnt > 0)
        {
            limitBreak.gameObject.SetActive(true);
            UI_UnitEnhanceTreeMenuLimitBreakButton bar = limitBreak.GetComponent<UI_UnitEnhanceTreeMenuLimitBreakButton>();
            for (int i = 0; i < exceedCnt; i++)
            {
                bar.SetupRainbow(i);
            }
        }
    }

    /// <summary>
    /// A null array is ignored, but every entry inside a non-null array must be assigned.
    /// </summary>
    private void SetFrameEnable(UISprite[] sprits, bool enable)
    {
        if (sprits == null)
        {
            return;
        }
        for (int i = 0; i < sprits.Length; i++)
        {
            UISprite sprit = sprits[i];
            sprit.gameObject.SetActive(enable);
        }
    }

    /// <summary>
    /// Colour and sprite are chosen by separate tests. Attribute 0 or less gives the plain frame
    /// sprite in white. 1 to 5 give the element sprite tinted from attributeColors. 6 or more still
    /// gives the element sprite, but in white. For example, attribute 2 yields icn_frame_element
    /// tinted (120/255, 1, 1), and evolved frames get icn_frame_evol_element in the same tint.
    /// </summary>
    public virtual void SetFrameAttributeColor(int attribute)
    {
        Color c = Color.white;
        if (attribute > 0 && attribute < this.attributeColors.Length)
        {
            c = this.attributeColors[attribute];
        }

        if (this.frames != null)
        {
            for (int i = 0; i < this.frames.Length; i++)
            {
                UISprite f = this.frames[i];
                if (attribute <= 0)
                {
                    f.spriteName = "icn_frame";
                }
                else
                {
                    f.spriteName = "icn_frame_element";
                }
                f.color = c;
            }
        }

        if (this.frames2 != null)
        {
            for (int i = 0; i < this.frames2.Length; i++)
            {
                UISprite f = this.frames2[i];
                if (attribute <= 0)
                {
                    f.spriteName = "icn_frame_evol";
                }
                else
                {
                    f.spriteName = "icn_frame_evol_element";
                }
                f.color = c;
            }
        }
    }

    /// <summary>
    /// Clears the texture, so IsValidCharaTexture reports false until a new one is assigned.
    /// </summary>
    public void ResetCharaTexture()
    {
        chara.mainTexture = null;
    }

    public bool IsValidCharaTexture()
    {
        return chara.mainTexture != null;
    }

    /// <summary>
    /// Greys the character through the virtual SetCharaColor and shows the lock overlay when one is
    /// assigned. Nothing in this class undoes it.
    /// </summary>
    public void Lock()
    {
        SetCharaColor(Color.gray);
        if (_lock != null)
        {
            _lock.gameObject.SetActive(true);
        }
    }

    void Start()
    {
    }

    /// <summary>
    /// リソースアン読み込みメソッド 
    ///  追加で読みこんだリソースを消すときのみ
    /// </summary>
    public void UnloadResource()
    {
    }

    void Update()
    {
    }
}
