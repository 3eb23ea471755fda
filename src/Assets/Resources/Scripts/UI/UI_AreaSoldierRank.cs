/*
 * Fills in a rank badge for the current area's event. SetParam must run first to copy the area's
 * event button info, and SetRankSprite then maps its target rank to a rank type and shows the
 * matching icon and rank name.
 */
using UnityEngine;
using App.Network;

/// <summary>
/// Area 軍人ランクリストのクラス
/// </summary>
public class UI_AreaSoldierRank : UI_SoldierRankBase
{
	/******************************************
		メンバ変数
	*******************************************/
	[SerializeField]
	private UISprite m_RankSprite = null;	//!< ランク画像
	[SerializeField]
	private UILabel m_RankText = null;		//!< ランクテキスト

	//! 各スプライト名
	private readonly string RANK_PATH = "rank_icon_";

	/// <summary>
	/// イベント情報の設定
	/// </summary>
	public void SetParam()
	{
		m_AreaEventButtonInfo = Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaEventButtonInfo;
	}

	/// <summary>
	/// 階級画像セット
	/// </summary>
	public void SetRankSprite()
	{
		if( m_AreaEventButtonInfo == null ){ return; }

		//ランクにあたる数値
		SoldierRankType rank = GetSoldierRankType( m_AreaEventButtonInfo.targetRank );

		// ランク画像のセット
		m_RankSprite.spriteName = string.Format( "{0}{1:D2}", RANK_PATH, (int)rank );
		// Example: targetRank 7 is above borders 3 and 6 but within 8, so it gives Type03 (value
		// 2) and the sprite "rank_icon_02", and the widget then takes that atlas entry's size.
		UISpriteData	atlasSprite	= m_RankSprite.GetAtlasSprite();
		m_RankSprite.width			= atlasSprite.width;
		m_RankSprite.height			= atlasSprite.height;
		m_RankText.text				= m_AreaEventButtonInfo.targetRankName;

	}
}
