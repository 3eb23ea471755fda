/*
 * Shows one reward cell in a floor reward list. Open either hides the icon, count and completion
 * marker for a null entry, or fills the count and icon and then applies the completion state.
 * SetPresent loads an accessory's thumbnail asynchronously and sets its rarity stars, and hands
 * every other reward type to the base icon. Awake hides the element icon and the first rarity
 * sprite before any data arrives.
 */
using UnityEngine;

public class UI_InfiniteRewardItem : UI_PresentIcon {

	[SerializeField] public UILabel m_NumLabel;
	[SerializeField] public GameObject m_Complete;
	
	public void Awake()
	{
		if (m_SpriteElmIcon != null) 
		{
			m_SpriteElmIcon.gameObject.SetActive (false);
		}
		if (m_SpriteRarities != null && m_SpriteRarities[0] != null) 
		{
			m_SpriteRarities[0].gameObject.SetActive (false);
		}
	}

	public void Open(InfiniteTopModel.InfiniteFloorRewardItemInfo info, bool isComplete) 
	{
		// Open returns at once when neither the count label nor the completion marker is assigned,
		// so such a cell keeps its current look.
		if ( m_NumLabel == null && m_Complete == null )
		{
			return;
		}

		if (info == null) 
		{
			//空
			m_SpriteIcon.gameObject.SetActive (false);
			m_TextureIcon.gameObject.SetActive (false);
			if (m_NumLabel != null) 
			{
				m_NumLabel.gameObject.SetActive (false);
			}
			if( m_Complete != null )
			{
				m_Complete.gameObject.SetActive(false);
			}
			return;
		}

		SetNum (info.Num);
		SetPresent ((PresentModel.Param)info);

		if( m_Complete != null )
		{
			m_Complete.SetActive( isComplete );
		}

		// SetNum has just shown the count, so a completed reward hides it again here.
		if( isComplete && m_NumLabel != null )
		{
			m_NumLabel.gameObject.SetActive( false );
		}

	}

	public override void SetPresent(UI_PresentIcon.IconInfo info, int num = 0)
	{
		//要素アイコンは表示しない
		m_SpriteIconSmall.gameObject.SetActive (false);

		// Accessories hide every icon first and show the texture only once the thumbnail has
		// loaded.
		if(info.type ==  UI_PresentIcon.IconInfo.Type.Accessory)	//アクセサリー
		{
			m_TextureIcon.width = 64;
			m_TextureIcon.height = 64;
			m_SpriteIcon.gameObject.SetActive (false);
			m_TextureIcon.gameObject.SetActive (false);
			m_SpriteElmIcon.gameObject.SetActive (false);
			
			string spritePath = AccessoryModel.GetThumbnailImagePath(info.id);
			m_pathAsset = spritePath;//ロード中フラグ代わり
			Singleton<ResourceManager>.I.LoadAsyncRequest(spritePath, this, 
			                                              delegate(AssetModel asset)  
			                                              {
				// The callback checks that the texture widget still exists and that the asset
				// loaded; otherwise the texture stays hidden.
				if (m_TextureIcon != null && asset != null && asset.asset != null)
				{
					m_TextureIcon.gameObject.SetActive (true);
					m_TextureIcon.mainTexture = asset.asset as Texture2D;
				}
			}, true, false, true);
			
			if( info.accessoryModel != null )
			{
				
				for (int i = 0; i < m_SpriteRarities.Length; i++) 
				{
					//レア度星表示
					if (i < info.accessoryModel.rarity) 
					{
						m_SpriteRarities[i].gameObject.SetActive (true);
						m_SpriteRarities[i].spriteName = info.accessoryModel.GetRarityStarSpriteName (false);//レア度メダル用星
					} 
					else 
					{
						m_SpriteRarities[i].gameObject.SetActive (false);
					}
				}
			}
			else
			{
				foreach(var sprite in m_SpriteRarities)
				{
					sprite.gameObject.SetActive(false);
				}
			}


		}
		else
		{
			// Every non-accessory type goes to the base logic, which is passed 0 for the count.
			base.SetPresent(info, 0);
		}
	}

	//個数
	public void SetNum(int num) 
	{
		if (m_NumLabel != null) 
		{
			// Any negative count hides the label, while 0 still shows "×0" and 3 shows "×3".
			if (num > -1)
			{
				m_NumLabel.text = "×" + num.ToString();
				m_NumLabel.gameObject.SetActive (true);
			}
			else
			{
				m_NumLabel.gameObject.SetActive (false);
			}
		}

	}

}
