/*
 * Shows one regular shop entry with name, detail and crystal price from the given Param, plus an
 * item image that loads asynchronously and stays hidden until it arrives; a button press passes
 * the stored Param to m_OnButton.
 */
using System;
using UnityEngine;
public class UI_ItemShopListItem : MonoBehaviour
{
	[SerializeField]
	private UILabel m_LabelName;

	[SerializeField]
	private UILabel m_LabelDetail;

	[SerializeField]
	private UILabel m_LabelPrice;

	[SerializeField]
	private UITexture m_TextureImage;

	public Action<ItemShopListModel.Param> m_OnButton;

	public ItemShopListModel.Param m_Info;

	public void Open(ItemShopListModel.Param info)
	{
		this.m_Info = info;
		this.m_LabelName.text = info.iName;
		this.m_LabelDetail.text = info.itext;
		this.m_LabelPrice.text = info.crystal.ToString();
		this.m_TextureImage.mainTexture = null;
		this.m_TextureImage.gameObject.SetActive(false);
		Singleton<ResourceManager>.I.LoadAsyncRequest(ItemModel.GetImagePath(info.iId), this, delegate(AssetModel asset)
		{
			// Skips the assignment if the widget was destroyed before loading finished.
			if (this.m_TextureImage)
			{
				this.m_TextureImage.mainTexture = (asset.asset as Texture2D);
				this.m_TextureImage.gameObject.SetActive(true);
			}
		});
	}

	private void OnButton(GameObject buttonObj)
	{
		if (this.m_OnButton != null)
		{
			this.m_OnButton(this.m_Info);
		}
	}
}
