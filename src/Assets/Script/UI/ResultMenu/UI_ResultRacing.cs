/*
 * Racing version of the time attack result screen. It assigns a grade background texture before
 * the base Open runs and replaces the best-record logo with a racing prefab and sound.
 * GetPreLoadPaths lists the two assets this class loads.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// レーシングリザルト.
/// </summary>
public class UI_ResultRacing : UI_ResultTimeAttack
{
	// Logo
	protected const string PATH_LOGO_BEST_RECORD     = "Logo/Prefabs/Racing/logo_Bestrecord.prefab";
	private   const string PATH_TEX_GRADE_BG         = "TexturesDL/Quest/GameTypeRacing/grade_bg.png";

	/// <summary>
	/// 画像.
	/// </summary>
	[SerializeField]
	private UITexture m_TextureGradeBG;
	
	/// <summary>
	/// リソース一覧
	/// </summary>
	public static List<string> GetPreLoadPaths()
	{
		// Returns the same two paths that Open and PopLogoBestRecord load synchronously.
		List<string> res = new List<string>();
		// Preload loading
		// Logo
		res.Add( PATH_LOGO_BEST_RECORD );
		// Texture
		res.Add( PATH_TEX_GRADE_BG );
		
		return res;
	}

	/// <summary>
	/// リザルトの画面を開く.
	/// </summary>
	public override void Open( AssetsModel in_assets ,System.Action onClose )
	{
		// 画像を設定
		Texture t = Singleton<ResourceManager>.I.Load( PATH_TEX_GRADE_BG ) as Texture2D;
		// If the load gives nothing or not a Texture2D, the existing texture is kept and base.Open
		// still runs.
		if( t != null )
		{
			this.m_TextureGradeBG.mainTexture = t;
		}
		
		// 親のOpen呼び出し
		base.Open( in_assets, onClose );
	}

	/// <summary>
	/// ベストレコードLOGO表示
	/// </summary>
	protected override GameObject PopLogoBestRecord()
	{
		// サウンド
		Singleton<SoundManager>.I.Play( SoundManager.SE.racing_best_record );
		// アセット取得
		GameObject obj = Instantiate(Singleton<ResourceManager>.I.Load( PATH_LOGO_BEST_RECORD )) as GameObject;
		return obj;
	}
	
}
