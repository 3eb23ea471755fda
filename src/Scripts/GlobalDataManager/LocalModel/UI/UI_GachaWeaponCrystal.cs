/*
 * Shows a weapon gacha banner with a rotating 3D weapon model rendered into a texture, up to three
 * draw buttons and an optional ticket possession display. Setup takes the first non-null entry of
 * its array as the head master, whose description and weaponAds drive the model and information
 * panel. Array indexes 0, 1 and 2 map to the 1, 5 and 10 buttons. In Idle, Update spins the model
 * and after a timeout moves to Close; it tears the model down and builds the next weaponAds entry,
 * which returns the step to Idle. Button presses forward the matching button's Master to
 * m_OnButton.
 */
using UnityEngine;

public class UI_GachaWeaponCrystal : MonoBehaviour
{
    /// <summary>
    /// Extra height that GetHeight adds while the possession root is active.
    /// </summary>
    private const float ITEM_POSSESSION_HEIGHT = 32f;

    /// <summary>
    /// Update animates only in Idle; Open and Close cover the time a model is being built or torn
    /// down.
    /// </summary>
    enum Step
    {
        Open,
        Idle,
        Close,
    }
    Step step;

    [SerializeField]
    private UISprite                bg;
    [SerializeField]
    private UIPanel                 panel;
    [SerializeField]
    private UISprite                m_SpriteCost;
    [SerializeField]
    private UI_GachaButton          m_button1;
    [SerializeField]
    private UI_GachaButton          m_button5;
    [SerializeField]
    private UI_GachaButton          m_button10;
    [SerializeField]
    private UI_GachaWeaponInformation   information;
    [SerializeField]
    private GameObject              modelRoot;
    [SerializeField]
    private GameObject              buttonRoot;
    [SerializeField]
    private GameObject              rotateNode;

    [SerializeField]
    private Camera                  modelCamera;
    [SerializeField]
    private UISprite                m_SpriteTop;
    [SerializeField]
    private UISprite                m_SpriteBottom;  
    [SerializeField]
    private UILabel                 m_LabelDescription;

    [SerializeField, Header("チケット所持数")]
    private Transform m_ItemPossessionRoot;
    private UI_GachaItemPossession m_ItemPossession;

    /// <summary>
    /// Receives the pressed button's master; assigned at the end of Setup.
    /// </summary>
    public System.Action<GachaWeaponInfoModel.Param.Info> m_OnButton;

    /// <summary>
    /// The first non-null entry passed to Setup; it supplies the description and the weaponAds list
    /// that is cycled through.
    /// </summary>
    private GachaWeaponInfoModel.Param.Info     m_HeadGachaMaster;
    private Weapon          weapon;
    /// <summary>
    /// Created on the first SetupWeaponInfo call and reused for every weapon after that.
    /// </summary>
    private RenderTexture   m_RenderTexWeaponModel;

    /// <summary>
    /// Accumulates DeltaTime3D while Idle; it is reset when the next weapon is set up.
    /// </summary>
    private float           timer;
    /// <summary>
    /// Index into weaponAds of the weapon now shown.
    /// </summary>
    private int             dispWeaponInfoId;

    /// <summary>
    /// When true, Update skips rotation and GetHeight uses the background height directly.
    /// </summary>
    private bool            isSimple;
    /// <summary>
    /// True when the head master has a description; this makes the background taller and moves the
    /// buttons lower.
    /// </summary>
    private bool            isLabelExist;
	
    public void Setup(GachaWeaponInfoModel.Param.Info[] gm, bool dataUnderBanner, System.Action<GachaWeaponInfoModel.Param.Info> onComplete,AssetsModel assets)
    {
        // gm needs at least one non-null entry, because the next lines read the result's
        // description.
        m_HeadGachaMaster = System.Array.Find(gm, m=>m!=null);
        dispWeaponInfoId = 0;
        // Must be set before SetupWeaponInfo, which sizes the background from it.
        isLabelExist = !string.IsNullOrEmpty(m_HeadGachaMaster.description);
        
        SetupWeaponInfo(dispWeaponInfoId);
        if (m_LabelDescription != null)
        {
            m_LabelDescription.text = m_HeadGachaMaster.description;
        }
        // Entry i of gm feeds the i-th button, so gm needs at least three elements.
        UI_GachaButton[] gBtn = new UI_GachaButton[] { m_button1, m_button5, m_button10 };
        for (int i = 0, iMax = gBtn.Length; i < iMax; i++)
        {            
            if (gm[i] == null)
            {
                gBtn[i].gameObject.SetActive(false);
            }
            else
            {
                gBtn[i].gameObject.SetActive(true);
                gBtn[i].Setup(gm[i], assets);
            }
        }
        // When exactly one button is active, it is centered at x 0; other combinations keep their
        // prefab positions.
        if (gm[0] != null
            && gm[1] == null
            && gm[2] == null)
        {
            m_button1.transform.SetLocalPositionX(0);
        }
        if (gm[0] == null
            && gm[1] != null
            && gm[2] == null)
        {
            m_button5.transform.SetLocalPositionX(0);
        }
        if (gm[0] == null
            && gm[1] == null
            && gm[2] != null)
        {
            m_button10.transform.SetLocalPositionX(0);
        }

        // Uses the first entry that has a costItem: with [null, A without cost, B with cost], B's
        // cost is shown.
        var costModel = System.Array.Find(gm, m => m != null && m.costItem != null);
        var cost = costModel == null ? null : costModel.costItem;
        // The root is hidden when no entry has a cost, which also removes ITEM_POSSESSION_HEIGHT
        // from GetHeight.
        m_ItemPossessionRoot.gameObject.TrySetActive(cost != null);
        if (cost != null)
        {
            if (m_ItemPossession == null)
            {
                m_ItemPossession = UI_Util.CreateUI<UI_GachaItemPossession>(m_ItemPossessionRoot, "Gacha/UI_GachaItemPossession");
            }
            m_ItemPossession.Setup(cost);
        }

        m_OnButton = onComplete;
    }

    public void SetFreeGacha( bool isFree )
    {
        m_SpriteCost.gameObject.SetActive(!isFree);
    }

    /// <summary>
    /// Builds the model for weaponAds[id] under rotateNode with per-type offsets, fills the
    /// information panel, enters Idle and sizes the background.
    /// </summary>
    private void SetupWeaponInfo(int id)
    {
        step = Step.Open;

        if (m_RenderTexWeaponModel == null)
        {
            // A 512x512 ARGB32 texture with 24-bit depth: modelCamera renders into it and the
            // information panel's modelView displays it.
            m_RenderTexWeaponModel = new RenderTexture(512, 512, 24, RenderTextureFormat.ARGB32);
            modelCamera.targetTexture = m_RenderTexWeaponModel;
            information.modelView.mainTexture = m_RenderTexWeaponModel;
        }

        // A new Weapon is created on each call; Update's cycle cleans the previous one through
        // CloseCharaInfo before calling this again.
        weapon = new Weapon();
        weapon.SetupModel(m_HeadGachaMaster.weaponAds[id].wId, -1);
        weapon.model.transform.parent = rotateNode.transform;
        weapon.model.transform.localScale = Vector3.one*100f;

        // The type is the id divided by 10000 with integer division, so an id of 30012 gives type
        // value 3.
        var wType = (Refer.WeaponType)(m_HeadGachaMaster.weaponAds[id].wId / 10000);
        switch (wType)
        {
            case Refer.WeaponType.Sword:
            case Refer.WeaponType.RuneSaber:
                rotateNode.transform.localPosition = new Vector3(0, 65.8f, 5);
                weapon.model.transform.rotation = Quaternion.Euler(300, 0, 15);
                weapon.model.transform.localPosition = new Vector3(0,-43, 0);
                break;
            // Two-part types (Glove and DoubleSword) also place model2 under rotateNode and put it
            // on the Player layer with the main model.
            case Refer.WeaponType.Glove:
                rotateNode.transform.localPosition = new Vector3(0, 0, -50);
                weapon.model.transform.localPosition = new Vector3(-18,    62,  -8);
                weapon.model.transform.localRotation = Quaternion.Euler(  288.0f, 246.5f,  128.6f);
                weapon.model2.transform.parent = rotateNode.transform;
                weapon.model2.transform.localScale = new Vector3(100, -100, 100);
                weapon.model2.transform.localRotation = Quaternion.Euler( 309,  246.7f,  122.8f);
                weapon.model2.transform.localPosition = new Vector3( -13,   44.1f,      9.2f);
                weapon.model2.layer = LayerMask.NameToLayer("Player");
                break;
            case Refer.WeaponType.Axe:
                rotateNode.transform.localPosition = new Vector3(0, 0, 5);
                weapon.model.transform.rotation = Quaternion.Euler(300, 0, 15);
                weapon.model.transform.localPosition = new Vector3(0, 30, 0);
                break;
            case Refer.WeaponType.Bow:
                rotateNode.transform.localPosition = new Vector3(0, 0, 5);
                weapon.model.transform.rotation = Quaternion.Euler(300, 0, 15);
                weapon.model.transform.localPosition = new Vector3(0, 55, 0);
                break;
            case Refer.WeaponType.Spear:
                rotateNode.transform.localPosition = new Vector3(0, -17.6f, 36);
                weapon.model.transform.rotation = Quaternion.Euler(281, 185, 350);
                weapon.model.transform.localPosition = new Vector3(0, 30, 0);
                break;
            case Refer.WeaponType.Rod:
                rotateNode.transform.localPosition = new Vector3(0, 75, -23);
                weapon.model.transform.rotation = Quaternion.Euler(300, 0, 15);
                weapon.model.transform.localPosition = new Vector3(0, -26, 0);
                break;
            case Refer.WeaponType.DoubleSword:
                rotateNode.transform.localPosition = new Vector3(-4, 27, 10);
                weapon.model.transform.localPosition = new Vector3(3, -12,  0);
                weapon.model.transform.localRotation = Quaternion.Euler(36,  90,  270);
                weapon.model.transform.localScale = Vector3.one*150;
                weapon.model2.transform.parent = rotateNode.transform;
                weapon.model2.transform.localPosition = new Vector3(15, 24,  12);
                weapon.model2.transform.localRotation = Quaternion.Euler(60,  90,  270);
                weapon.model2.transform.localScale = Vector3.one*150;
                weapon.model2.layer = LayerMask.NameToLayer("Player");
                break;
            case Refer.WeaponType.RiderLance:
                rotateNode.transform.localPosition = new Vector3(0, -30, 120);
                weapon.model.transform.rotation = Quaternion.Euler(300, 0, 15);
                weapon.model.transform.localPosition = new Vector3(0, 30, 0);
                break;
            case Refer.WeaponType.Orb:
                rotateNode.transform.localPosition = new Vector3(0, 0, 0);
                weapon.model.transform.rotation = Quaternion.Euler(0, 0, 0);
                weapon.model.transform.localPosition = new Vector3(0, 50, 0);
                break;
            case Refer.WeaponType.Berserker:
                rotateNode.transform.localPosition = new Vector3(0, 9, 5);
                weapon.model.transform.rotation = Quaternion.Euler(291.5f, 0, 15);
                weapon.model.transform.localPosition = new Vector3(0, 0, 0);
                weapon.model.transform.localScale = Vector3.one * 40;
                break;
            default:
                rotateNode.transform.localPosition = new Vector3(0, 0, 5);
                weapon.model.transform.rotation = Quaternion.Euler(300, 0, 15);
                weapon.model.transform.localPosition = new Vector3(0, 0, 0);
                break;
        }
        // RuneSaber models get their glow shader fixed once positioning is done.
        if(wType == Refer.WeaponType.RuneSaber) {
            WeaponModel.FixGlowShader(weapon.model);
        }
        weapon.model.layer = LayerMask.NameToLayer("Player");

        information.Setup(m_HeadGachaMaster.weaponAds[id]);
        step = Step.Idle;
        isSimple = false;

        //bgサイズ
        int bgHeight  = 290;
        float buttonYPos  = -670;
        if( isLabelExist )
        {
            bgHeight  =  353;
            buttonYPos  = -734.8f;
        }
        this.bg.height = bgHeight;
        buttonRoot.transform.localPosition = new Vector3(0,buttonYPos,0);
    }

    /// <summary>
    /// Cleans up the current model at once, then runs onComplete from the information panel's Close
    /// callback.
    /// </summary>
    private void CloseCharaInfo(System.Action onComplete)
    {
        if (weapon != null)
        {
            weapon.CleanupModel();
            weapon = null;
        }
        information.Close(()=>
        {
            if(onComplete != null) onComplete();
        });
    }

    private void Update()
    {
        switch( step )
        {
            case Step.Open:
                break;
            case Step.Idle:
                if ( !isSimple )
                {
                    // The angle is timer times 90 degrees, so a timer of 2 gives a 180-degree
                    // turn.
                    rotateNode.transform.localRotation = Quaternion.Euler(0, timer * 90, 0);

                    if (timer > 10)
                    {
                        step = Step.Close;
                        // Wraps to 0 after the last entry, so 3 ads show in the order 0, 1, 2, 0.
                        dispWeaponInfoId++;
                        if (dispWeaponInfoId >= m_HeadGachaMaster.weaponAds.Count)
                        {
                            dispWeaponInfoId = 0;
                        }
                        // The timer is reset only once the next weapon is set up; while in Close
                        // this branch doesn't run, so the timer does not advance.
                        CloseCharaInfo(() =>
                        {
                            SetupWeaponInfo(dispWeaponInfoId);
                            timer = 0;
                        });
                    }
                    // The timer advances after the check, so the switch happens on the first frame
                    // that begins with a timer above 10.
                    timer += Singleton<TimeManager>.I.DeltaTime3D;
                }
                break;
            case Step.Close:
                break;
        }
    }

    /// <summary>
    /// Releases only the current model; the information panel and step are left unchanged.
    /// </summary>
    public void Close()
    {
        if (weapon != null)
        {
            weapon.CleanupModel();
            weapon = null;
        }
    }

    protected void OnButton(GameObject buttonObj)
    {
        string name = buttonObj.name;
        switch (name)
        {
        // Each button forwards its own Master cast to the weapon info type.
        case "Button Gacha 1":      this.m_OnButton.SafeInvoke(this.m_button1.Master as GachaWeaponInfoModel.Param.Info); break;
        case "Button Gacha 5":      this.m_OnButton.SafeInvoke(this.m_button5.Master as GachaWeaponInfoModel.Param.Info); break;
        case "Button Gacha 10":     this.m_OnButton.SafeInvoke(this.m_button10.Master as GachaWeaponInfoModel.Param.Info); break;
        }
    }

    /// <summary>
    /// Places a finger prefab at the center of the 1-draw button with unit scale.
    /// </summary>
    public void CreateFinger()
    {
        var objFinger = Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;
        objFinger.transform.parent = m_button1.transform;
        objFinger.transform.localScale = Vector3.one;
        objFinger.transform.localPosition = Vector3.zero;
    }

	/// <summary>
	/// With a description, information.Height 400, top 50, bottom 30 and possession shown, the
	/// result is 400 + 50 + 70 + 32 + 30 = 582.
	/// </summary>
	public float GetHeight()
	{
        float baseHeight = 0f;
        if( this.isSimple )
        {
            baseHeight = this.bg.height;
        }
        else if( this.isLabelExist )
        {
            baseHeight =  (information.Height + m_SpriteTop.height + 70f);
        }
		else
		{
            baseHeight = (information.Height + m_SpriteTop.height);
		}

        // Uses activeSelf, which Setup sets from whether any entry has a cost.
        if (m_ItemPossessionRoot.gameObject.activeSelf)
        {
            baseHeight += ITEM_POSSESSION_HEIGHT;
        }

        return baseHeight + m_SpriteBottom.height;
	}
}
