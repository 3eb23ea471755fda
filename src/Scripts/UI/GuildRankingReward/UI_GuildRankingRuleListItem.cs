/*
 * Displays one guild ranking rule image. The image is loaded asynchronously through
 * ResourceManager from the Guild folder with a .png suffix, and the load is registered to this
 * component so OnDestroy can release it.
 */
using UnityEngine;

/// <summary>
/// ギルドランキング報酬のルールアイテムUIクラス.
/// </summary>
public class UI_GuildRankingRuleListItem : MonoBehaviour 
{
	#region SerializeField
	[SerializeField] public UITexture	m_RuleImageTexture	= null;		///< ルール画像.
	#endregion

	#region public
	public string	m_RuleImgName	= null;		///< ルール画像名.
	#endregion

	#region Monobehaviour functions
	/// <summary>
	/// 削除時.
	/// </summary>
	void OnDestroy()
	{
		// リソース上の利用情報を削除するので、インスタンス削除前に叩くこと.
		if (Singleton<ResourceManager>.IsValid()) Singleton<ResourceManager>.I.Unload(this);

		this.m_RuleImageTexture	= null;
	}
	#endregion

	#region Private functions
	/// <summary>
	/// 設定.
	/// </summary>
	/// <param name="ruleImgName">ルールの画像名.</param>
	public void Open( string ruleImgName )
	{
		this.m_RuleImgName = ruleImgName;

		// 読み込み完了時に表示したいので一度隠しておく.
		this.m_RuleImageTexture.gameObject.SetActive( false );

		// 画像を読み込み.
		Singleton<ResourceManager>.I.LoadAsyncRequest(
			"Guild/" + this.m_RuleImgName + ".png",
			this,
			(asset) =>
			{			
				// OnDestroy clears this reference, so a load that finishes after the row is
				// destroyed leaves the texture alone.
				if( this.m_RuleImageTexture != null)
				{
					this.m_RuleImageTexture.mainTexture = asset.asset as Texture2D;
					this.m_RuleImageTexture.gameObject.SetActive( true );
				}
			},
			true, false, true );
	}
	#endregion
}
