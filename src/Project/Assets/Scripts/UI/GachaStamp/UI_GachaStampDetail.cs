/*
 * Fills a stamp-card detail panel from a GachaStampModel with the stamp count, the per-page
 * maximum, the description and a localized start/end period, then loads the banner texture
 * asynchronously.
 */
using UnityEngine;

public class UI_GachaStampDetail : MonoBehaviour {
	#region Field
	private const string PREFIX_TEXTURE_IMG = "TexturesDL/Gacha/Stamp/Banner/banner_";	// バナー画像のパス

	[SerializeField]
	private UITexture m_Texture		= null;
	[SerializeField]
	private UILabel m_CountLabel	= null;
	[SerializeField]
	private UILabel m_MaxLabel		= null;
	[SerializeField]
	private UILabel m_DescriptionLabel = null;
	[SerializeField]
	private UILabel m_LimitDataLabel = null ;
	#endregion

	#region Method
	public void Setup ( GachaStampModel data )
	{
		m_CountLabel.text 		= data.CurrentGetStampPerSheet.ToString() ;
		m_MaxLabel.text			= data.countPerPage.ToString() ;
		m_DescriptionLabel.text = data.description ;
		m_LimitDataLabel.text 	= string.Format( Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GACHASTAMP_LIMIT_DATE),	data.startAt, data.endAt )	;
		
		// The ID is zero-padded to five digits, so ID 42 requests banner_00042.png.
		Singleton<ResourceManager>.I.LoadAsyncRequest(  PREFIX_TEXTURE_IMG + data.gachaStampId.ToString("D5") + ".png" , this, delegate (AssetModel asset) {

			// Unity's overloaded equality reports a destroyed component as null, so a load that
			// finishes after this panel is gone is ignored.
			if( this == null ) return ;
			m_Texture.mainTexture = asset.asset as Texture2D ;
		}) ;
	}
	#endregion
}
