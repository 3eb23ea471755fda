/*
 * Shows a popup with the player's event soldier rank for the current area. Open stores the
 * completion and close callbacks, reads the area's event button info and parses its value string
 * through the base class. The base class calls SetDataValue for each brace-delimited group, which
 * fills the webview URL, icon offsets, class title and top-rank message. One frame later Open_Impl
 * shows the mask, hides the webview button if no URL was parsed, fills in the rank plate, texts
 * and icon position, then runs the completion callback. The close button runs the close callback,
 * and the webview button opens the parsed URL.
 */
using UnityEngine;
using System;
using System.Collections;
using App.Network;

/// <summary>
/// Event軍人ランクリストのクラス
/// </summary>
public class UI_EventSoldierRank : UI_SoldierRankBase
{

	/******************************************
		敵情報
	*******************************************/
	private const int IMAGE_WIDTH	= 650;		//!< イメージの横幅
	private const int IMAGE_HEIGHT	= 551;		//!< イメージの縦幅

	/******************************************
		タグ
	*******************************************/
	private const string WEBVIEW_URL		= "webviewUrl";		//!< WebviewのURL
	/// <summary>
	/// Keys are matched by substring in SetDataValue, checked in the order webviewUrl, iconPosX,
	/// iconPosY, classTitle, maxScoreMessage, and the first key contained in an entry's name wins.
	/// </summary>
	private const string CLASS_TITLE		= "classTitle";		//!<  階級名
	private const string ICONPOS_X			= "iconPosX";		//!< アイコンのX方向の配置位置係数
	private const string ICONPOS_Y			= "iconPosY";		//!< アイコンのY方向の配置位置係数
	private const string MAX_SCORE_MESSAGE	= "maxScoreMessage";//!< 最前線の場合に表示する文字

	/******************************************
		メンバ変数
	*******************************************/
	[SerializeField]
	private GameObject m_MaskBGObject = null;	//!< マスク背景オブジェクト
	[SerializeField]
	private GameObject m_CloseButton = null;	//!< 閉じるボタン
	[SerializeField]
	private GameObject m_WebviewButton = null;	//!< webviewボタン
	[SerializeField]
	private UISprite m_RankImage = null;		//!< ランク背景画像
	[SerializeField]
	private UISprite m_RankIcon = null;			//!< ランク位置情報の書いてある画像
	[SerializeField]
	private GameObject m_RankDecoration = null;	//!< ランク最高位時の飾り画像
	[SerializeField]
	private UILabel m_RankText = null;			//!< ランクテキスト
	[SerializeField]
	private UISprite m_RankSprite = null;		//!< ランク画像

	[SerializeField]
	private GameObject m_NextRankObject = null;	//!< 次のランク情報のオブジェクト
	[SerializeField]
	private GameObject m_TopRankObject = null;	//!< 階級最高位情報のオブジェクト
	[SerializeField]
	private UILabel m_NextRankText = null;		//!< 必要スコア
	[SerializeField]
	private UILabel m_TopRankText = null;		//!< 現ランクは最高位である旨のテキスト

	/// <summary>
	/// Set by Open and cleared in OnDestroy.
	/// </summary>
	private System.Action	m_OnComplete = null;	//!< 完了時のコールバック
	private System.Action	m_OnClose = null;		//!< 閉じた時のコールバック

	//! 各spriteNameが記されたテキスト配列
	private readonly string[] RANK_PATH =
	{
		"february_c_rankbase_01",
		"february_c_rankbase_02",
		"february_c_rankbase_03",
		"february_c_rankbase_04"
	};

	private string m_loadTextureName = string.Empty;	//!< テクスチャのロード名

	/******************************************
		webview情報変数
	*******************************************/
	private string d_WebviewUrl		= string.Empty;	//!< ウェブビューのURL
	/// <summary>
	/// Per-rank step: SetRankIconPosition moves the icon by (targetRank - 1) times this value.
	/// </summary>
	private float d_IconPosX		= 0.0f;			//!< ランク位置絵の配置位置X
	private float d_IconPosY		= 0.0f;			//!< ランク位置絵の配置位置Y
	private string d_classTitle		= string.Empty;	//!< 階級
	private string d_MaxScoreMessage= string.Empty;	//!< 最前線限定の特殊メッセージ

	/// <summary>
	/// Start
	/// </summary>
	public void Start()
	{
		// The mask stays hidden until Open_Impl shows it.
		if( m_MaskBGObject != null )
		{
			m_MaskBGObject.SetActive( false );
		}
	}

	/// <summary>
	/// OnDestroy
	/// </summary>
	public void OnDestroy()
	{
		if( Singleton<ResourceManager>.IsValid() )
		{
			Singleton<ResourceManager>.I.Unload( m_loadTextureName, this );
		}

		// Dropping the callbacks stops the destroyed popup from keeping references to them.
		m_OnComplete = null;
		m_OnClose = null;
	}

	/// <summary>
	/// イベント情報の設定
	/// </summary>
	/// <param name='values'></param>
	protected override void SetDataValue( string[] values )
	{
		for( int i = 0 ; i < values.Length; i++ )
		{
			//辞書型の配列に分割
			string[] words = values[ i ].Split( new char[] { ':' } );
			// An entry with no ':' is skipped, and only the text between the first and second ':'
			// is used as the value, e.g. "iconPosX:12.5" sets d_IconPosX to 12.5.
			if( words.Length < 2 ){ continue; }

			// webviewURLのセット
			if( words[ 0 ].Contains( WEBVIEW_URL ) )
			{
				// Single quotes are stripped from text values, so 'Rank' becomes Rank.
				d_WebviewUrl = words[ 1 ].Replace( "'" , string.Empty );
			}
			//ランク位置絵のX座標
			else if( words[ 0 ].Contains( ICONPOS_X ) )
			{
				// float.Parse throws on a value that is not a number, which stops the remaining
				// entries from being read.
				d_IconPosX = float.Parse( words[ 1 ] );
			}
			//ランク位置絵のY座標
			else if( words[ 0 ].Contains( ICONPOS_Y ) )
			{
				d_IconPosY = float.Parse( words[ 1 ] );
			}
			// 階級名のセット
			else if( words[ 0 ].Contains( CLASS_TITLE ) )
			{
				d_classTitle = words[1].Replace( "'" , string.Empty );
			}
			// 最前線用のテキストセット
			else if( words[ 0 ].Contains( MAX_SCORE_MESSAGE ) )
			{
				d_MaxScoreMessage  = words[1].Replace( "'" , string.Empty );
			}
		}
	}

	/// <summary>
	/// 階級画像のセット
	/// </summary>
	private void SetPlayerSoldierRank()
	{
		// All three steps read m_AreaEventButtonInfo, so Open must set it before this runs.
		SetRankPlate();
		SetRankText();
		SetRankIconPosition();
	}

	/// <summary>
	/// ランク画像のサイズを決める
	/// </summary>
	private void SetRankImage()
	{
		if( m_RankImage == null ){ return; }
		m_RankImage.width	= IMAGE_WIDTH;
		m_RankImage.height	= IMAGE_HEIGHT;
	}

	/// <summary>
	/// 階級プレートの設定
	/// </summary>
	private void SetRankPlate()
	{
		SoldierRankType rank = GetSoldierRankType( m_AreaEventButtonInfo.targetRank );
		// If RANK_PATH has no entry for the rank type, this returns early, before the top-rank
		// objects are toggled.
		if( RANK_PATH.Length <= (int)rank ){ return; }
		m_RankSprite.spriteName = RANK_PATH[ (int)rank ];

		//階級最高位か否か
		if( (int)rank < 3 )
		{
			m_RankDecoration.SetActive( false );
			m_TopRankObject.SetActive( false );
			m_NextRankObject.SetActive( true );
		}
		else
		{
			m_RankDecoration.SetActive( true );
			m_TopRankObject.SetActive( true );
			m_NextRankObject.SetActive( false );
		}

	}

	/// <summary>
	/// テキストの設定
	/// </summary>
	private void SetRankText()
	{
		// E.g. class title Class and rank name X give "Class : X".
		m_RankText.text = d_classTitle + " : " + m_AreaEventButtonInfo.targetRankName;

		string nextText = string.Empty;

		//階級最高位か否か
		if( (int)GetSoldierRankType( m_AreaEventButtonInfo.targetRank ) < 3 )
		{
			// Below the top rank the required score is shown as plain text; at the top rank the
			// parsed maxScoreMessage goes to the top-rank label instead.
			nextText		= string.Format( "{0}", m_AreaEventButtonInfo.needScore );
			m_NextRankText.text = nextText;
		}
		else
		{
			nextText		= d_MaxScoreMessage;
			m_TopRankText.text = nextText;
		}

	}

	/// <summary>
	/// ランクアイコンの座標を定めてセットする
	/// </summary>
	private void SetRankIconPosition()
	{
		Vector3 iconPos = m_RankIcon.gameObject.transform.localPosition;
		// The offsets are added to the current local position, so each call shifts the icon again;
		// e.g. targetRank 4 with iconPosX 20 moves it 60 to the right.
		iconPos.x += ( m_AreaEventButtonInfo.targetRank - 1 ) * d_IconPosX;
		iconPos.y += ( m_AreaEventButtonInfo.targetRank - 1 ) * d_IconPosY;
		m_RankIcon.gameObject.transform.localPosition = iconPos;
	}

	/// <summary>
	/// 開く
	/// </summary>
	public void Open( System.Action onComplete, System.Action onClose )
	{
		m_OnComplete	= onComplete;
		m_OnClose		= onClose;

		m_AreaEventButtonInfo = Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaEventButtonInfo;
		// Split is called on this value, so it must not be null.
		ParseSoldierRankInfoValue( m_AreaEventButtonInfo.value );

		StartCoroutine( Open_Impl() ); // 1フレーム後に実行させないとwidth等のサイズが取得できない
	}

	/// <summary>
	/// 開くメソッドの詳細実装
	/// </summary>
	/// <returns></returns>
	private IEnumerator Open_Impl()
	{
		yield return null;

		if( m_MaskBGObject != null )
		{
			m_MaskBGObject.SetActive( true );
		}

		// The button is only hidden here and is not turned back on anywhere in this class.
		if( m_WebviewButton != null && string.IsNullOrEmpty( d_WebviewUrl ) )
		{
			m_WebviewButton.SetActive( false );
		}

		SetPlayerSoldierRank();

		// The completion callback runs only after all rank widgets are filled.
		Util.SafeInvoke( m_OnComplete );
	}

	/// <summary>
	/// 閉じる
	/// </summary>
	private void Close()
	{
		// Closing only runs the callback passed to Open, and hiding or destroying the popup is
		// left to that callback.
		Util.SafeInvoke( m_OnClose );
	}

	/*
		押下処理
	*/
	private void OnButton( GameObject buttonObj )
	{
		if( buttonObj == null ){ return; }
		Close();
	}

	private void OnWebViewButton( GameObject buttonObj )
	{
		// Nothing happens when no URL was parsed; otherwise the URL is passed through
		// GlobalDataManager.GetNotificationUrl and opened with no callback.
		if( buttonObj == null || string.IsNullOrEmpty( d_WebviewUrl ) ){ return; }

		string notificationUrl = GlobalDataManager.GetNotificationUrl( d_WebviewUrl );
		Singleton<NotificationManager>.I.Open( notificationUrl, null);
	}

}
