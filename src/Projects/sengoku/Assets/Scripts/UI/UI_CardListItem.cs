/*
 * List entry showing a card's name, HP and ATK as text, with its icon loaded by a coroutine
 * running on this object. Any button press passes this entry to the click callback given to Open.
 */
using UnityEngine;
using System;

/// <summary>
/// カードリストアイテム (縦長タイプ)
/// </summary>
public class UI_CardListItem : MonoBehaviour
{
	[SerializeField]
	public UILabel m_LabelText		= null;

	[SerializeField]
	UITexture m_Texture				= null;
	
	public CardModel.Param	m_Card;
	System.Action<UI_CardListItem>	m_OnClick;

	public string Text	{ get {return this.m_LabelText.text ?? string.Empty;} }

	public void Open(CardModel.Param card, Action<UI_CardListItem> onClick)
	{
		this.m_Card = card;
		this.m_OnClick = onClick;

		// The fourth slot always gets an empty string, so a card X with hp 100 and atk 20 shows
		// "X", "HP: 100", "ATK: 20", "()".
		this.m_LabelText.text = string.Format("{0}\nHP: {1}\nATK: {2}\n({3})", card.name, card.hp, card.atk, "");
		this.m_Texture.gameObject.SetActive(false);

		StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(
			card.GetImagePath(CardModel.Param.ImageKind.Icon), this, (asset) => {
				// A load with no asset leaves the icon hidden.
				if(asset.asset == null){ return; }
				var texture = asset.asset as Texture2D;
				if (this.m_Texture != null)
				{
					this.m_Texture.mainTexture = texture;
					this.m_Texture.gameObject.SetActive(true);
				}
			}, true, false, true, false
		));
	}


	public void OnButton(GameObject buttonObj)
	{
		// No null check here, so Open must have supplied a callback before any press.
		this.m_OnClick(this);
	}
}
