/*
 * Lays out one page of a stamp card as a grid of UI_GachaStampItem slots, five per row, with the
 * page number, completed count, period and title banner. Open fills the labels and calls Setup,
 * which destroys the previous slots, creates one slot per stamp on that page and flags the current
 * slot when asked. PlayGetEffect animates the first stamp marked new: it waits for every slot's
 * artwork, plays that slot's effect, clears the new flag and then calls back.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UI_GachaStampListItem : MonoBehaviour 
{
	#region Field
	private const int		RowItemNum			= 5 ;							// 横アイテム数
	private const float		MerginX				= 20f ;							// 左右のマージン
	private const float		MerginY				= 20f ;							// 上下のマージン

	private const string PREFIX_TEXTURE_IMG = "TexturesDL/Gacha/Stamp/Banner/banner_";		// タイトル画像のパス

	[SerializeField]
	private Transform		m_ItemRoot			= null ;						// アイテムのルート

	[SerializeField]
	private UILabel			m_SheetCountLabel	= null ;						// ガチャスタンプセット番号
	[SerializeField]
	private UILabel			m_StampNumLabel		= null ;						// シート内完了数
	[SerializeField]
	private UILabel			m_StampMaxLabel		= null ;						// シート内最大数
	[SerializeField]
	private UILabel			m_LimitDataLabel	= null ;						// 期間日時
	[SerializeField]
	private UITexture		m_TitleTexture		= null ;						// タイトル
	[SerializeField]
	private GameObject		m_SheetNumRoot		= null ;						// シート番号ルート

	private GachaStampModel						m_StampData		= null ;		// ガチャスタンプ
	private List<UI_GachaStampItem>				m_StampItems	= new List<UI_GachaStampItem>() ;	//	アイテムリスト
	#endregion

	#region Method
	//	初期化
	public void Open( GachaStampModel data, int page, bool showCurrent )
	{
		m_StampData = data ;

		if( data.stamps.Count <= data.countPerPage )
		{
			//	スタンプが一つのページ以下の場合はナンバーを表示しない
			m_SheetNumRoot.SetActive( false ) ;
		}

		// The page is shown 1-based, so page 0 displays 1.
		m_SheetCountLabel.text	= ( page + 1 ).ToString() ;
		m_LimitDataLabel.text	= string.Format( Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GACHASTAMP_LIMIT_DATE),
													data.startAt, data.endAt ) ;
		m_StampMaxLabel.text	= data.countPerPage.ToString() ;
		// The count defaults to the maximum, so it stays there when no incomplete stamp turns up
		// before the page or the stamp list ends.
		m_StampNumLabel.text	= m_StampMaxLabel.text ;


		//	1シート分のデータを作る
		for( int j = 0; j < m_StampData.countPerPage ; ++j )
		{
			// Gives the global position of slot j; with 10 stamps per page, page 1 slot 3 is stamp
			// 13.
			int index = page * m_StampData.countPerPage + j ;			//	シートの並びは 全体で何番目にあるか
			
			if( m_StampData.stamps.Count <= index )
			{
				break ;
			}

			GachaStampSection			stampSec	= m_StampData.stamps[index] ;

			if( stampSec.IsComplete == false )
			{
				//		最初の未完了の手前までを完了数として表示する
				m_StampNumLabel.text = j.ToString() ;
				break ;
			}
		}


		//	タイトル取得
		Singleton<ResourceManager>.I.LoadAsyncRequest(  PREFIX_TEXTURE_IMG + data.gachaStampId.ToString("D5") + ".png" , this, delegate (AssetModel asset) {
			
			if( this == null )
			{
				return ;
			}

			m_TitleTexture.mainTexture				= asset.asset as Texture2D ;
		}) ;


		Setup( page, showCurrent ) ;
	}

	private void Setup( int page, bool showCurrent ) {

		//		今のアイテムを破棄
		ClearItems();

		float	widthMax	= 530; 
		// The height is computed in integer math and then widened: with 10 stamps per page,
		// 90*10/5 = 180, plus 20*(2-1) = 200.
		float	heightMax	= ( UI_GachaStampItem.WIDIT_SIZE_X * m_StampData.countPerPage / RowItemNum ) + ( MerginY * ( m_StampData.countPerPage / RowItemNum - 1 ) );

		//	1シート分のデータを作る
		for( int j = 0; j < m_StampData.countPerPage ; ++j )
		{
			int index = page * m_StampData.countPerPage + j ;			//	シートの並びは 全体で何番目にあるか
			
			if( m_StampData.stamps.Count <= index )
			{
				break ;
			}

			GachaStampSection			stampSec	= m_StampData.stamps[index] ;
			GachaStampDescription		stampDcp	= m_StampData.GetStampDescription( stampSec ) ;
			UI_GachaStampItem			item		= CreateStampItem( stampSec ) ;

			bool						current		= false ;	// 現在地フラグ
			// Only on the current page (CurrentPage is 1-based) can a slot be current: slot 0 when
			// it is incomplete, or the first incomplete slot whose predecessor is complete. The j
			// == 0 test runs first, so stamps[index - 1] is never read for slot 0, where it would
			// be out of range on page 0.
			if( showCurrent == true && page == ( m_StampData.CurrentPage - 1 ) )
			{
				if( stampSec.IsComplete == false )
				{
					if( stampSec.IsComplete == false )
					{
						//	最初のシートで未完了の場合は現在地
						//	次のシートが完了済みの場合は今の場所
						if( j == 0 || m_StampData.stamps[index - 1].IsComplete )
						{
							current		= true ;
						}
					}
				}
			}


			item.Setup( stampSec, stampDcp, j, current ) ;
			
			int	horizontal	= j % RowItemNum ;
			int vertical	= j / RowItemNum ;
			// Steps of 110 are the 90 slot plus the 20 margin, centered on the grid: with width
			// 530 and height 200, slot 0 lands at (-220, 55) and slot 9 at (220, -55).
			item.gameObject.transform.localPosition = new Vector3( -( widthMax / 2 ) + 110 * horizontal + ( 90 / 2 ), +( heightMax / 2 )  - 110 * vertical - ( 90 / 2 ), 0 ) ;

			m_StampItems.Add( item ) ;
		}
	}

	//	非表示
	public void Close()
	{
		StartCoroutine( CloseImpl() ) ;
	}
	private IEnumerator CloseImpl()
	{
		gameObject.SetActive( false ) ;
		yield break ;
	}


	/// <summary>
	/// シートアイテム削除
	/// </summary>
	private void ClearItems()
	{
		for( int i = 0 ; i < m_StampItems.Count ; ++i )
		{
			Destroy( m_StampItems[i].gameObject ) ;
		}

		m_StampItems.Clear() ;
	}

	#region Get
	public void PlayGetEffect( GachaStampModel data, Action onExecute ) {
		if (data == null) {
			// With no model there is nothing to animate, so the callback runs at once without a
			// coroutine.
			onExecute();
		} else {
			StartCoroutine( PlayGetEffectImpl( data, onExecute ) ) ;
		}
	}

	//	得たあとの処理
	private IEnumerator PlayGetEffectImpl( GachaStampModel data, Action onExecute )
	{
		//	入力ブロック
		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

		//	GetフラグがONの奴を抽出する

		GachaStampSection				sec				= null ;
		for( int i = 0 ; i < data.stamps.Count ; ++i )
		{
			// Only the first stamp with a nonzero isNew is animated; any others keep their flag.
			if( data.stamps[i].isNew == 0 ) continue ;
			sec = data.stamps[i] ;
			break ;
		}

		// The effect plays only after every slot's artwork has loaded or failed.
		while( !IsCompleteLoad() ) {
			yield return 0;
		}


		//	処理無いので終わり
		if( sec != null )
		{
			//	見た目を更新する
			UI_GachaStampItem		item			= null ;

			//	ガチャスタンプセットの何枚目か取得
			for( int i = 0 ; i < m_StampItems.Count ;++i )
			{
				if( m_StampItems[i].GetSectionID() == sec.id )
				{
					item = m_StampItems[i] ;
					break ;
				}
			}

			// If the new stamp is on another page, no slot matches, so no effect plays but its
			// isNew is still cleared.
			if( item != null )
			{
				//	見えている場合はエフェクト再生
				item.PlayGetEffect() ;

				//		終わったらNEW表示を消す
				while( item.IsPlayingGetEffect() )
				{
					yield return 0 ;
				}
			}

			sec.isNew = 0 ;
		}

		//		アイテムゲット処理の終了～
		onExecute() ;
	}

	public bool IsCompleteLoad() {
		// An empty sheet counts as loaded.
		foreach (UI_GachaStampItem item in m_StampItems) {
			if (!item.IsInitialized) {
				return false;
			}
		}
		return true;
	}
	#endregion

	/// <summary>
	/// リロード必要?
	/// </summary>
	public bool IsNeedReload( int id )
	{
		// Returns true when no model is set or the model has a different gachaStampId.
		if( m_StampData == null || m_StampData.gachaStampId != id )
		{
			return true ;
		}

		return false ;
	}

	#region Create
	/// <summary>
	/// スタンプ作成
	/// </summary>
	private UI_GachaStampItem CreateStampItem( GachaStampSection data )
	{
		GameObject				itemObj			= GameObject.Instantiate( Resources.Load("UI/Prefabs/Gacha/UI_GachaStampItem") ) as GameObject ;
		itemObj.transform.parent				= m_ItemRoot;
		itemObj.transform.localScale			= Vector3.one ;
		
		UI_GachaStampItem			item		= itemObj.GetComponent<UI_GachaStampItem>() ;
		
		return item ;
	}
	#endregion
	#endregion
}
