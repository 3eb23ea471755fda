/*
 * Shows a trading-card rarity badge. A rarity outside 1–5 hides the sprite. Otherwise the sprite
 * becomes "tradingcard_rarity_" plus the rarity (3 gives "tradingcard_rarity_3"), is sized
 * pixel-perfect and is then scaled to 0.8.
 */
using UnityEngine;

public class UI_TradingCardRarity : MonoBehaviour
{
	[SerializeField] private UISprite m_RaritySprite = null;

	private static readonly float CardRarityScale = 0.8f;
	private static readonly string PrefixSpriteName = "tradingcard_rarity_";
	
	public void Setup(int rarity)
	{
		// 1 ~ 5
		if(0 >= rarity || rarity > 5) {
			m_RaritySprite.gameObject.TrySetActive(false);
		}
		else {
			m_RaritySprite.gameObject.TrySetActive(true);
			m_RaritySprite.spriteName = string.Format("{0}{1}", PrefixSpriteName, rarity);
			m_RaritySprite.MakePixelPerfect();
			m_RaritySprite.transform.localScale = new Vector3(CardRarityScale, CardRarityScale, 1);
		}
	}

	public void SetParent(Transform parent)
	{
		// Passing false keeps the badge's local position, rotation and scale rather than its world
		// placement.
		this.transform.SetParent(parent, false);
	}
}
