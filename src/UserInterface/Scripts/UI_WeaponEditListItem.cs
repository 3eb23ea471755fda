/*
 * Displays one weapon as a list tile: rarity stars, frame, element, type and present icons, a
 * status label, state markers and a custom-skill highlight. Open fills every visual from a
 * WeaponModel.Param. The weapon image is loaded only while the tile overlaps the "Collider Cull"
 * trigger and is released when it leaves. m_IsReady and m_LastPath link Open, the load callback
 * and the unload path, so a reopened tile with the same image keeps its texture. Clicks reach
 * m_OnClick or m_OnClickDisable only after the image has finished loading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 武器編集画面リストアイテム.
/// </summary>
public class UI_WeaponEditListItem : MonoBehaviour
{
	public const string ITEM_BG_SPRITE_NAME = "pl_weaponframe";
	public const string ENHANCED_BG_SPRITE_NAME = "pl_weaponframe_02";

	public enum InfoType
	{
		Lv,
		AtkParam,
		DefParam,
		HitParam,
		Price,
		AddExp,
		GetExp,
		None,
	}

	[SerializeField]
	public UISprite m_SpriteBG = null;		// 背景
	[SerializeField]
	public UITexture m_TextureImage = null;		// 画像
	[SerializeField]
	private List<UISprite> m_Starts;	// レア度
	[SerializeField]
	public UISprite m_SpriteMask = null;		// 選択不可能時のマスク
	[SerializeField]
	public UISprite m_SpriteIcnEquiped = null;
	[SerializeField]
	public GameObject m_PowerUpIcon = null;    // 火力アップ装備印
	[SerializeField]
	public UILabel m_LabelLV = null;
	[SerializeField]
	public UISprite m_SpriteFrame = null;		// フレーム
	[SerializeField]
	public UISprite m_SpriteOverlay = null;     // 枠上に表示されるオーバーレイオブジェクト

	[SerializeField]
	private GameObject m_ObjSelectedMarker = null;
	[SerializeField]
	private GameObject m_ObjExchangedMarker = null;
	[SerializeField]
	private GameObject m_ObjFavoriteMarker = null;
	[SerializeField]
	private UISprite m_SpriteTypeIcon = null;
	[SerializeField]
	private UISprite m_SpriteElemIcon = null;
	[SerializeField]
	private UILabel m_LabelLimit = null;
	[SerializeField]
	private UISprite m_SpritePresentIcon = null;
	[SerializeField]
	private UIButton m_button = null;
	[SerializeField]
	private UISprite m_SpriteSelectCustom = null;
	[SerializeField]
	private List<UISprite> m_SpriteCustomIcons = null;

	[SerializeField]
	private UI_WeaponIconAdjuster m_weaponIconAdjuster = new UI_WeaponIconAdjuster();

	// 状態系
	private bool m_IsEnable = false;
	/// <summary>
	/// Becomes true only in the load callback once the texture is assigned; OnButton ignores taps
	/// until then.
	/// </summary>
	private bool m_IsReady = false;

	public WeaponModel.Param m_Weapon = null;
	public Action<UI_WeaponEditListItem> m_OnClick;
	public Action<UI_WeaponEditListItem> m_OnClickDisable;

	public UnitModel.Param m_EquipedUnit = null;
	private InfoType m_InfoType = InfoType.Lv;
	private Coroutine m_LoadTextureCoroutine = null;
	/// <summary>
	/// Image path of the current or in-flight load; empty means nothing is loaded or requested, and
	/// it is the key passed to ResourceManager.Unload and CancelExec.
	/// </summary>
	private string m_LastPath = string.Empty;

	/// <summary>
	/// Unit used for the power-up check; only SetPowerUp sets it, and the other state setters clear
	/// it, which turns the power-up marker off.
	/// </summary>
	public UnitModel.Param m_OwnUnit = null;

	// 装備中・交換した武器
	private bool m_IsExchanged = false;
	private bool m_IsEquiped = false;
	private bool m_IsFavorite = false;
	/// <summary>
	/// When false, disabling the tile leaves an in-flight image load running.
	/// </summary>
	public bool ShouldStopLoadingAtDisable = true;

	void OnDestroy()
	{
		UnloadWeaponObject();
	}

	// 生成
	public static UI_WeaponEditListItem Create(Transform parent)
	{
		// Loads the prefab from Resources, instantiates it under parent with a reset transform,
		// and returns its component.
		GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_WeaponEditListItem")) as GameObject;
		obj.transform.SetParentAndReset(parent);
		return obj.GetComponent<UI_WeaponEditListItem>();
	}

    /// <summary>
    /// 表示
    /// </summary>
    /// <param name="weapon"></param>
    public void Open(WeaponModel.Param weapon, bool isEnable)
    {
        m_Weapon = weapon;
        m_IsEnable = isEnable;

		// Keeps the loaded texture when the new weapon uses the same image path; otherwise it
		// forgets the path, so the next trigger entry starts a fresh load.
		if (m_IsReady && m_Weapon != null && m_Weapon.GetImagePath().Equals(m_LastPath))
		{
			// 初期化済みかつ、画像パスが同一なら初期化処理をスルーする
		}
		else
		{
			m_IsReady = false;
			m_LastPath = string.Empty;
		}
		if (m_SpritePresentIcon != null)
		{
			m_SpritePresentIcon.gameObject.SetActive(weapon.IsPresent);
		}
		RefreshElemIcon();
		RefreshEnhanceIcon();

		OnSelect(false);

		// 画像反映
		m_TextureImage.gameObject.SetActive(!string.IsNullOrEmpty(m_LastPath));

		// ステータス反映
		foreach (var star in m_Starts.Select((v, i) => new { v, i }))
		{
			star.v.spriteName = m_Weapon.GetRarityStarSpriteName(false);
			// Shows the first rarity stars; for example, rarity 3 with five star sprites shows
			// indices 0 to 2.
			star.v.gameObject.SetActive(star.i < m_Weapon.rarity);
		}

		m_SpriteFrame.spriteName = m_Weapon.GetRarityFrameSpriteName();

		if (m_SpriteTypeIcon != null)
		{
			m_SpriteTypeIcon.spriteName = m_Weapon.GetSpriteElmName();
			// advancedJobLevel is passed to the adjuster as a zone id, which sizes the type icon;
			// the present icon then copies that size.
			int zoneId = m_Weapon.advancedJobLevel;
			m_weaponIconAdjuster.Apply(zoneId, m_SpriteTypeIcon);
			if (m_SpritePresentIcon != null)
			{
				m_SpritePresentIcon.width = m_weaponIconAdjuster.GetWidth(zoneId, m_SpriteTypeIcon);
				m_SpritePresentIcon.height = m_weaponIconAdjuster.GetHeight(zoneId, m_SpriteTypeIcon);
			}
		}

		SetFavorite(weapon.favorite);
		// Resets the label mode to level on every Open; later PutLabel(None) calls reuse whichever
		// mode was last set.
		PutLabel(InfoType.Lv);

		// 武器カスタムスキル
		SetCustomSkill();
	}

	public void RefreshElemIcon()
	{
		if (m_SpriteElemIcon != null)
		{
			int atr = m_Weapon.elem;
			// An element value of 0 hides the icon; any other value picks an attribute sprite.
			bool isActive = atr != 0;
			m_SpriteElemIcon.gameObject.SetActive(isActive);
			if (isActive)
			{
				m_SpriteElemIcon.spriteName = CardModel.GetAttributeSpriteName(atr);
			}
		}
	}

	public void RefreshEnhanceIcon()
	{
		if (m_SpriteBG == null)
			return;

		if (m_Weapon.IsEnhanced)
		{
			m_SpriteBG.spriteName = ENHANCED_BG_SPRITE_NAME;
		}
		else
		{
			m_SpriteBG.spriteName = ITEM_BG_SPRITE_NAME;
		}
	}

	/// <summary>
	/// ラベル書き込み.
	/// </summary>
	public void PutLabel(InfoType type = InfoType.None)
	{
		if (type != InfoType.None)
		{
			m_InfoType = type;
		}
		// A UwId of 0 marks an empty slot, and every label mode then shows an empty string.
		bool isEmpty = m_Weapon.UwId == 0;

		// 期限付き武器はそっち優先で表示する
		if (!string.IsNullOrEmpty(m_Weapon.tradeLimitDate))
		{
			m_LabelLV.text = m_Weapon.GetLimitDateTextShort();
		}
		else 
		{
			switch (m_InfoType)
			{
				case InfoType.Lv:
					m_LabelLV.text = isEmpty ? string.Empty : string.Format("{0}{1}", Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV), m_Weapon.level);
					break;
				case InfoType.AtkParam:
					m_LabelLV.text = isEmpty ? string.Empty : string.Format("{0}:{1}", Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_ATK), m_Weapon.atk);
					break;
				case InfoType.DefParam:
					m_LabelLV.text = isEmpty ? string.Empty : string.Format("{0}:{1}", Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_DEF), m_Weapon.def);
					break;
				case InfoType.HitParam:
					m_LabelLV.text = isEmpty ? string.Empty : string.Format("{0}:{1}", Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_CRITICAL), m_Weapon.hit);
					break;
				case InfoType.Price:
					m_LabelLV.text = isEmpty ? string.Empty : string.Format("{0} G", m_Weapon.sMoney.ToString());
					break;
				case InfoType.AddExp:
					m_LabelLV.text = isEmpty ? string.Empty : string.Format("{0}", m_Weapon.GetAddExperiencePoint.ToString());
					break;
				case InfoType.GetExp:
					m_LabelLV.text = isEmpty ? string.Empty : string.Format("{0}:{1}", Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_GET_EXP), m_Weapon.GetCurrentCombineExp().ToString());
					break;
			}
		}
	}

	/// <summary>
	/// カメラに入った.
	/// </summary>
	void OnTriggerEnter(Collider col)
	{
		// Only the collider named "Collider Cull" matters; entering it starts the image load for
		// this tile.
		switch (col.name)
		{
			// テクスチャ読み込み開始
			case "Collider Cull":
				LoadWeaponObject();
				break;
		}
	}

	/// <summary>
	/// カメラから出た.
	/// </summary>
	void OnTriggerExit(Collider col)
	{
		switch (col.name)
		{
			// テクスチャ破棄
			case "Collider Cull":
				// Leaving the cull collider unloads the image, so only tiles inside it hold
				// textures.
				UnloadWeaponObject();
				break;
		}
	}

	void OnDisable()
	{
		if (this.ShouldStopLoadingAtDisable)
		{
			StopLoadTexture();
		}
	}

	public void LoadWeaponObject(MonoBehaviour owner = null)
	{
		if (m_Weapon == null)
		{
			return;
		}

		string path = m_Weapon.GetImagePath();

		// A finished load of the same path is kept; a different path clears m_IsReady before
		// reloading.
		if (m_IsReady)
		{
			if (m_LastPath.Equals(path))
			{
				return;
			}

			m_IsReady = false;
		}

		// Releases any previous texture or load before m_LastPath is overwritten, since both rely
		// on the old path.
		UnloadWeaponObject();
		m_LastPath = path;

		if (m_TextureImage != null)
		{
			m_TextureImage.gameObject.SetActive(false);
		}

		var pathList = new List<string>();
		pathList.Add(m_LastPath);

		if(owner == null)
		{
			// Without an owner the coroutine runs on this component; a given owner runs it under
			// that component's lifetime.
			owner = this;
		}

		m_LoadTextureCoroutine = owner.StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(
			pathList, 
			owner,
			(AssetsModel assets) =>
			{
				// The this check covers the tile being destroyed before the load finished;
				// m_IsReady is set only when a texture target exists.
				if (this != null && assets.results.ContainsKey(m_LastPath))
				{
					AssetModel am = assets.results[m_LastPath];
					if (m_TextureImage != null)
					{
						m_TextureImage.gameObject.SetActive(true);
						m_TextureImage.mainTexture = am.asset as Texture2D;
						m_IsReady = true;
					}
				}
				// Clears the handle so StopLoadTexture treats the load as finished.
				m_LoadTextureCoroutine = null;
			},
			true,
			false,
			true,
			false));
	}

	private void StopLoadTexture()
	{
		if (m_LoadTextureCoroutine != null)
		{
			StopCoroutine(m_LoadTextureCoroutine);
			m_LoadTextureCoroutine = null;
			// Also cancels the ResourceManager job, found by the download hash of the path, while
			// the manager is running.
			if(Singleton<ResourceManager>.IsValid() && Singleton<ResourceManager>.I.m_IsExec && string.IsNullOrEmpty(m_LastPath) == false)
			{
				int hash = ResourceManager.CalculateDownloadHash(m_LastPath);
				Singleton<ResourceManager>.I.CancelExec(hash);
			}
			// Clearing the path here means a following UnloadWeaponObject calls no Unload for an
			// interrupted load.
			m_LastPath = string.Empty;
		}
	}

    private void IconUpdate()
    {
    }

	/// <summary>
	/// オブジェクトの破棄
	/// </summary>
	public void UnloadWeaponObject()
	{
		StopLoadTexture();
		if (this != null && m_TextureImage != null)
		{
			m_TextureImage.gameObject.SetActive(false);
			m_TextureImage.mainTexture = null;
		}
		if (!string.IsNullOrEmpty(m_LastPath) && Singleton<ResourceManager>.IsValid())
		{
			// Releases the asset under this component as owner, matching the load keyed by
			// m_LastPath.
			Singleton<ResourceManager>.I.Unload(m_LastPath, this);
		}
		m_LastPath = string.Empty;
	}

    /// <summary>
    /// ボタンが押された
    /// </summary>
    public void OnButton(GameObject buttonObj)
    {
        if (m_IsReady)
        {
            // The enabled flag from Open chooses between the normal and disabled click callbacks.
            if (m_IsEnable)
            {
                if (m_OnClick != null)
                {
                    m_OnClick(this);
                }
            }
            else
            {
                if (m_OnClickDisable != null)
                {
                    m_OnClickDisable(this);
                }
            }
        }
    }

	public void OnSelect(bool isChecked)
	{
		if (m_ObjSelectedMarker == null)
		{
			return;
		}
		m_ObjSelectedMarker.gameObject.SetActive(isChecked);
	}

	public void OnSelectCustom(bool isSelect)
	{
		if (m_SpriteSelectCustom == null)
		{
			return;
		}
		m_SpriteSelectCustom.gameObject.SetActive(isSelect);
	}

    /// <summary>
    /// オーバーレイオブジェクト表示設定
    /// </summary>
    public void SetOverlay(bool isOverlay)
    {
        m_SpriteOverlay.gameObject.SetActive(isOverlay);
    }

	/// <summary>
	/// 交換したか
	/// </summary>
	public void SetExchanged(bool isExchanged)
	{
		m_IsExchanged = isExchanged;
        m_OwnUnit = null;
		UpdateMarker();
	}

	/// <summary>
	/// 装備中か
	/// </summary>
	public void SetEquiped(bool isEquiped, UnitModel.Param equipedUnit = null)
	{
		m_IsEquiped = isEquiped;
		m_EquipedUnit = equipedUnit;
        m_OwnUnit = null;
		UpdateMarker();
	}

    /// <summary>
    /// 火力アップ表示判定
    /// </summary>
    public void SetPowerUp(bool isEquiped, UnitModel.Param ownUnit)
    {
        m_IsEquiped = isEquiped;
        m_OwnUnit = ownUnit;
        UpdateMarker();
    }

	/// <summary>
	/// お気に入りか
	/// </summary>
	public void SetFavorite(bool isFavorite)
	{
		m_IsFavorite = isFavorite;
		if (m_Weapon != null)
		{
			m_Weapon.favorite = isFavorite;
		}
        m_OwnUnit = null;
		UpdateMarker();
	}

	private void UpdateMarker()
	{
		// The markers take precedence: exchanged, then equipped, then power-up. For example,
		// exchanged and equipped both true shows only the exchanged marker. Favorite is
		// independent of the others.
		bool bSetExcange = m_IsExchanged;
		bool bSetEquiped = !m_IsExchanged && m_IsEquiped;
		// Power-up needs a weapon and returns its own check against m_OwnUnit; it shows only when
		// no higher marker applies.
		bool bSetPowerUp = !bSetExcange && !bSetEquiped && m_Weapon != null && m_Weapon.IsPowerUpByDedicatedWeapon(m_OwnUnit);
		bool bSetFavorite = m_IsFavorite;

		SetMarkerExchanged(bSetExcange);
		SetMarkerEquiped(bSetEquiped);
		SetMarderPowerUp(bSetPowerUp);
		SetMarkerFavorite(bSetFavorite);
	}

	/// <summary>
	/// 交換済
	/// </summary>
	private void SetMarkerExchanged(bool bEnable)
	{
		if (m_ObjExchangedMarker == null)
		{
			return;
		}
		m_ObjExchangedMarker.gameObject.SetActive(bEnable);
	}

	/// <summary>
	/// 装備中
	/// </summary>
	private void SetMarkerEquiped(bool bEnable)
	{
		m_SpriteIcnEquiped.gameObject.SetActive(bEnable);
		m_SpriteOverlay.gameObject.SetActive(bEnable);
		if (bEnable && m_EquipedUnit != null)
		{
			IconUpdate();
		}
        // Redraws the label with the current mode, because Open and other callers reach this
        // through UpdateMarker.
        PutLabel(InfoType.None);
	}

    /// <summary>
    /// 火力アップ可能表示
    /// </summary>
    /// <param name="bEnable"></param>
    public void SetMarderPowerUp(bool bEnable)
    {
        if (m_PowerUpIcon == null)
        {
            return;
        }
        m_PowerUpIcon.SetActive(bEnable);
    }

	/// <summary>
	/// お気に入り
	/// </summary>
	private void SetMarkerFavorite(bool bEnable)
	{
		if (m_ObjFavoriteMarker == null)
		{
			return;
		}
		m_ObjFavoriteMarker.gameObject.SetActive(bEnable);
	}


	/// <summary>
	/// 武器カスタムスキル
	/// </summary>
	private void SetCustomSkill()
	{
		string hashName = "updatefade";
		// Stops any earlier fade tween on this object and restores the first star's alpha, so
		// reopening a tile does not leave a half-faded star.
		iTween.StopByName(this.gameObject, hashName);
		m_Starts[0].alpha = 1;

		if (m_SpriteCustomIcons != null && m_SpriteCustomIcons.Count > 0)
		{
			// The first custom icon starts hidden; the loop below sets each icon's visibility from
			// whether its slot is open.
			m_SpriteCustomIcons[0].gameObject.SetActive(false);

			bool isAny = false;
			if (m_Weapon != null)
			{
				for (int i = 0; i < m_SpriteCustomIcons.Count; ++i)
				{
					isAny |= m_Weapon.IsOpenSlot(i);
					m_SpriteCustomIcons[i].gameObject.SetActive(m_Weapon.IsOpenSlot(i));
					// The sprite for each slot comes from its index and the slot level in the
					// weapon's Combine data.
					m_SpriteCustomIcons[i].spriteName = UI_WeaponSkillDetail.Skill.GetCustomSlotIconName(i, m_Weapon.Combine.GetSlotLv(i));
				}
			}
			// With at least one open slot, a 2-second ping-pong tween from 0 to 1 drives
			// UpdateFade repeatedly until it is stopped by name.
			if (isAny)
			{
				iTween.ValueTo(this.gameObject, iTween.Hash(
					"name", hashName,
					"from", 0f,
					"to", 1f,
					"time", 2f,
					"easetype", iTween.EaseType.easeInOutExpo,
					"looptype", iTween.LoopType.pingPong,
					"onupdate", "UpdateFade"
				));
			}
		}
	}
	private void UpdateFade(float val)
	{
		// Cross-fades the first custom icon and the first star: at 0.25, the icon is at 0.25 alpha
		// and the star at 0.75.
		m_SpriteCustomIcons[0].alpha = val;
		m_Starts[0].alpha = 1 - val;
	}

	/// <summary>
	/// マスク反映
	/// </summary>
	public void SetMask(bool isActive)
	{
		m_SpriteMask.gameObject.SetActive(isActive);
	}

	public void SetButtonEnabled(bool isEnabled)
	{
		// Switches the button component's enabled state; the click-gating flags are left
		// unchanged.
		m_button.isEnabled = isEnabled;
	}
}
