/*
 * Fills one extra shop entry from an ItemShopListModel.Param, sizes it to its content and reports
 * the result through height. Open sets texts and colours, pads the description when there is no
 * header image, and runs the inner anchors. It then freezes the background sprite's anchors and
 * reads its size. Item and header textures load asynchronously afterwards and appear only once
 * loaded.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
public class UI_ItemShopExtraListItem : MonoBehaviour
{
	private const int minHeight = 146;

	[SerializeField]
	private UILabel m_TitleLabel;

	[SerializeField]
	private UISprite m_TitleBG;

	[SerializeField]
	private UILabel m_DescriptionLabel;

	[SerializeField]
	private UILabel m_WarningLabel;

	[SerializeField]
	private UILabel m_PriceLabel;

	[SerializeField]
	private UILabel m_DiscountLabel;

	[SerializeField]
	private UITexture m_ItemImage;

	[SerializeField]
	private UITexture m_HeaderImage;

	[SerializeField]
	private UILabel m_BottomLabel;

	[SerializeField]
	private UISprite m_BackgroundSprite;

	[SerializeField]
	private GameObject m_ResizableObject;

	[SerializeField]
	private UIAnchor[] m_ManualUpdateAnchors;

	[SerializeField]
	private UIAnchor[] m_ManualUpdateAnchorsInResizable;

	public Action<ItemShopListModel.Param> m_OnButton;

	public ItemShopListModel.Param m_Info;

	/// <summary>
	/// Set only by Open, as the background sprite's height rounded up.
	/// </summary>
	public int height
	{
		get;
		private set;
	}

	public void Open(ItemShopListModel.Param info)
	{
		this.m_Info = info;
		this.m_TitleLabel.text = info.iName;
		this.m_DescriptionLabel.text = Regex.Unescape(info.itext);
		this.m_PriceLabel.text = info.crystal.ToString();
		// Special prices use a second fixed colour instead of the normal one.
		this.m_PriceLabel.color = ((!info.isSpecialPrice) ? new Color(0.47058824f, 0.32156864f, 0.22745098f) : new Color(0.9254902f, 0.015686275f, 0.31764707f));
		this.m_BottomLabel.text = info.bottomText;
		this.m_WarningLabel.text = Regex.Unescape(info.warningText);
		this.m_DiscountLabel.text = info.discountText;
		Color color;
		// When titleColor fails to parse, the title background keeps the colour it already had.
		if (Util.TryStringToColor(info.titleColor, out color))
		{
			this.m_TitleBG.color = color;
		}
		if (string.IsNullOrEmpty(info.offerImageName))
		{
			this.m_HeaderImage.height = 0;
			// 146 equals minHeight, and each appended newline stands for 20 units still missing.
			// For example, heights 60 and 20 leave 66, and ceil(66/20) gives 4 newlines; a
			// negative gap is clamped to 0 and adds none.
			int spaceHeight = 146 - this.m_DescriptionLabel.height - this.m_WarningLabel.height;
			spaceHeight = Mathf.Max(0, spaceHeight);
			int lineCount = Mathf.CeilToInt((float)spaceHeight / 20f);
			string description = this.m_DescriptionLabel.text;
			for (int i = 0; i < lineCount; i++)
			{
				description += "\n";
			}
			this.m_DescriptionLabel.text = description;
		}
		// Inner anchors must settle around the padded text before the background sprite takes its
		// size from them.
		UIAnchor[] manualUpdateAnchorsInResizable = this.m_ManualUpdateAnchorsInResizable;
		for (int j = 0; j < manualUpdateAnchorsInResizable.Length; j++)
		{
			UIAnchor resizableAnchor = manualUpdateAnchorsInResizable[j];
			resizableAnchor.ManualUpdate();
		}
		this.m_BackgroundSprite.UpdateAnchors();
		// Clearing all four anchor targets stops later anchor passes from resizing the sprite, so
		// the size read next stays fixed.
		this.m_BackgroundSprite.topAnchor.target = null;
		this.m_BackgroundSprite.bottomAnchor.target = null;
		this.m_BackgroundSprite.leftAnchor.target = null;
		this.m_BackgroundSprite.rightAnchor.target = null;
		this.height = Mathf.CeilToInt(this.m_BackgroundSprite.localSize.y);
		// Under the background, the resizable content follows the sprite, which is put back at the
		// local origin after the outer anchors run.
		this.m_ResizableObject.transform.parent = this.m_BackgroundSprite.transform;
		UIAnchor[] manualUpdateAnchors = this.m_ManualUpdateAnchors;
		for (int k = 0; k < manualUpdateAnchors.Length; k++)
		{
			UIAnchor anchor = manualUpdateAnchors[k];
			anchor.ManualUpdate();
		}
		this.m_BackgroundSprite.transform.localPosition = Vector3.zero;
		this.m_ItemImage.mainTexture = null;
		this.m_ItemImage.gameObject.SetActive(false);
		// The callback checks that the widget still exists, then sizes it to the texture's own
		// width and height.
		Singleton<ResourceManager>.I.LoadAsyncRequest(ItemShopListModel.GetExtraImagePath(info.iId), this, delegate(AssetModel asset)
		{
			if (asset != null && this.m_ItemImage)
			{
				Texture2D texture = asset.asset as Texture2D;
				this.m_ItemImage.mainTexture = texture;
				this.m_ItemImage.width = texture.width;
				this.m_ItemImage.height = texture.height;
				this.m_ItemImage.gameObject.SetActive(true);
			}
		});
		if (!string.IsNullOrEmpty(info.offerImageName))
		{
			this.m_HeaderImage.mainTexture = null;
			this.m_HeaderImage.gameObject.SetActive(false);
			Singleton<ResourceManager>.I.LoadAsyncRequest(ItemShopListModel.GetOfferImagePath(info.offerImageName), this, delegate(AssetModel asset)
			{
				if (asset != null && this.m_HeaderImage)
				{
					this.m_HeaderImage.mainTexture = (asset.asset as Texture2D);
					this.m_HeaderImage.gameObject.SetActive(true);
				}
			});
		}
	}

	private void OnButton(GameObject buttonObj)
	{
		if (this.m_OnButton != null)
		{
			this.m_OnButton(this.m_Info);
		}
	}
}
