/*
 * Fills one result cell with a card's unit icon, an optional present item's texture and name, a
 * NEW badge and a rarity-4 effect. Open does all setup at once, except the item texture, which
 * LoadItemTexture fetches in a coroutine and shows only when it arrives.
 */
using System;
using UnityEngine;

public class UI_GachaCharaResultMultiListItem : MonoBehaviour
{
	[SerializeField]
	public GameObject m_PlaceChara;

	UI_UnitListItem m_CharaIcon;

	[SerializeField]
	UITexture m_TextureItemIcon;

	[SerializeField]
	UISprite m_SpriteNew;
	[SerializeField]
	UILabel m_LabelName;
	[SerializeField]
	public GameObject m_ObjRarityEffect4;		//レア4


	#region public method
	/// <summary>
	/// The blocks run in order, so when both a card and an item are given, the item's name
	/// overwrites the card's name in m_LabelName.
	/// </summary>
	public void Open(CardModel.Param card, GachaExeModel.PresentItem item, Action<UI_UnitListItem> onButton)
	{
		if (null != m_PlaceChara)
		{
			// The icon prefab is loaded by resource path on each call. The clone gets zero local
			// position and unit scale so it sits exactly on the placeholder.
			GameObject itemObject = (GameObject)Instantiate (Resources.Load ("UI/Prefabs/UI_UnitListItem"));
			itemObject.transform.parent = m_PlaceChara.transform;
			itemObject.transform.localPosition = Vector3.zero;
			itemObject.transform.localScale = Vector3.one;
			m_CharaIcon = itemObject.GetComponent<UI_UnitListItem> ();
			m_CharaIcon.Open (card, UI_UnitListItem.ParamShowType.None, false, 0);
			// Clicks on the icon go straight to the caller's callback, which receives the icon
			// component.
			m_CharaIcon.m_OnClick = onButton;
			m_LabelName.text = card.name;
		}

		if (null != m_TextureItemIcon)
		{
			if (item != null)
			{
				m_TextureItemIcon.gameObject.SetActive(true);
				LoadItemTexture(m_TextureItemIcon, item.iId);
				m_LabelName.text = item.name;
			}
			else
			{
				m_TextureItemIcon.gameObject.SetActive(false);
			}
		}

		//new設定
		if (null != m_SpriteNew)
		{
			// The NEW badge is the inverse of item presence: a present item hides it, and no item
			// shows it.
			if (item != null)
			{
				m_SpriteNew.gameObject.SetActive(false);
			}
			else
			{
				m_SpriteNew.gameObject.SetActive(true);
			}
		}

		//レアリティ4にキラキラ
		if (null != m_ObjRarityEffect4) {
			int rarity = card.rarity;
			// Only a rarity of exactly 4 turns the effect on. Every other value, including higher
			// ones, turns it off explicitly rather than leaving its earlier state.
			switch (rarity) {
			case 4:
				m_ObjRarityEffect4.SetActive (true);
				break;
			default:
				m_ObjRarityEffect4.SetActive (false);
				break;
			}
		}
	}
	#endregion

	void LoadItemTexture(UITexture texture, int itemId)
	{
		// The texture stays hidden until the asset has loaded.
		texture.enabled = false;
		
		StartCoroutine (
			Singleton<ResourceManager> .I.LoadAsync (
				ItemModel.GetImagePath (itemId), this, 
				new Action<AssetModel>(
					(AssetModel asset) => 
					{ 
						// A null asset leaves the texture disabled.
						if (asset == null)
						{
							return;
						}

						// Unity's overloaded null check also skips a texture that was destroyed
						// while loading.
						if (texture != null)
						{
							texture.mainTexture = asset.asset as Texture2D; 
							texture.enabled = true;
						}
					}
				)
			)
		);
	}
}
