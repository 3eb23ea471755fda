/*
 * Shows a pop-up with an ex board item's name and its large thumbnail. Awake wires up the child
 * objects, and Open loads the thumbnail asynchronously and scales the dialog in from zero.
 * Pressing Button Own closes it and runs the callback, and the loaded texture is released when the
 * object is destroyed.
 */
using UnityEngine;
using System;

public class UI_ResultExSoulBoardDialog : MonoBehaviour {

	private	GameObject		m_DialogObj;
	private	UISprite			m_SpriteBGColider;
	private UITexture		m_TextureItem;
	private	UILabel			m_LabelItemName;
	private string			m_IconPath = string.Empty;
	private	Action			m_OnClose = null;


	/// <summary>
	/// Children are found by fixed hierarchy paths, so renaming any of them in the prefab breaks
	/// this lookup.
	/// </summary>
	public void Awake(){
		var transform = this.gameObject.transform;
		m_DialogObj = transform.FindChild("Anchor").gameObject;
		m_SpriteBGColider = transform.FindChild("Sprite BG Collider Dialog").GetComponent<UISprite>();
		m_TextureItem = transform.FindChild("Anchor/Sprite Item").GetComponent<UITexture>();
		m_LabelItemName = transform.FindChild("Anchor/Anchor Dialog/ItemName/Boarder/Label Name").GetComponent<UILabel>();
	}

	public void OnDestroy()
	{
		UnloadIconTexture();
	}

	public void Open( ExBoardModel.Param exboard, System.Action onClose )
	{
		m_OnClose = onClose;

		m_LabelItemName.text = exboard.name;
		//thumbnailのL画像を使う
		m_IconPath = exboard.GetLSizeThumbnailPath();
		// The path is kept so OnDestroy can unload the same asset; the callback assigns the
		// texture whenever loading finishes.
		Singleton<ResourceManager>.I.LoadAsyncRequest(m_IconPath, this, (AssetModel asset) => {
			m_TextureItem.mainTexture = asset.asset as Texture2D;
		}, true, false, true);
		
		

		Action OnComplete = null;
		
		iTween.ScaleFrom ( m_DialogObj, iTween.Hash(
			"scale", Vector3.zero,
			"isLocal", true,
			"time", 0.5f,
			"delay", 0f,
			"oncomplete", new Action(()=>
				{
					if (OnComplete != null) OnComplete();
				}
			)
		));
	}


	/// <summary>
	/// The callback runs at once rather than after the 0.25s scale-out, and the background is made
	/// transparent immediately.
	/// </summary>
	public void Close(){
		iTween.ScaleTo ( m_DialogObj, iTween.Hash(
			"scale", Vector3.zero,
			"isLocal", true,
			"time", 0.25f,
			"delay", 0f,
			"oncomplete", new Action(()=>
				{
				}
			)
		));
		m_SpriteBGColider.color = Color.clear;
		
		if( m_OnClose != null ){
			m_OnClose();
		}
	}

	/// <summary>
	/// Unloads only when a path was recorded, then clears it, so a second call does nothing.
	/// </summary>
	private void UnloadIconTexture()
	{
		if (m_IconPath != string.Empty)
		{
			m_TextureItem.mainTexture = null;
			Singleton<ResourceManager>.I.Unload(m_IconPath, this);
			m_IconPath = string.Empty;
		}
	}
    
    void OnButton(GameObject buttonObj)
    {
		switch( buttonObj.name )
		{
			case "Button Own":
			{
				Close();
				break;
			}
		}
    }
    

}
