/*
 * Shows an accessory thumbnail in one texture: Setup stores the accessory and requests its
 * thumbnail asynchronously, skipping the request when the path matches the last one and releasing
 * the previous path first. OnDestroy releases the held path with this component as owner.
 */
using UnityEngine;

public class UI_WeaponCombineMaterialDetail : MonoBehaviour
{
	[SerializeField]
	public UITexture m_TextureImage;

	private string				m_LastPath = string.Empty;
	private	AccessoryModel.Param		m_Accessory = null;

	#region MonoBehavior functions
	void Start()
	{
	}

	void Update()
	{
	}

	void OnDestroy()
	{
		UnLoadAccessoryThumbnail();
	}
	#endregion
	public void Setup(AccessoryModel.Param accessroy)
	{
		m_Accessory = accessroy;

		LoadAccessoryThumbnail();
	}
	private void LoadAccessoryThumbnail()
	{
		string path = m_Accessory.GetThumbnailImagePath();
		if(m_LastPath != path)
		{
			if(m_LastPath != string.Empty)
			{
				UnLoadAccessoryThumbnail();
			}

			// The texture stays hidden until the load callback assigns it and shows it again.
			m_TextureImage.gameObject.SetActive(false);

			System.Action<AssetModel> action = (AssetModel asset) =>
			{
				m_TextureImage.mainTexture = asset.asset as Texture2D;
				m_TextureImage.gameObject.SetActive(true);
			};
			
			Singleton<ResourceManager>.I.LoadAsyncRequest(path, this, action, true, false, true);

			m_LastPath = path;
		}
	}
	private void UnLoadAccessoryThumbnail()
	{
		if(Singleton<ResourceManager>.I != null)
		{
			if(m_LastPath != string.Empty)
			{
				m_TextureImage.mainTexture = null;
				Singleton<ResourceManager>.I.Unload(m_LastPath, this);
				m_LastPath = string.Empty;
			}
		}
	}
}
