/*
 * Loads the texture at assetPath asynchronously through ResourceManager when the object starts and
 * shows it on this object's UITexture, ignoring anything that is not a Texture2D. On destroy it
 * releases the asset under this owner while the manager still exists.
 */
using UnityEngine;

namespace UI
{
	public class TextureBinder : MonoBehaviour
	{
		// Inspector properties.
		[SerializeField]
		protected string assetPath = null;

		// Member variables.
		UITexture texture;

		// Method for Unity.

		public void Awake()
		{
			texture = GetComponent<UITexture>();
		}

		public void Start()
		{
			// Load the texture.
			Singleton<ResourceManager>.I.LoadAsyncRequest(
					this.assetPath
				,	this
				,	(asset) =>
					{
						if(null != asset)
						{
							SetTexture(asset.asset);
						}
					}
				,	true
				,	false
				,	true
			);
		}

		void SetTexture( UnityEngine.Object asset )
		{
			// Apply.
			Texture2D tex = asset as Texture2D;
			if( tex == null ) return;

			this.texture.mainTexture = tex;
		}

		public void OnDestroy()
		{
			if( Singleton<ResourceManager>.IsValid() ){				
				Singleton<ResourceManager>.I.Unload( this.assetPath, this );
			}
		}
	}
}
