/*
 * Shows one category button whose icon texture loads asynchronously, and passes any tap on to the
 * callback given by the category list.
 */
using UnityEngine;

public class UI_MuseumStoryViewerCategoryListItem : MonoBehaviour
{

	public UITexture TexButton;

	private System.Action m_OnButton;
	private MuseumStoryViewerTopModel.Item item_param;

	public void Open( MuseumStoryViewerTopModel.Item in_item_param, System.Action onButton )
	{
		this.m_OnButton = onButton;
		this.item_param = in_item_param;

		// The texture stays hidden until the icon loads. If the item has no icon name, it stays
		// hidden for good.
		this.TexButton.gameObject.SetActive( false );
		if( string.IsNullOrEmpty( item_param.iconImg ) == false ) {
			Singleton<ResourceManager>.I.LoadAsyncRequest( item_param.GetImgPath(), this,
				delegate( AssetModel asset ) {
					// The texture widget is checked before use because the load completes later.
					// Once loaded, it is sized to the image's own pixel dimensions.
					if( this.TexButton != null ) {
						this.TexButton.mainTexture = asset.asset as Texture2D;
						this.TexButton.width = this.TexButton.mainTexture.width;
						this.TexButton.height = this.TexButton.mainTexture.height;
						this.TexButton.gameObject.SetActive( true );
					}
				},
				true, false
			);
		}
	}

	void OnButton( GameObject buttonObj )
	{
		switch( buttonObj.name ) {
		}
		
		// The switch has no cases, so any button under this item triggers the callback.
		if( m_OnButton != null ) {
			m_OnButton();
		}
	}

	void OnDestroy()
	{
		// Releases the assets that were requested with this component as owner.
		Singleton<ResourceManager>.I.Unload( this );
	}
}
