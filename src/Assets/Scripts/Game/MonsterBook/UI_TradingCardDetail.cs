/*
 * Full-size view of one trading card. SetInfo releases what the last card loaded, starts the large
 * image load and shows either a unit list item built from the card's rental fields or a no-rental
 * label. A tap anywhere or the back button hides the view and calls the close handler, which in
 * the album releases this object. Loaded assets and the created unit item are freed on the next
 * SetInfo and on destroy.
 */
using UnityEngine;
using System;
using MonsterBookExtension;

public class UI_TradingCardDetail : MonoBehaviour {
	[SerializeField] UITexture m_TextureIcon;
	[SerializeField] GameObject m_UnitRoot;
	[SerializeField] UILabel m_Label;
	[SerializeField] UILabel m_LabelNoRentalCard;
	private string m_pathAsset;
	private Action<UI_TradingCardDetail> m_CloseHandler;
	[SerializeField] UI_TouchController m_TouchController;

	private UI_UnitListItem m_UnitListItem;

	// ============================================
	// Default
	
	private void Awake() {
		// A tap anywhere in the view closes it.
		m_TouchController.SetTapHandler(OnTap);
		m_TouchController.SetTouchArea(UI_TouchController.AreaType.All);

		Close();
	}

	public void SetInfo(TradingCardDetailModel.Param param) {
		CleanAsset();

		LoadTexture(AssetModel.TradingCard.GetLargeImagePath(param.tradingCardId));
		SetRentalCardInfo(param);
	}

	public void Setup() {
		gameObject.SetActive(true);
	}

	private void LoadTexture(string path) {
		if (m_TextureIcon == null) {
			return;
		}
		
		m_TextureIcon.gameObject.SetActive(false);
		m_TextureIcon.mainTexture = null;

		m_pathAsset = path;
		Singleton<ResourceManager>.I.LoadAsyncRequest(path, this, (AssetModel asset) => {
				if (m_TextureIcon != null && asset != null && asset.asset != null) {
					m_TextureIcon.gameObject.SetActive(true);
					m_TextureIcon.mainTexture = asset.asset as Texture2D;
				}
			});
	}

	public void SetRentalCardInfo(TradingCardDetailModel.Param param) {
		// A negative cardId marks a card with no rental unit.
		if (param.cardId < 0) {
			m_Label.gameObject.SetActive(false);
			m_LabelNoRentalCard.gameObject.SetActive(true);
		} else {
			// A CardModel.Param is filled from the detail reply's fields so the shared unit list
			// item can draw the rental unit.
			CardModel.Param cardModelParam = new CardModel.Param();
			cardModelParam.cId = param.cardId;
			cardModelParam.rarity = param.rarity;
			cardModelParam.elementType = param.elementType;
			cardModelParam.weaponClass = param.weaponId;
			cardModelParam.evolveStep = param.evolveStep;
			cardModelParam.advancedJobInfo.level = param.advancedJobLevel;

			// The item is parented to m_UnitRoot and reset to unit scale and zero offset.
			// CleanUnit destroys it.
			var unitListItemObj = (GameObject)Instantiate(Resources.Load("UI/Prefabs/UI_UnitListItem"));
			unitListItemObj.transform.parent = m_UnitRoot.transform;
			unitListItemObj.transform.localScale = Vector3.one;
			unitListItemObj.transform.localPosition = Vector3.zero;
			m_UnitListItem = unitListItemObj.GetComponent<UI_UnitListItem>();
			m_UnitListItem.Open(cardModelParam, UI_UnitListItem.ParamShowType.None, false, 0);

			string msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TRADING_CARD_DETAIL_MSG, param.charaName);
			m_Label.text = msg;
			m_Label.gameObject.SetActive(true);
			m_LabelNoRentalCard.gameObject.SetActive(false);
		}
	}

	// ============================================
	// System

	public void OnDestroy () {
		CleanAsset();
	}

	private void CleanAsset() {
		// Clears the texture before its asset is unloaded, destroys the unit item, then releases
		// everything held under this owner.
		m_TextureIcon.mainTexture = null;
		if (Singleton<ResourceManager>.IsValid() && !string.IsNullOrEmpty(m_pathAsset)) {
			Singleton<ResourceManager>.I.Unload(m_pathAsset, this);
		}
		CleanUnit();
		if (Singleton<ResourceManager>.IsValid()) {
			Singleton<ResourceManager>.I.Unload(this);
		}

		m_pathAsset = string.Empty;
	}

	private void CleanUnit() {
		if (m_UnitListItem == null) {
			return;
		}
		Destroy(m_UnitListItem.gameObject);
		m_UnitListItem = null;
	}

	public void SetCloseHandler(Action<UI_TradingCardDetail> closeHandler) {
		m_CloseHandler = closeHandler;
	}

	// ============================================
	// Callback

	private void OnTap(Vector2 touchPos) {
		Close();
	}

	private void OnButtonBack(GameObject gameObject) {
		Close();
	}

	/// <summary>
	/// Hides first, then notifies, because the handler may release this object.
	/// </summary>
	public void Close() {
		gameObject.SetActive(false);
		m_CloseHandler.SafeInvoke(this);
	}
}
