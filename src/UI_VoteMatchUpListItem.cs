/*
 * Draws one match-up row of the vote list: two character slots (each with name, vote count,
 * win/lose badge and face icon), a vote gauge, and an optional round-type banner above the row.
 * The owning list calls Setup once to cache each slot's widgets. For each use it then calls either
 * Refresh, or RefreshForStaging followed by StartResultStaging. Both refresh paths start an
 * asynchronous icon load that reports through onLoadEnd. m_WidgetColors is shared between the
 * refresh methods, the staging coroutine and the load callback, so icons that arrive later get the
 * same gray-out tint.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UI_VoteMatchUpListItem : MonoBehaviour {
	#region members

	/// <summary>
	/// UIデータクラス
	/// </summary>
	public class ViewData {
		public CardModel.Param card;
		public int votes;
		public bool isWin;
	} // ViewData

	const string SPRITE_NAME_TEXT_WIN	= "txt_vote_vs_win";
	const string SPRITE_NAME_TEXT_LOSE	= "txt_vote_vs_lose";

	const string SPRITE_NAME_FORMAT_ROUND_TEXT = "txt_vote_tournament_{0:D2}";


	System.Action		m_OnButtonItem;

	[SerializeField]
	UIDragScrollView	m_DragScrollView;

	[SerializeField]
	UI_VoteMatchUpViewBase.VotesGuage m_Guage;
	/// <summary>
	/// 勝敗表示画像
	/// 0:左側
	/// 1:右側
	/// </summary>
	[SerializeField]
	UISprite[] m_WinLoseSprite;

	[SerializeField]
	UISprite	m_MatchTypeSprite;

	[SerializeField]
	UIButton	m_Button;

	[SerializeField]
	GameObject	m_Root;
	/// <summary>
	/// Added lazily by SetRootInAnimation. While it stays null, PlayRootInAnimation does nothing.
	/// </summary>
	Animation	m_RootAnimation;

	[SerializeField]
	CharacterInfo[]	m_CharacterInfos;
	[SerializeField]
	BoxCollider	m_ItemCollider;

	[SerializeField]
	Vector2		m_Margin;

	/// <summary>
	/// Set by the load callback and read by LoadTexturesAsync, which unloads first if a previous
	/// load completed.
	/// </summary>
	bool		m_IsLoaded;
	/// <summary>
	/// Set by UnLoad and cleared before each new request, so a callback that arrives after UnLoad
	/// returns early.
	/// </summary>
	bool		m_IsUnloaded;

	/// <summary>
	/// Paths of the current icon request in slot order. Index i here maps to character slot i when
	/// results arrive, and the same list is handed to Unload.
	/// </summary>
	List<string>				m_LoadPaths			= new List<string>();
	// カード絵のカラー
	Color[]						m_WidgetColors;
	/// <summary>
	/// Setup indexes this by character slot, so m_CharacterInfos must not have more than these two
	/// entries.
	/// </summary>
	List<List<UIWidget>>		m_WidgetsCacheList = new List<List<UIWidget>>() {
		new List<UIWidget>(), new List<UIWidget>()
	};

	#endregion // members

	#region implements

	/// <summary>
	/// スクロールビューをセットします
	/// </summary>
	/// <param name="sv">自動スクロールを有効にしたいスクロールビュー</param>
	public void SetScrollView( UIScrollView sv ) {
		m_DragScrollView.scrollView = sv;
	}

	/// <summary>
	/// アイテム（組）を表示するアニメーションを再生するアニメーションをセットします
	/// </summary>
	/// <param name="clip">アイテム（組）を表示するアニメーションのクリップ</param>
	public void SetRootInAnimation( AnimationClip clip ) {
		// Reuses the component on repeated calls. AddClip registers the clip under its name, and
		// assigning clip makes it the one Play() starts.
		if ( m_RootAnimation == null ) {
			m_RootAnimation = m_Root.AddComponent< Animation >();
		}
		m_RootAnimation.playAutomatically = false;
		m_RootAnimation.AddClip( clip, clip.name );
		m_RootAnimation.clip = clip;
	}

	/// <summary>
	/// アイテム（組）を表示するアニメーションを再生します
	/// </summary>
	/// <param name="onAnimationEnd">再生終了時のコールバック</param>
	public void PlayRootInAnimation( System.Action onAnimationEnd = null , bool isPlaySE = true ) {
		// アニメーションが無効であれば、何もしない
		if ( m_RootAnimation == null ) return;

		// Stops every coroutine on this item, including a pending WaitForEndAnimation or a running
		// result staging, so only this play's onAnimationEnd fires.
		StopAllCoroutines();
		m_RootAnimation.Play();
		if(isPlaySE){
			Singleton<SoundManager>.I.PlaySplitSE( VoteMatchUpAnimationEventListener.UseSoundList[ 10 ] );
		}
		// The end callback is timed by the clip length in scaled time, not by an animation event.
		StartCoroutine( WaitForEndAnimation( m_RootAnimation.clip.length, onAnimationEnd ) );
	} // PlayRootInAnimation

	/// <summary>
	/// アニメーションの終了を待ちます
	/// </summary>
	/// <param name="time">再生時間</param>
	/// <param name="onAnimationEnd">アニメーション終了後のコールバック</param>
	/// <returns>コルーチン</returns>
	IEnumerator WaitForEndAnimation( float time, System.Action onAnimationEnd ) {
		yield return new WaitForSeconds( time );
		Util.SafeInvoke( onAnimationEnd );
	} // WaitForEndAnimation

	/// <summary>
	/// 要素のサイズを返します
	/// </summary>
	/// <returns>要素のサイズ</returns>
	public Vector2 GetSize() {
		return m_ItemSize;
	} // GetSize
	/// <summary>
	/// Stays zero until CalcSize runs inside Refresh.
	/// </summary>
	Vector2 m_ItemSize = Vector2.zero;

	/// <summary>
	/// 要素の中心座標を返します
	/// </summary>
	/// <returns>要素の中心座標</returns>
	public Vector3 GetCenter() {
		return m_ItemCenter;
	} // GetCenter
	/// <summary>
	/// Starts at Vector3.one, not zero, and is replaced when CalcCenter runs inside Refresh.
	/// </summary>
	Vector3 m_ItemCenter = Vector3.one;

	/// <summary>
	/// 要素のサイズをセットアップします
	/// </summary>
	void CalcSize() {
		// マッチアップの種類が表示中なら
		if ( m_MatchTypeSprite.gameObject.activeSelf ) {
			// マッチアップの種類と要素の和
			m_ItemSize = ( Vector2 )( m_ItemCollider.size + new Vector3( .0f, ( float )m_MatchTypeSprite.height ) );
		} else {
			// 要素（投票表示部）のみ
			m_ItemSize = m_ItemCollider.size;
		}
	} // CalcSize

	/// <summary>
	/// 要素の中心座標をセットアップします
	/// </summary>
	void CalcCenter() {
		// マッチアップの種類が表示中なら
		if ( m_MatchTypeSprite.gameObject.activeSelf ) {
			// マッチアップの種類の高さの半分
			m_ItemCenter = Vector3.up * m_MatchTypeSprite.height * .5f;
		} else {
			// ゼロ
			m_ItemCenter = Vector3.zero;
		}
	} // CalcCenter

	/// <summary>
	/// 要素の上下マージンを返します
	/// 上マージンがx要素、下マージンがy要素に入っています
	/// </summary>
	/// <returns>要素の上下マージン</returns>
	public Vector2 GetMargin() {
		// Returns the inspector value unchanged. The list reads only y, as the gap above and below
		// each row.
		return m_Margin;
	} // GetMargin

	/// <summary>
	/// アイテムのセットアップを行います
	/// </summary>
	public void Setup() {
		// Sized to the slot count. Setup must run before Refresh, RefreshForStaging or a load
		// callback, since all of them index this array and the widget cache.
		m_WidgetColors = new Color[ m_CharacterInfos.Length ];
		for ( int i = 0; i < m_CharacterInfos.Length; ++i ) {
			// 使用する子コンポーネントのキャッシュ
			m_CharacterInfos[ i ].ComponentRoot.GetComponentsInChildren< UIWidget >( true, m_WidgetsCacheList[ i ] );
		}
	} // Setup

	/// <summary>
	/// アイテムが選択されたときのコールバックをセットします
	/// </summary>
	/// <param name="onButton">アイテムが選択されたとき</param>
	public void SetButtonDelegate( System.Action onButton ) {
		m_OnButtonItem = onButton;
	} // SetButtonDelegate

	/// <summary>
	/// アイテムのデータを更新し、画面に表示します
	/// </summary>
	/// <param name="data">更新するデータ</param>
	/// <param name="isResult">結果画面であるかどうか</param>
	/// <param name="roundType">現在の選考グループを表示する画像の種類</param>
	/// <param name="onLoadEnd">データの読み込みが完了したとき</param>
	public void Refresh( List< ViewData > data, bool isResult, int roundType, System.Action onLoadEnd ) {
		// 停止しうるコルーチンはすべて停止する
		StopAllCoroutines();

		// ルートのローカル座標をゼロ座標に戻す
		m_Root.transform.localPosition = Vector3.zero;

		// The loop runs over data, so data must not have more entries than m_CharacterInfos,
		// m_WinLoseSprite and the widget cache.
		for ( var i = 0; i < data.Count; ++i ) {
			m_CharacterInfos[ i ].LabelName.text  = data[ i ].card.name;
			// The "#,0" format groups thousands, so 12345 becomes 12,345 before it goes into the
			// VOTE_LIST_ITEM_NUM message.
			m_CharacterInfos[ i ].LabelVotes.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.VOTE_LIST_ITEM_NUM), data[ i ].votes.ToString( "#,0" ) );
			
			if ( isResult ) {
				m_WinLoseSprite[ i ].spriteName = ( !data[ i ].isWin )
					? ( SPRITE_NAME_TEXT_LOSE )
					: ( SPRITE_NAME_TEXT_WIN );
			} // if
			m_WinLoseSprite[ i ].gameObject.SetActive( isResult );
			
			// 敗者グレーアウト
			m_WidgetColors[ i ] = ( isResult && !data[ i ].isWin ) ? Color.gray : Color.white;
			// The lambda captures i, but ForEach runs it at once within this iteration, so each
			// slot gets its own tint.
			m_WidgetsCacheList[ i ].ForEach( ( w ) => { w.color = m_WidgetColors[ i ]; } );
		
		};

		// Reads data[0] and data[1] directly, so data needs at least two entries.
		m_Guage.Show( data[ 0 ].votes, data[ 1 ].votes );

		// None hides the banner. Any other value picks the sprite named with the value padded to
		// two digits; for example, 3 gives txt_vote_tournament_03.
		switch ( ( VoteTournamentModel.MatchUpInfo.RoundType )roundType ) {
		case VoteTournamentModel.MatchUpInfo.RoundType.None :
			m_MatchTypeSprite.gameObject.SetActive( false );
			m_MatchTypeSprite.transform.localPosition = Vector3.zero;
			break;
		default :
			m_MatchTypeSprite.spriteName = string.Format( SPRITE_NAME_FORMAT_ROUND_TEXT, roundType );
			m_MatchTypeSprite.MakePixelPerfect();
			// MakePixelPerfect runs first because height is read here. The banner's center goes to
			// (height + collider height) / 2; for example, 40 and 200 give y = 120.
			m_MatchTypeSprite.transform.localPosition = new Vector3( 0, ( m_MatchTypeSprite.height + m_ItemCollider.size.y ) * .5f, 0 );
			m_MatchTypeSprite.gameObject.SetActive( true );
			break;
		} // switch roundType

		// Both Calc methods read the banner's activeSelf, so they must follow the switch above.
		// For example, a 600x200 collider with a 40-high banner gives size 600x240 and a center 20
		// up; without a banner, the size is 600x200 and the center is zero.
		CalcCenter();
		CalcSize();

		// The collider is enabled only for the in-progress list.
		m_ItemCollider.enabled = !isResult;
		LoadTexturesAsync( data, onLoadEnd );
	} // Refresh

	/// <summary>
	/// 演出用に、画面表示を更新します
	/// </summary>
	/// <param name="data">演出用のカードデータ（画像読み込み用です）</param>
	/// <param name="onLoadEnd">画像読み込みが完了したとき</param>
	public void RefreshForStaging( List< ViewData > data, System.Action onLoadEnd ) {
		// 停止しうるコルーチンはすべて停止する
		StopAllCoroutines();

		// マッチアップの種類を表示する画像を非表示にする
		m_MatchTypeSprite.gameObject.SetActive( false );

		// リザルト演出用に、あらかじめ色々セットする
		for ( var i = 0; i < data.Count; ++i ) {
			m_CharacterInfos[ i ].LabelName.text  = data[ i ].card.name;
			// Inserts string.Empty into the count message, so the number stays blank until the
			// staging coroutine writes the real count.
			m_CharacterInfos[ i ].LabelVotes.text = string.Format( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.VOTE_LIST_ITEM_NUM ), string.Empty );
			m_WinLoseSprite[ i ].gameObject.SetActive( false );

			// 演出用なのでグレーアウト状態は継承しない（デフォルト状態とする）
			m_WidgetColors[ i ] = Color.white;
			m_WidgetsCacheList[ i ].ForEach( ( w ) => { w.color = Color.white; } );
		};

		// 演出用なのでバーの表示は継承しない（デフォルト状態とする）
		m_Guage.Show( 0, 0 );

		// Kept so that StartResultStagingCoroutine can write the real votes and isWin after the
		// swing. StartResultStaging must therefore follow RefreshForStaging.
		m_StagingViewDataList = data;

		m_ItemCollider.enabled = false;

		LoadTexturesAsync( data, onLoadEnd );
	} // RefreshForStaging
	List< ViewData >			m_StagingViewDataList;

	/// <summary>
	/// リザルト演出を開始します
	/// </summary>
	public void StartResultStaging( float endTime ) {
		// This coroutine is stopped by any later Refresh, RefreshForStaging or
		// PlayRootInAnimation, because each of them calls StopAllCoroutines.
		StartCoroutine( StartResultStagingCoroutine( endTime ) );
	} // StartResultStaging

	/// <summary>
	/// リザルト演出用のコルーチン（独自時間で動作させます）
	/// </summary>
	/// <param name="endTime">終了する時間</param>
	/// <returns>コルーチン</returns>
	IEnumerator StartResultStagingCoroutine( float endTime ) {
		// Counts time per frame with Time.deltaTime until it reaches endTime. The random start
		// phase in [0, 2) keeps rows from swinging in step, and the factor of 3 speeds up the
		// swing.
		float time = 0;
		// バーの高さのランダム性
		float startTime = Random.Range( 0, 2.0f );

		while ( time < endTime ) {
			time += Time.deltaTime;
			// フェード演出
			OnUpdateStaging( startTime + ( time * 3.0f ) );
			yield return null;
		} // while

		// 最終的なゲージの長さをセット
		m_Guage.Show( m_StagingViewDataList[ 0 ].votes, m_StagingViewDataList[ 1 ].votes );

		// After the swing, the gauge and counts are set from the stored data. Winners return to
		// white and losers to gray, and the face icon's tint is restored too.
		for ( var i = 0; i < m_StagingViewDataList.Count; ++i ) {
			// 投票数をセットし、
			m_CharacterInfos[ i ].LabelVotes.text = string.Format( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.VOTE_LIST_ITEM_NUM ), m_StagingViewDataList[ i ].votes.ToString( "#,0" ) );

			// グレーアウト状態も戻す
			m_WidgetColors[ i ] = ( m_StagingViewDataList[ i ].isWin ) ? Color.white : Color.gray;
			// Same immediate use of the captured i as in Refresh.
			m_WidgetsCacheList[ i ].ForEach( ( w ) => { w.color = m_WidgetColors[ i ]; } );

			// 演出で捨てられたカード絵のエフェクト情報を戻す
			m_CharacterInfos[ i ].FaceIcon.SetCharaColor( m_WidgetColors[ i ] );
		} // for
	} // StartResultStagingCoroutine

	/// <summary>
	/// フェード演出アップデート
	/// </summary>
	/// <param name="val">演出用の、時間的なパラメータ</param>
	void OnUpdateStaging( float val ) {
		// 左側ゲージの推移をセット
		var left  = ( Mathf.Sin( Mathf.PI * val ) + 2.0f ) / 4.0f;
		// 右側ゲージの推移をセット
		var right = ( -Mathf.Sin( Mathf.PI * val ) + 2.0f ) / 4.0f;

		// left = (sin(πv)+2)/4 stays within 0.25 to 0.75, and right is 1 - left, so the pair
		// always sums to 10000. For example, v = 0.5 gives 7500 and 2500.
		m_Guage.Show( Mathf.RoundToInt( left * 10000.0f ), Mathf.RoundToInt( right * 10000.0f ) );
	} // OnUpdateStaging

	/// <summary>
	/// データを非同期で読み込みます
	/// </summary>
	/// <param name="data">読み込むデータ</param>
	/// <param name="onLoadEnd">読み込みが終了したとき</param>
	void LoadTexturesAsync( List< ViewData > data, System.Action onLoadEnd ) {
		// すでにロードが完了または要求済みなら、一旦破棄する
		if ( m_IsLoaded || m_LoadPaths.Count > 0 ){
			// UnLoad also sets m_IsUnloaded, which is cleared again below for this request.
			UnLoad();
		}

		// カード絵データのロード要求
		for ( int i = 0; i < data.Count; ++i ) {
			// Paths are added in data order, which ties each result back to its slot.
			m_LoadPaths.Add( data[ i ].card.GetImagePath( CardModel.Param.ImageKind.Icon ) );
		} // for i

		// アセットが読み込まれるまで、ローディング状態にする
		for ( var i = 0; i < m_CharacterInfos.Length; ++i ) {
			// Hides the icons in every slot, including slots beyond data.Count, until the assets
			// arrive.
			m_CharacterInfos[ i ].FaceIcon.gameObject.SetActive( false );
		}

		// Cleared after any UnLoad, so this request's callback is accepted unless another UnLoad
		// happens before it arrives.
		m_IsUnloaded = false;

		// 読み込む
		Singleton< ResourceManager >.I.LoadAsyncRequest( m_LoadPaths, this, ( assets ) => {
			// 画像データ取得時に通信エラーが起きていたら
			if ( assets.Error != App.Network.Error.None ) {
				// 再度試すかどうかの確認ダイアログを表示し
				Singleton< UIManager >.I.CommonUI.OpenDialog( Dialog.Type.YesNo, assets.Error,
					( sel ) => {
						// はいなら、再度読み込む
						if ( sel == Dialog.Result.Yes ) {
							// A retry calls this method again. m_LoadPaths is still filled, so the
							// old request is unloaded and the paths are added afresh.
							LoadTexturesAsync( data, onLoadEnd );
						} else { // いいえなら、FatalReloadへ進む
							SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
						} // if - else
					}
				); // Setup
				// Returning here skips onLoadEnd, so the owner keeps waiting until a retry
				// succeeds.
				return;
			} // 通信エラー onError

			// 途中で読み込みを破棄していたら、何もせず終了する
			if ( m_IsUnloaded ) return;

			// 読み込み済みフラグを立てる
			m_IsLoaded = true;

			// 表示情報に反映
			for ( var i = 0; i < m_LoadPaths.Count; ++i ) {
				// 指定した名前のデータが読み込まれていなければ飛ばす
				if ( !assets.results.ContainsKey( m_LoadPaths[ i ] ) ) continue;

				// テクスチャを取得し
				var texture = assets.results[ m_LoadPaths[ i ] ].asset as Texture2D;
				// セットアップする
				m_CharacterInfos[ i ].FaceIcon.Setup( texture, null );
				// 特に進化はしない
				m_CharacterInfos[ i ].FaceIcon.SetEvol( 0 );
				// Uses the tint from the latest refresh, so losers load gray. Slots whose path is
				// missing from the results were skipped and stay hidden, and onLoadEnd still
				// fires.
				m_CharacterInfos[ i ].FaceIcon.SetCharaColor( m_WidgetColors[ i ] );
				// ローディング画面を消し
				m_CharacterInfos[ i ].FaceIcon.gameObject.SetActive( true );
			} // for i

			// 終了時のコールバック
			Util.SafeInvoke( onLoadEnd );
        }, 
        true, false, true );

    } // LoadTexturesAsync

    /// <summary>
    /// データの読み込みを中止し、破棄します
    /// </summary>
    void UnLoad() {
		// Set before unloading so a callback still in flight is ignored. Unload is skipped when
		// the ResourceManager singleton is not valid.
		m_IsUnloaded = true;
		// データを破棄
		if( Singleton< ResourceManager >.IsValid() )
			Singleton< ResourceManager >.I.Unload( m_LoadPaths, this );
		// Emptied so the next LoadTexturesAsync starts a fresh path list.
		m_LoadPaths.Clear();
	} // UnLoad

	/// <summary>
	/// 破棄します
	/// </summary>
	void OnDestroy() {
		// Coroutines stop first so no callback touches the icons while their textures are reset
		// and released.
		StopAllCoroutines();
		for(int i = 0; i < m_CharacterInfos.Length; ++i){
			m_CharacterInfos[ i ].FaceIcon.ResetCharaTexture();
		}
		UnLoad();
	} // OnDestroy

	/// <summary>
	/// アイテムが選択されたとき
	/// </summary>
	/// <param name="button">選択されたボタンオブジェクト</param>
	void OnButton( GameObject button ) {
        // Does nothing until SetButtonDelegate has stored a callback.
        if( m_OnButtonItem != null){
            m_OnButtonItem();   
        }
	} // OnButton

	/// <summary>
	/// キャラクタ情報
	/// </summary>
	[System.Serializable]
	public class CharacterInfo {
		public UILabel LabelName;
		public UILabel LabelVotes;
		public UI_FaceIcon FaceIcon;
		/// <summary>
		/// Every UIWidget under this root, inactive ones included, is cached by Setup and tinted on
		/// gray-out.
		/// </summary>
		public GameObject ComponentRoot;
	} // CharacterInfo

	#endregion
} // UI_VoteMatchUpListItem
