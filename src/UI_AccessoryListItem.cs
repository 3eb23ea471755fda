/*
 * Drives one cell of an accessory list. Setup fills the stars, type icons and markers from an
 * AccessoryModel.Param. The thumbnail texture is loaded and released by trigger events against a
 * collider named "Collider Cull", so a cell holds its texture only while inside it. m_LastPath
 * both blocks reloading the same image and tells unload and cancel which resource to release.
 * Clicks wait for the thumbnail, then go to m_OnClick or m_OnClickDisable depending on the item's
 * enabled flag, while the equipped, dedicated and favorite flags are redrawn together by
 * UpdateMarker.
 */
using App.Network;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// アクセサリ一覧の各アイテム
/// </summary>
public class UI_AccessoryListItem : MonoBehaviour
{
	/// <summary>
	/// Selects what m_LabelValue shows. None hides the label and is also the starting remembered
	/// type.
	/// </summary>
	public enum InfoType
	{
		Price,

		AddExp,

		None
	}

	[SerializeField]
	public UITexture m_TextureImage;

	/// <summary>
	/// Setup shows star i only when rarity exceeds i, so a rarity of 3 shows the first three stars.
	/// </summary>
	[SerializeField]
	private List<UISprite> m_Stars;

	[SerializeField]
	public UISprite m_SpriteMask;

	[SerializeField]
	public UISprite m_SpriteIcnEquiped;

	[SerializeField]
	public GameObject m_PowerUpIcon;

	[SerializeField]
	public UILabel m_LabelValue;

	[SerializeField]
	public UISprite m_SpriteFrame;

	[SerializeField]
	public UISprite m_SpriteOverlay;

	[SerializeField]
	private GameObject m_ObjSelectedMarker;

	[SerializeField]
	private GameObject m_ObjFavoriteMarker;

	/// <summary>
	/// Three slots, each paired with one sType/sMainGroup pair of the accessory (indices 0 to 2).
	/// </summary>
	[SerializeField]
	private UISprite[] m_ObjTypeIconSprites;

	[SerializeField]
	private UIButton m_button;

	private GameObject m_AccessoryObject;

	// サムネイルの読みこみを実施するか
	private bool m_isEnable;

	// サムネイルの読み込みが完了も含めて调了しているか
	private bool m_IsReady;

	public AccessoryModel.Param m_Accessory;

	public UnitModel.Param m_EquipedUnit;

	public UnitModel.Param m_Owner;

	private bool m_IsEquiped;

	private bool m_IsFavorite;

	private bool m_IsDedicatedAccessory;

	/// <summary>
	/// Path of the thumbnail currently requested or loaded; empty means no thumbnail is held.
	/// </summary>
	private string m_LastPath = string.Empty;

	public Action<UI_AccessoryListItem> m_OnClick;

	public Action<UI_AccessoryListItem> m_OnClickDisable;

	private InfoType m_InfoType = InfoType.None;

	/// <summary>
	/// Load in progress; it is cleared by the load callback or by StopLoadTexture.
	/// </summary>
	private Coroutine m_LoadTextureCoroutine;

	public bool IsEnable => m_isEnable;

	public void Awake()
	{
		m_IsReady = false;
	}

	/// <summary>
	/// The thumbnail is released only while the ResourceManager singleton is still valid.
	/// </summary>
	public void OnDestroy()
	{
		if (Singleton<ResourceManager>.IsValid())
		{
			UnLoadAccessoryThumbnail();
		}
	}

	public static UI_AccessoryListItem Create(Transform parent)
	{
		GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_AccessoryListItem")) as GameObject;
		gameObject.transform.SetParentAndReset(parent);
		return gameObject.GetComponent<UI_AccessoryListItem>();
	}

	/// <summary>
	/// Clears the selection marker, sets the mask from isEnable, and redraws the markers through
	/// SetFavorite, which also writes the flag back to the accessory.
	/// </summary>
	public void Setup(AccessoryModel.Param accessory, bool isEnable, UnitModel.Param owner = null)
	{
		m_Accessory = accessory;
		m_Owner = owner;
		OnSelect(isChecked: false);
		SetItemEnabled(isEnable);
		for (int i = 0; i < m_Stars.Count; i++)
		{
			m_Stars[i].gameObject.SetActive(accessory.rarity > i);
		}
		SetIconFade();
		UpdateTypeIconSprites();
		SetFavorite(accessory.favorite);
	}

	public void SetItemEnabled(bool isEnabled)
	{
		m_isEnable = isEnabled;
		m_SpriteMask.gameObject.SetActive(!m_isEnable);
	}

	/// <summary>
	/// Unlike SetItemEnabled, this leaves m_isEnable unchanged, so OnButton still routes clicks by
	/// the item flag. isForceMaskOff hides the mask even when the button is disabled.
	/// </summary>
	public void SetButtonEnabled(bool isEnabled, bool isForceMaskOff = false)
	{
		m_button.isEnabled = isEnabled;
		m_SpriteMask.gameObject.SetActive(!isForceMaskOff && !isEnabled);
	}

	/// <summary>
	/// Passing a type remembers it. A call with no argument redraws the remembered type, which
	/// SetMarkerEquiped does after every marker change.
	/// </summary>
	public void PutLabel(InfoType type = InfoType.None)
	{
		if (type != InfoType.None)
		{
			m_InfoType = type;
		}
		switch (m_InfoType)
		{
		case InfoType.Price:
			if (!m_LabelValue.gameObject.activeSelf)
			{
				m_LabelValue.gameObject.SetActive(true);
			}
			m_LabelValue.text = $"{m_Accessory.sMoney} G";
			break;
		case InfoType.AddExp:
			if (!m_LabelValue.gameObject.activeSelf)
			{
				m_LabelValue.gameObject.SetActive(true);
			}
			m_LabelValue.text = $"{m_Accessory.giveExp}";
			break;
		default:
			m_LabelValue.gameObject.SetActive(false);
			break;
		}
	}

	/// <summary>
	/// A slot shows its passive skill group icon only when both its type and its main group are
	/// positive; otherwise the slot is hidden.
	/// </summary>
	public void UpdateTypeIconSprites()
	{
		if (m_Accessory.sType1 > 0)
		{
			if (m_Accessory.sMainGroup1 > 0)
			{
				m_ObjTypeIconSprites[0].SetSprite(PassiveSkillModel.PassiveSkillGroup.GetIconPath(m_Accessory.sMainGroup1));
				m_ObjTypeIconSprites[0].gameObject.SetActive(true);
			}
			else
			{
				m_ObjTypeIconSprites[0].gameObject.SetActive(false);
			}
		}
		else
		{
			m_ObjTypeIconSprites[0].gameObject.SetActive(false);
		}
		if (m_Accessory.sType2 > 0)
		{
			if (m_Accessory.sMainGroup2 > 0)
			{
				m_ObjTypeIconSprites[1].SetSprite(PassiveSkillModel.PassiveSkillGroup.GetIconPath(m_Accessory.sMainGroup2));
				m_ObjTypeIconSprites[1].gameObject.SetActive(true);
			}
			else
			{
				m_ObjTypeIconSprites[1].gameObject.SetActive(false);
			}
		}
		else
		{
			m_ObjTypeIconSprites[1].gameObject.SetActive(false);
		}
		if (m_Accessory.sType3 > 0)
		{
			if (m_Accessory.sMainGroup3 > 0)
			{
				m_ObjTypeIconSprites[2].SetSprite(PassiveSkillModel.PassiveSkillGroup.GetIconPath(m_Accessory.sMainGroup3));
				m_ObjTypeIconSprites[2].gameObject.SetActive(true);
			}
			else
			{
				m_ObjTypeIconSprites[2].gameObject.SetActive(false);
			}
		}
		else
		{
			m_ObjTypeIconSprites[2].gameObject.SetActive(false);
		}
	}

	private void OnTriggerEnter(Collider col)
	{
		if (col.name == "Collider Cull")
		{
			LoadAccessoryThumbnail();
		}
	}

	private void OnTriggerExit(Collider col)
	{
		if (col.name == "Collider Cull")
		{
			UnLoadAccessoryThumbnail();
		}
	}

	private void IconUpdate()
	{
	}

	private void OnDisable()
	{
		StopLoadTexture();
	}

	public void LoadAccessoryThumbnail()
	{
		string thumbnailImagePath = m_Accessory.GetThumbnailImagePath();
		// The same path as the one already held does nothing, so entering the trigger again does
		// not restart a load.
		if (!(m_LastPath == thumbnailImagePath))
		{
			// A previously held path is released before the new one replaces it.
			if (m_LastPath != string.Empty)
			{
				UnLoadAccessoryThumbnail();
			}
			m_LastPath = thumbnailImagePath;
			List<string> list = new List<string>();
			list.Add(m_LastPath);
			m_LoadTextureCoroutine = StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(list, this, delegate(AssetsModel assets)
			{
				// this != null uses Unity's destroyed-object check, so a late callback touches
				// nothing. Clicks are unlocked only once a texture is actually assigned.
				if (this != null && assets.results.ContainsKey(m_LastPath))
				{
					AssetModel assetModel = assets.results[m_LastPath];
					if (m_TextureImage != null)
					{
						m_TextureImage.mainTexture = (assetModel.asset as Texture2D);
						m_IsReady = true;
					}
				}
				m_LoadTextureCoroutine = null;
			}));
		}
	}

	/// <summary>
	/// Only a running load is stopped. While ResourceManager is executing, the download keyed by
	/// the path hash is cancelled and the path cleared, so a following UnLoadAccessoryThumbnail
	/// finds no path and skips Unload.
	/// </summary>
	public void StopLoadTexture()
	{
		if (m_LoadTextureCoroutine != null)
		{
			StopCoroutine(m_LoadTextureCoroutine);
			m_LoadTextureCoroutine = null;
			if (Singleton<ResourceManager>.IsValid() && Singleton<ResourceManager>.I.m_IsExec && !string.IsNullOrEmpty(m_LastPath))
			{
				int hash = ResourceManager.CalculateDownloadHash(m_LastPath);
				Singleton<ResourceManager>.I.CancelExec(hash);
				m_LastPath = string.Empty;
			}
		}
	}

	public void UnLoadAccessoryThumbnail()
	{
		StopLoadTexture();
		// Unloads with this item as the holder and resets m_IsReady, so clicks are blocked again
		// until the next load.
		if (Singleton<ResourceManager>.IsValid() && !(m_LastPath == string.Empty))
		{
			m_TextureImage.mainTexture = null;
			Singleton<ResourceManager>.I.Unload(m_LastPath, this);
			m_LastPath = string.Empty;
			m_IsReady = false;
		}
	}

	/// <summary>
	/// Clears the texture and the remembered path without calling Unload.
	/// </summary>
	public void SetNullTexture()
	{
		if (m_TextureImage != null)
		{
			m_TextureImage.mainTexture = null;
			m_LastPath = string.Empty;
		}
	}

	public void OnButton(GameObject buttonObj)
	{
		// Clicks are ignored until the thumbnail is ready, except for an accessory whose uaId is
		// "0".
		if (!m_IsReady && m_Accessory.uaId != "0")
		{
			return;
		}
		if (m_isEnable)
		{
			Util.SafeInvoke(m_OnClick, this);
		}
		else
		{
			Util.SafeInvoke(m_OnClickDisable, this);
		}
	}

	public void OnSelect(bool isChecked)
	{
		if (!(m_ObjSelectedMarker == null))
		{
			m_ObjSelectedMarker.gameObject.SetActive(isChecked);
		}
	}

	public void SetOverlay(bool isOverlay)
	{
		m_SpriteOverlay.gameObject.SetActive(isOverlay);
	}

	public void SetEquiped(bool isEquiped, UnitModel.Param equipedUnit = null)
	{
		m_IsEquiped = isEquiped;
		m_EquipedUnit = equipedUnit;
		// An item is marked as dedicated only when it is not equipped and IsDedicatedAccessory
		// returns a non-null result for the owner's card cId; any missing accessory, owner or card
		// gives false.
		m_IsDedicatedAccessory = (!m_IsEquiped && m_Accessory != null && m_Owner != null && m_Owner.Card != null && m_Accessory.IsDedicatedAccessory(m_Owner.Card.cId) != null);
		UpdateMarker();
	}

	public void SetFavorite(bool isFavorite)
	{
		m_IsFavorite = isFavorite;
		if (m_Accessory != null)
		{
			m_Accessory.favorite = isFavorite;
		}
		UpdateMarker();
	}

	private void UpdateMarker()
	{
		SetMarkerEquiped(m_IsEquiped);
		SetMarderPowerUp(m_IsDedicatedAccessory);
		SetMarkerFavorite(m_IsFavorite);
	}

	private void SetMarkerEquiped(bool bEnable)
	{
		m_SpriteIcnEquiped.gameObject.SetActive(bEnable);
		m_SpriteOverlay.gameObject.SetActive(bEnable);
		if (bEnable && m_EquipedUnit != null)
		{
			IconUpdate();
		}
		PutLabel();
	}

	public void SetMarderPowerUp(bool bEnable)
	{
		if (!(m_PowerUpIcon == null))
		{
			m_PowerUpIcon.SetActive(bEnable);
		}
	}

	private void SetMarkerFavorite(bool bEnable)
	{
		if (!(m_ObjFavoriteMarker == null))
		{
			m_ObjFavoriteMarker.gameObject.SetActive(bEnable);
		}
	}

	/// <summary>
	/// Stopping the named tween first keeps repeated Setup calls from stacking tweens. The new
	/// tween ping-pongs from 0 to 1 over two seconds and loops indefinitely.
	/// </summary>
	private void SetIconFade()
	{
		string text = "updatefade";
		iTween.StopByName(base.gameObject, text);
		m_ObjTypeIconSprites[0].alpha = 0f;
		m_Stars[0].alpha = 0f;
		iTween.ValueTo(base.gameObject, iTween.Hash("name", text, "from", 0f, "to", 1f, "time", 2f, "easetype", iTween.EaseType.easeInOutExpo, "looptype", iTween.LoopType.pingPong, "onupdate", "UpdateFade"));
	}

	/// <summary>
	/// Cross-fades the first type icon against the first star: a val of 0.25 gives the icon an
	/// alpha of 0.25 and the star 0.75.
	/// </summary>
	private void UpdateFade(float val)
	{
		m_ObjTypeIconSprites[0].alpha = val;
		m_Stars[0].alpha = 1f - val;
	}
}
