/*
 * Fills the base-info section with description and status text and loads its image into a texture
 * asynchronously. Resources requested under this component are unloaded on destroy.
 */
using UnityEngine;

/// <summary>
/// ロケーションダイアログの基本情報
/// </summary>
public class UI_LocationDialogBaseInfo : MonoBehaviour
{
	//ダイアログ本文
	[SerializeField] private UILabel m_LabelDesc;

	//ステータス文
	[SerializeField] private UILabel m_LabelStatus;

	//画像
	[SerializeField] private UITexture m_Texture;


	private void OnDestroy()
	{
		if( Singleton<ResourceManager>.IsValid())
		{
			Singleton<ResourceManager>.I.Unload( this );
		}
	}


	public void Setup( LocationDialogParam.BaseInfo param )
	{
		//説明文
		if ( m_LabelDesc != null)
		{
			m_LabelDesc.text = param.description;
		}
		//ステータス平文
		if ( m_LabelStatus != null)
		{
			m_LabelStatus.text = param.status;
		}

		//画像
		string imgPath = param.GetImagePath();
		if ( m_Texture != null && ! string.IsNullOrEmpty( imgPath ) )
		{
			Singleton<ResourceManager>.I.LoadAsyncRequest( imgPath, this,
				(asset) =>
				{
					// The load can finish after this component is destroyed. Unity's null
					// comparison catches that case before the texture is touched.
					if ( this == null )
					{
						return;
					}
					if ( asset.asset != null )
					{
						m_Texture.mainTexture = asset.asset as Texture2D;
					}
				}
				);
		}
	}
}
