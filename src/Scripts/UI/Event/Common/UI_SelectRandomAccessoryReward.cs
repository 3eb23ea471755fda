/*
 * Thumbnail for one drop in the reward row: it loads the stone thumbnail, shows a rarity
 * background and reports clicks through the callback given to Open.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

/** ランダムスキルドロップ機能用報酬リスト.
 **/
public class UI_SelectRandomAccessoryReward : MonoBehaviour
{
	[SerializeField]
	private UITexture texture = null;
	[SerializeField]
	private GameObject rareBg = null;
	[SerializeField]
	private GameObject sRareBg = null;

	private Action onClick = null;

	public void Open(AccessoryModel.Param accessory, Action onClick)
	{
		this.onClick = onClick;
		string path = accessory.GetStoneThumbnailImagePath();

		Singleton<ResourceManager>.I.LoadAsyncRequest(path, this, (asset) => 
			{
				if (asset != null)
				{
					this.texture.mainTexture = asset.asset as Texture2D;
				}
			}, true);
		
		// Rarity 3 shows sRareBg and rarity 2 shows rareBg; any other value shows neither.
		this.sRareBg.SetActive(accessory.nameIdRarity == 3);
		this.rareBg.SetActive(accessory.nameIdRarity == 2);
	}

	private void Close()
	{
		GameObject.Destroy(this.gameObject);
	}

	protected void OnDestroy()
	{
	}

	private void OnButton(GameObject buttonObj)
	{
		if(this.onClick != null)
		{
			this.onClick();
		}
	}
}
