/*
 * Fills a card status strip with rarity stars, an attribute icon and a weapon icon. Setup is the
 * single entry point: it runs the three updates in that order, then repositions the base grid so
 * the visible pieces are laid out.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// キャラクターのステータスを表示するウインドウのスクリプト
/// </summary>
public class UI_FaceIconStatus : MonoBehaviour
{
	/// <summary>
	/// 全ての基準となるグリッド
	/// </summary>
	[SerializeField]	private	UIGridCustom				m_BaseGrid;
	/// <summary>
	/// ☆アイコンを表示するグリッド
	/// </summary>
	[SerializeField]	private	UIGridCustom				m_StarGrid;
	/// <summary>
	/// 属性アイコン
	/// </summary>
	[SerializeField]						UISprite			m_Attribute;
	/// <summary>
	///	武器アイコン
	/// </summary>
	[SerializeField]						UISprite			m_Element;
	/// <summary>
	/// 武器アイコンを追加でオフセットする場合のオフセット地点指定用Transform
	/// </summary>
	[SerializeField]						Transform			m_Offset;
	/// <summary>
	/// 武器アイコン以下のレアリティ表示を削除する場合の調整クラス
	/// </summary>
	[SerializeField]						UI_WeaponIconAdjuster	m_WeaponIconAdjuster = new UI_WeaponIconAdjuster();
	/// <summary>
	/// ☆アイコンのスプライト一覧
	/// </summary>
	[SerializeField]						List<UISprite>		m_StartList	= new List<UISprite>();	
	/// <summary>
	/// 属性アイコンのオフセット地点
	/// </summary>
	[SerializeField]						Vector3				m_AttributeOffset	= Vector3.zero;
	
	
	/// <summary>
	/// オープン
	/// </summary>
	/// <param name="param"></param>
	public			void		Setup( CardModel.Param			param )
	{
		// レアリティアイコンの更新
		UpdateRarity( param );
		SetupAttributeIcon( param.elementType );
		SetupElemIcon( param );
		
		m_BaseGrid.Reposition();
	}
	
	//!< レアリティの表示をセットアップ
	private		void		UpdateRarity( CardModel.Param	param )
	{
		if ( m_StarGrid == null ) { return; }
		// 一旦全部非表示
		for ( int i = 0; i < m_StartList.Count; i++ )
		{
			m_StartList[i].gameObject.SetActive( false );
		}
		
		// Expects m_StartList to hold at least param.rarity stars. Rarity 3, for example, shows
		// the first three stars with the sprite from GetRaritySpriteName and leaves the rest
		// hidden.
		for ( int i = 0; i < param.rarity; i++ )
		{
			m_StartList[i].gameObject.SetActive( true );
			m_StartList[i].spriteName = param.GetRaritySpriteName();
		}
		// Five or more stars get cellWidth -10; fewer get -5.
		if ( param.rarity >= 5 )
		{
			m_StarGrid.cellWidth		= -10.0f;
		}
		else
		{
			m_StarGrid.cellWidth		= -5.0f;
		}
		m_StarGrid.Reposition();
	}
	
	//!< 属性アイコンの更新
	private		void		SetupAttributeIcon( int attribute )
	{
		if (attribute <= 0 )
		{
			m_Attribute.gameObject.SetActive( false );
		}
		else
		{
			m_Attribute.gameObject.SetActive( true );
			// D2 pads to two digits, so attribute 3 becomes att_03.
			m_Attribute.spriteName		= "att_" + attribute.ToString("D2");
			
			// Added to the current position rather than assigned, so each Setup call with a
			// positive attribute moves m_Offset again.
			m_Offset.localPosition		+= m_AttributeOffset;
		}
	}
	
	//!< 武器アイコン更新
	private		void		SetupElemIcon( CardModel.Param	param )
	{
		m_Element.spriteName			= param.GetWeaponIconSpriteName();
		m_WeaponIconAdjuster.Apply( param, m_Element );
	}
}
