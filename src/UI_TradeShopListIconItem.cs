/*
 * Draws one required item icon and its count for a trade entry. IconInit stores the info, and
 * SetIcon picks the image: an event currency by area id, an event currency by item id, or, by icon
 * type, an item texture or the gold or soul sprite. A null info hides everything. Textures load
 * asynchronously and show only once loaded. Multiplication rewrites the count label for a chosen
 * quantity using the same branch order as SetIcon.
 */
using UnityEngine;

/// <summary>
/// 交換ショップ取引リストで使用しているアイコンアイテムです
/// </summary>
public class UI_TradeShopListIconItem : MonoBehaviour
{
	[SerializeField]
	private UISprite m_SpriteIconGold;

	[SerializeField]
	private UISprite m_SpriteIconSoul;

	[SerializeField]
	public UITexture m_TextureImage;

	[SerializeField]
	public UILabel m_LabelNum;

	// 必須アイテム本体
	private TradeShopListModel.TradeItemInfo m_ItemInfo;

	// アセットパス（アンロード用）
	private string m_pathAsset = string.Empty;

	// 数値の前に付与する文字列
	private string addString = string.Empty;

	/// <summary>
	/// The prefix is added only in the icon-type branch, so it must be set before IconInit to
	/// appear on the first draw.
	/// </summary>
	public string AddString{
		get{
			return addString;
		}
		set{
			addString = value;
		}
	}

	/// <summary>
	/// Icons the init.
	/// </summary>
	/// <param name="requirment">Requirment.</param>
	public void IconInit(TradeShopListModel.TradeItemInfo requirment)
	{
		// データの取得
		m_ItemInfo = requirment;

		// アイコンのセット
		SetIcon();
	}

	/// <summary>
	/// Sets the icon.
	/// </summary>
	public void SetIcon()
	{
		if (m_ItemInfo != null) {
			// Branch order matters: an area id above zero wins over the event-status flag, and
			// both skip the icon-type switch and the prefix.
			if (m_ItemInfo.areaId > 0) {
				string cachePath = ItemModel.GetEventMoneyImagePath (m_ItemInfo.areaId);
				SetTextureImage (cachePath);
				// "{0:#,0}" prints a grouped integer with at least one digit, so 12345 becomes
				// "12,345" and 0 becomes "0".
				m_LabelNum.text = string.Format ("{0:#,0}", m_ItemInfo.num);
			} else if (m_ItemInfo.isEventStatus) {
				string cachePath = ItemModel.GetEventMoneyImagePathNoAreaId (m_ItemInfo.id);
				SetTextureImage (cachePath);
				m_LabelNum.text = string.Format ("{0:#,0}", m_ItemInfo.num);
			} else {
				switch (m_ItemInfo.iconType) {
				case TradeShopListModel.TradeItemInfo.IconType.Item:
					string cachePath = ItemModel.GetImagePath (m_ItemInfo.id);
					SetTextureImage (cachePath);
					break;
				case TradeShopListModel.TradeItemInfo.IconType.Gold:
					// Gold and soul are sprites, so the texture is hidden; an icon type outside
					// the three cases changes no image and only sets the label.
					m_TextureImage.gameObject.SetActive (false);
					if(m_SpriteIconGold != null) {
						m_SpriteIconGold.gameObject.SetActive (true);	
					}
					m_SpriteIconSoul.gameObject.SetActive (false);
					break;
				case TradeShopListModel.TradeItemInfo.IconType.Soul:
					m_TextureImage.gameObject.SetActive (false);
					if(m_SpriteIconGold != null) {
						m_SpriteIconGold.gameObject.SetActive (false);	
					}
					m_SpriteIconSoul.gameObject.SetActive (true);
					break;
				}
				m_LabelNum.text = addString + string.Format ("{0:#,0}", m_ItemInfo.num);
			}
			m_LabelNum.gameObject.SetActive (true);
		} else {
			m_TextureImage.gameObject.SetActive (false);
			if(m_SpriteIconGold != null) {
				m_SpriteIconGold.gameObject.SetActive (false);	
			}
			if(m_SpriteIconSoul != null) {
				m_SpriteIconSoul.gameObject.SetActive (false);
			}
			m_LabelNum.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Shows the total for val units, e.g. num 300 and val 4 gives "1,200", leaving the stored info
	/// unchanged; does nothing if the info is null.
	/// </summary>
	public void Multiplication(int val){
		if (m_ItemInfo == null) {
			return;
		}

		if (m_ItemInfo.areaId > 0) {
			m_LabelNum.text = string.Format ("{0:#,0}", m_ItemInfo.num*val);
		} else if (m_ItemInfo.isEventStatus) {
			m_LabelNum.text = string.Format ("{0:#,0}", m_ItemInfo.num*val);
		} else {
			m_LabelNum.text = addString + string.Format ("{0:#,0}", m_ItemInfo.num*val);
		}
	}

	/// <summary>
	/// Sets the texture image.
	/// </summary>
	/// <param name="path">Path.</param>
	private void SetTextureImage(string path)
	{
		// 下層調整
		m_TextureImage.gameObject.SetActive(false);
		if(m_SpriteIconGold != null) {
			m_SpriteIconGold.gameObject.SetActive (false);	
		}
		if(m_SpriteIconSoul != null) {
			m_SpriteIconSoul.gameObject.SetActive (false);	
		}
		
		// The callback shows the texture only if the widget still exists and the asset loaded, so
		// a failed load leaves the icon hidden.
		Singleton<ResourceManager>.I.LoadAsyncRequest(path, m_TextureImage, delegate(AssetModel asset){
			// 画像切り替え
			if (m_TextureImage != null
				&& asset != null
				&& asset.asset != null)
			{
				m_TextureImage.gameObject.SetActive(true);	
				m_TextureImage.mainTexture = asset.asset as Texture2D;
			}
		});
	}

	#region Clean_up
	/// <summary>
	/// This function is called when the MonoBehaviour will be destroyed.
	/// </summary>
	public void OnDestroy()
	{
		CleanAsset();
	}
	
	/// <summary>
	/// テクスチャ情報のクリーンアップ
	/// </summary>
	private void CleanAsset()
	{
		// Unloads only when a path is recorded, then resets it so a repeat call does nothing.
		if (!string.IsNullOrEmpty(m_pathAsset)) {
			Singleton<ResourceManager>.I.Unload(m_pathAsset, this);
		}
		
		m_pathAsset = string.Empty;
	}
	#endregion
}
