/*
 * Shows one weapon enhance group's image, loaded by asset name when the item starts, and passes
 * its param to the select callback when chosen. Setup must run before Start, because Start reads
 * the stored param.
 */
using System;
using UnityEngine;

public class UI_WeaponEnhanceGroupItem : MonoBehaviour
{
	//- serialize ---------------------------
	[SerializeField] private UITexture m_image;

	//- member ---------------------------
	LocationModel.WeaponEnhanceGroupParam m_param;
	Action<LocationModel.WeaponEnhanceGroupParam> m_onSelect;
	

	//- function ---------------------------

	public void Setup(LocationModel.WeaponEnhanceGroupParam param, Action<LocationModel.WeaponEnhanceGroupParam> onSelect)
	{
		m_param = param;
		m_onSelect = onSelect;
	}
	
	// リソースの登録
	public void Start()
	{
		string fileName = string.Format("TexturesDL/Quest/WeaponEnhance/{0}.png", m_param.assetName);
		
		StartCoroutine(
			Singleton< ResourceManager >.I.LoadAsync( 
				fileName
				, this
				, (AssetModel ret) =>
				{
					// The texture is set and shown only if this object still exists and the asset
					// loaded.
					if(this != null && ret.asset != null)
					{
						m_image.mainTexture = ret.asset as Texture2D;
						m_image.gameObject.SetActive(true);
					}
				} 
			)
		);
	}
	
	public void OnSelect()
	{
		Util.SafeInvoke(m_onSelect, m_param);
	}
}
