/*
 * A list cell for a combine material list that shows a weapon, an accessory or an empty slot. Each
 * Open method resets the ready flag, the selection marker and the texture, then fills in the
 * frame, stars, icons, markers, label and custom-slot icons. The thumbnail is not loaded there: it
 * is requested only when a collider named "Collider Cull" enters the trigger, and released on exit
 * or destroy, with m_LastPath shared between load and unload. Clicks are ignored until a texture
 * has arrived, then go to m_OnClick or m_OnClickDisable depending on m_IsEnable.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class UI_WeaponCombineListItem : MonoBehaviour
{
	[SerializeField]
	public UISprite m_SpriteBG;
	[SerializeField]
	public UITexture m_TextureImage;
	/// <summary>
	/// Rarity stars; element 0 also cross-fades with the first custom-slot icon in UpdateFade.
	/// </summary>
	[SerializeField]
	private List<UISprite> m_Starts;
	[SerializeField]
	public UISprite m_SpriteMask;
	[SerializeField]
	public UISprite m_SpriteIcnEquiped;
	[SerializeField]
	public UILabel m_LabelLV;
	[SerializeField]
	public UISprite m_SpriteFrame;
	[SerializeField]
	public UISprite m_SpriteOverlay;
	[SerializeField]
	private GameObject m_ObjSelectedMarker;
    [SerializeField]
    private GameObject m_ObjExchangedMarker;
	[SerializeField]
	private GameObject m_ObjFavoriteMarker;
	[SerializeField]
	private UISprite m_SpriteTypeIcon;
    [SerializeField]
    private UISprite m_SpriteElemIcon;
	[SerializeField]
	private UISprite m_SpritePresentIcon;
	[SerializeField]
	private List<UISprite> m_SpriteCustomIcons;

    /// <summary>
    /// Size applied to m_TextureImage by OpenWeapon; OpenAccessory uses m_SizeAccessoryImg instead,
    /// and Open keeps whatever size was last set.
    /// </summary>
    [SerializeField]
    private UnityEngine.Vector2 m_SizeWeaponImg = new UnityEngine.Vector2(150,100);
    [SerializeField]
    private UnityEngine.Vector2 m_SizeAccessoryImg = new UnityEngine.Vector2(90, 90);

    /// <summary>
    /// Chooses which click callback OnButton calls; each Open method resets it to false.
    /// </summary>
    private bool m_IsEnable = false;
    /// <summary>
    /// Set true only inside a load callback once the texture is assigned; OnButton does nothing
    /// while it is false.
    /// </summary>
    private bool m_IsReady = false;
	/// <summary>
	/// Path of the texture currently requested; empty means nothing is held, and an equal path
	/// makes the load methods return without a new request.
	/// </summary>
	private string m_LastPath = string.Empty;
	public WeaponModel.Param m_Weapon = null;
    public AccessoryModel.Param m_Accessory = null;

    public enum InfoType
    {
        Lv,
        AtkParam,
        DefParam,
        HitParam,
        Price,
        AddExp,
        GetExp,
        None
    }
    [SerializeField]
    private UI_WeaponIconAdjuster m_weaponIconAdjuster = new UI_WeaponIconAdjuster();

    public System.Action<UI_WeaponCombineListItem> m_OnClick = null;
    public System.Action<UI_WeaponCombineListItem> m_OnClickDisable = null;
    public UnitModel.Param m_EquipedUnit = null;
    private InfoType m_InfoType = InfoType.None;

	private bool m_IsExchanged = false;
	private bool m_IsEquiped = false;
	private bool m_IsFavorite = false;
    private string m_DefaultFrameName = "pl_weaponframe_normal";

	#region MonoBehavior functions
	void OnDestroy()
	{
		UnloadObject ();
	}
	#endregion

    /// <summary>
    /// Only one of m_Weapon and m_Accessory stays set, so the trigger-driven loads fetch just the
    /// matching thumbnail.
    /// </summary>
    public void OpenWeapon(WeaponModel.Param weapon)
	{
		m_Weapon = weapon;
        m_Accessory = null;
		m_IsEnable = false;
		m_IsReady = false;

        OnSelect(false);

		m_TextureImage.gameObject.SetActive(false);
        m_TextureImage.width = (int)m_SizeWeaponImg.x;
        m_TextureImage.height = (int)m_SizeWeaponImg.y;

		//プレゼント武器かどうか
		if(m_SpritePresentIcon != null)
		{
			m_SpritePresentIcon.gameObject.SetActive(weapon.IsPresent);
		}

        RefreshElemIcon();
        //強化色を付与する
        RefreshEnhanceIcon();

		//レアリティ
		foreach(var it in m_Starts.Select((v,i) => new{v, i}))
		{
			it.v.spriteName = m_Weapon.GetRarityStarSpriteName(false);
			it.v.gameObject.SetActive(it.i < m_Weapon.rarity);
		}
		m_SpriteFrame.spriteName = m_Weapon.GetRarityFrameSpriteName();

		//属性
		if(m_SpriteTypeIcon != null)
		{
			m_SpriteTypeIcon.gameObject.SetActive(true);
			m_SpriteTypeIcon.spriteName = m_Weapon.GetSpriteElmName();
            int lv = m_Weapon.advancedJobLevel;
            // The adjuster sizes the type icon by advancedJobLevel, and the present icon is then
            // given the same width and height.
            m_weaponIconAdjuster.Apply(lv,m_SpriteTypeIcon);

            // プレゼント
            if (m_SpritePresentIcon != null)
            {
                m_SpritePresentIcon.width = m_weaponIconAdjuster.GetWidth(lv,m_SpriteTypeIcon);
                m_SpritePresentIcon.height = m_weaponIconAdjuster.GetHeight(lv,m_SpriteTypeIcon);
            }
		}

		// SetFavorite also writes the flag back into m_Weapon.favorite before refreshing the
		// markers.
		SetFavorite(weapon.favorite);
		PutLabel();

		// カスタムスキル
		SetCustomSkill();
	}

    //装備品を材料リストに表示する場合はこちら
    public void OpenAccessory(AccessoryModel.Param accessory)
    {
        m_Weapon    = null;
        m_Accessory = accessory;
        m_IsEnable = false;
		m_IsReady = false;

        OnSelect(false);

        m_TextureImage.gameObject.SetActive(false);
        m_TextureImage.width = (int)m_SizeAccessoryImg.x;
        m_TextureImage.height = (int)m_SizeAccessoryImg.y;

		//プレゼント武器かどうか
		if(m_SpritePresentIcon != null)
		{
			m_SpritePresentIcon.gameObject.SetActive(false);
        }

		// Only the first star is hidden here, and the background is reset to the plain frame
		// sprite.
		m_Starts[0].gameObject.SetActive(false);
        m_SpriteFrame.spriteName = m_DefaultFrameName;
        if (m_SpriteElemIcon != null)
        {
            m_SpriteElemIcon.gameObject.SetActive(false);
        }
        if (m_SpriteBG != null)
        {
            m_SpriteBG.spriteName = "pl_weaponframe";
        }

		//属性
		if(m_SpriteTypeIcon != null)
		{
			m_SpriteTypeIcon.gameObject.SetActive(false);
        }

		SetFavorite(accessory.favorite);
		PutLabel();

		// カスタムスキル
		SetCustomSkill();
    }

	//空のアイテムとして表示する
	public void Open()
	{
        // Both models are cleared first, so the check on m_Weapon below always takes the else
        // branch.
        m_Weapon    = null;
        m_Accessory = null;
		m_IsEnable = false;
		m_IsReady = false;

        OnSelect(false);

		m_TextureImage.gameObject.SetActive(false);

		//プレゼント武器かどうか
		if(m_Weapon != null)
		{
			if(m_SpritePresentIcon != null)
			{
				m_SpritePresentIcon.gameObject.SetActive(m_Weapon.IsPresent);
			}
		}
		else
		{
			if(m_SpritePresentIcon != null)
			{
				m_SpritePresentIcon.gameObject.SetActive(false);
			}
		}

		m_Starts[0].gameObject.SetActive(false);
		m_SpriteFrame.spriteName = m_DefaultFrameName;

		//属性
		if(m_SpriteTypeIcon != null)
		{
			m_SpriteTypeIcon.gameObject.SetActive(false);
		}

		SetFavorite(false);
		PutLabel();

		// カスタムスキル
		SetCustomSkill();
	}

	/// <summary>
	/// Shows giveExp of the weapon, or of the accessory when there is no weapon; an empty slot gets
	/// an empty label.
	/// </summary>
	public void PutLabel()
	{
		string label = string.Empty;
		if(m_Weapon != null)
		{
            label = string.Format("{0}", m_Weapon.giveExp.ToString());
		}
		else if(m_Accessory != null)
		{
            label = string.Format("{0}", m_Accessory.giveExp.ToString());
		}

		m_LabelLV.text = label;
    }

	private void OnTriggerEnter(Collider col)
	{
		// Only a collider with this exact name starts or stops loading; both loads are called and
		// the one whose model is null returns at once.
		switch(col.name)
		{
		case "Collider Cull":
			this.LoadWeaponObject();
            this.LoadAccessoryObject();
			break;
		default:
			break;
		}
    }
	private void OnTriggerExit(Collider col)
	{
		switch(col.name)
		{
		case "Collider Cull":
			this.UnloadObject();
			break;
		default:
			break;
		}
	}
	/// <summary>
	/// An unchanged path returns early so scrolling in and out repeatedly does not re-request;
	/// otherwise the old texture is released before m_LastPath is replaced.
	/// </summary>
	public void LoadWeaponObject()
	{
		if (m_Weapon == null) {
			return;
		}

		string path = m_Weapon.GetImagePath ();
		if (path.Equals (this.m_LastPath)) {
			return;
		}

		//古いファイルをアンロード
		UnloadObject ();
		m_LastPath = path;
		if (m_TextureImage != null) {
			m_TextureImage.gameObject.SetActive (false);
		}

        {
            // The callback can run after this component is destroyed, so it checks this against
            // null using Unity's destroyed-object comparison before touching the texture.
            System.Action<AssetModel> action = (asset) =>
            {
                if(this!=null)
                {
                    if (m_TextureImage != null)
                    {
                        m_TextureImage.gameObject.SetActive(true);
                        m_TextureImage.mainTexture = asset.asset as Texture2D;
						m_IsReady = true;
                    }
                }
            };

			// The request is keyed by path and this owner, the same pair UnloadObject passes to
			// Unload.
			Singleton<ResourceManager>.I.LoadAsyncRequest(m_LastPath, this, action, true, false, true);
        }
    }

    public void LoadAccessoryObject()
    {
        if (m_Accessory == null)
        {
            return;
        }

        string path = m_Accessory.GetThumbnailImagePath();
        if (path.Equals(this.m_LastPath))
        {
            return;
        }

        //古いファイルをアンロード
        UnloadObject();
        m_LastPath = path;
        if (m_TextureImage != null)
        {
            m_TextureImage.gameObject.SetActive(false);
        }

        {
            System.Action<AssetModel> action = (asset) =>
            {
                if (this != null)
                {
                    if (m_TextureImage != null)
                    {
                        m_TextureImage.gameObject.SetActive(true);
                        m_TextureImage.mainTexture = asset.asset as Texture2D;
                        m_IsReady = true;
                    }
                }
            };

            Singleton<ResourceManager>.I.LoadAsyncRequest(m_LastPath, this, action, true, false, true);
        }
    }
	/// <summary>
	/// With no path requested there is nothing to wait for, so it reports done; otherwise it is
	/// done once mainTexture has been assigned.
	/// </summary>
	public bool IsFinishLoading()
	{
        //pathが空の場合trueを返すようにする
		if(string.IsNullOrEmpty(m_LastPath))
		{
			return true;
		}
		return m_TextureImage.mainTexture != null;
	}

    /// <summary>
    /// 属性アイコンの更新
    /// </summary>
    private void RefreshElemIcon()
    {
        if (m_SpriteElemIcon != null)
        {
            // An elem of 0 hides the element icon; any other value picks its sprite name from
            // CardModel.
            int elem = m_Weapon.elem;
            bool i = (elem != 0);
            m_SpriteElemIcon.gameObject.SetActive(i);
            if (i)
            {
                m_SpriteElemIcon.spriteName = CardModel.GetAttributeSpriteName(elem);
            }
        }
    }

    //武装強化時に枠を切り替える処理
    public void RefreshEnhanceIcon()
    {
        if(m_SpriteBG == null)
        {
            return;
        }

        // The background sprite is chosen by IsEnhanced, and OpenAccessory and Open set the plain
        // sprite directly.
        if (m_Weapon.IsEnhanced)
        {
            m_SpriteBG.spriteName = "pl_weaponframe_02";
        }
        else
        {
            m_SpriteBG.spriteName = "pl_weaponframe";
        }
    }

	void IconUpdate(){
	}

	public void UnloadObject()
	{
		if(this != null)
		{
			if (m_TextureImage != null) {
				m_TextureImage.gameObject.SetActive (false);
                m_TextureImage.mainTexture = null;
            }
		}

		// The release is skipped when no path is held or the ResourceManager singleton is no
		// longer valid.
		if (!string.IsNullOrEmpty (m_LastPath) && Singleton<ResourceManager>.IsValid()) {
			Singleton<ResourceManager>.I.Unload(m_LastPath, this);
		}

		// Clearing the path lets the next load request the same texture again instead of returning
		// early.
		m_LastPath = string.Empty;
	}

	//--------------------------------------------------------
	//Event
	public void OnButton(GameObject buttonObj)
	{
        // Clicks made before the thumbnail arrives are dropped entirely, not queued.
        if(m_IsReady == false)
        {
            return;
        }

		if(m_IsEnable == true)
		{
            if (this.m_OnClick != null)
            {
                this.m_OnClick(this);
            }
		}
		else
		{
            if (this.m_OnClickDisable != null)
            {
                this.m_OnClickDisable(this);
            }
		}
	}

    public void OnSelect(bool isChecked)
    {
        if (m_ObjSelectedMarker == null)
        {
            return;
        }

        m_ObjSelectedMarker.gameObject.SetActive( isChecked );
    }

    public void SetOverlay(bool isOverlay)
    {
        m_SpriteOverlay.gameObject.SetActive(isOverlay);
    }

	public void SetExchanged(bool isExchanged)
	{

        m_IsExchanged = isExchanged;
        UpdateMarker();
	}

	public void SetEquiped(bool isEquiped, UnitModel.Param equipedUnit = null)
	{

		m_IsEquiped = isEquiped;
        m_EquipedUnit = equipedUnit;
        UpdateMarker();
	}

	public void SetFavorite(bool isFavorite)
	{
		m_IsFavorite = isFavorite;
		if(m_Weapon != null)
		{
			m_Weapon.favorite = isFavorite;
		}
		UpdateMarker();
	}

	private void UpdateMarker()
	{
		// Exchanged wins over equipped: an item that is both shows only the exchanged marker, and
		// favorite is shown independently.
		SetMarkerExchanged(m_IsExchanged);
		SetMarkerEquiped(!m_IsExchanged && m_IsEquiped);
		SetMarkerFavorite(m_IsFavorite);
	}
    private void SetMarkerExchanged(bool bEnable)
    {
        if (m_ObjExchangedMarker == null)
        {
            return;
        }

        m_ObjExchangedMarker.gameObject.SetActive(bEnable);
    }
	private void SetMarkerEquiped(bool bEnable)
	{
		// The overlay follows the equipped marker, so a value set through SetOverlay is replaced
		// the next time UpdateMarker runs.
		m_SpriteIcnEquiped.gameObject.SetActive( bEnable );
		m_SpriteOverlay.gameObject.SetActive( bEnable );

        if (bEnable && m_EquipedUnit != null)
        {
            IconUpdate();
        }

		PutLabel();
	}
	private void SetMarkerFavorite(bool bEnable)
	{
		if(m_ObjFavoriteMarker == null)
		{
			return;
		}
		
		m_ObjFavoriteMarker.gameObject.SetActive( bEnable );
	}
	// カスタムスキル表示
	private void SetCustomSkill()
	{
		string udpade = "updatefade";
		iTween.StopByName(this.gameObject, udpade);
		m_Starts[0].alpha = 1.0f;
		if(m_SpriteCustomIcons != null && m_SpriteCustomIcons.Count > 0)
		{
        	// All custom icons are hidden first; for a weapon each is then shown only if
        	// IsOpenSlot is true for its index, with a sprite chosen from that slot's level.
        	m_SpriteCustomIcons.ForEach(icon => icon.gameObject.SetActive(false));
			if(m_Weapon != null)
			{
				// カスタムIcon表示設定
				for(int i = 0; i < m_SpriteCustomIcons.Count; i++)
				{
        			m_SpriteCustomIcons[i].gameObject.SetActive(m_Weapon.IsOpenSlot(i));
					m_SpriteCustomIcons[i].spriteName
						= UI_WeaponSkillDetail.Skill.GetCustomSlotIconName(i, m_Weapon.Combine.GetSlotLv(i));
				}
			}

			// ピンポンアニメ再生
			if(m_SpriteCustomIcons[0].isActiveAndEnabled)
			{
				// Ping-pongs a value from 0 to 1 over 2 seconds, calling UpdateFade by name each
				// frame, only when the first custom icon ended up active.
				iTween.ValueTo(
					this.gameObject,
					iTween.Hash(
						"name", 	udpade,
						"from",		0f,
						"to",		1f,
						"time",		2.0f,
						"easetype",	iTween.EaseType.easeInOutExpo,
						"looptype",	iTween.LoopType.pingPong,
						"onupdate",	"UpdateFade"
					)
				);
			}
		}
	}
	private void UpdateFade(float val)
	{
		// Cross-fades the first custom icon against the first star: at 0.25 the icon has alpha
		// 0.25 and the star 0.75.
		m_SpriteCustomIcons[0].alpha = val;
		m_Starts[0].alpha = 1f - val;
	}
}
