/*
 * Fills one card icon: the frame, weapon background and weapon sprites come straight from the
 * card, and one star is hidden by rarity. The icon texture is then loaded asynchronously on this
 * component's coroutine and assigned when it arrives.
 */
using UnityEngine;
using System.Collections.Generic;
using App;

public class UI_PortalPlayerIcon : MonoBehaviour
{
	[SerializeField] private UITexture playerTexture;

	[SerializeField] private UISprite frame;
	[SerializeField] private UISprite weaponBG;
	[SerializeField] private UISprite weaponIcon;
	[SerializeField] private List<UISprite> starIcons;

	public void Setup( CardModel.Param card )
	{
		this.frame.spriteName = card.GetFrameSpriteName();
		this.weaponBG.spriteName = card.GetWeaponBGSpriteName();
		this.weaponIcon.spriteName = card.GetWeaponIconSpriteName();

		// Only the star at index rarity is hidden. With 5 stars, rarity 2 hides index 2, and
		// rarity 5 or more hides none.
		if ( card.rarity < starIcons.Count )
		{
			starIcons[card.rarity].gameObject.SetActive( false );
		}

		this.StartCoroutine( Singleton<ResourceManager>.I.LoadAsync( card.GetImagePath( CardModel.Param.ImageKind.Icon ), this, ( AssetModel asset ) => 
		{
			if ( asset == null )
			{
				return;
			}

			Texture2D texture = asset.asset as Texture2D;
			// The load finishes later, so the texture is assigned only if playerTexture is still
			// set.
			if ( this.playerTexture != null )
			{
				this.playerTexture.mainTexture = texture;
			}
		}, true, false, true, false ) );
	}

}
