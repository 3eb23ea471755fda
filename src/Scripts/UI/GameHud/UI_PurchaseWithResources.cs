/*
 * Shows the dialog for buying a jukebox track with material items. Open starts a coroutine that
 * locks the buttons, clears the grid and loads the item images. It then builds one row per counted
 * cost item from the player's stock and shows either the enabled or the disabled purchase button.
 * OnPurchase sends the buy request for the stored m_MusicInfo; on success the player's data is
 * replaced from the response. Dismissing the confirmation dialog unlocks the track in the music
 * list and closes. Close notifies the music list, unloads the images and hides this object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// <see cref="UI_PurchaseWithResources">資材を消費して購入のスクリプトです。</see>
/// </summary>
public class UI_PurchaseWithResources : MonoBehaviour {
	/// <summary>楽曲 リスト制御のスクリプトを指定します。</summary>
	[SerializeField] private MusicList m_MusicList;
	/// <summary>資材が有効な場合のプレハブを指定します。</summary>
	[SerializeField] private GameObject m_ResourceItemPrefab;
	/// <summary>タイトルを指定します。</summary>
	[SerializeField] private UILabel m_Title;
	/// <summary>「○○を購入しますか？」テキストを指定します。</summary>
	[SerializeField] private UILabel m_MusicTitle;
	/// <summary>「購入する」ボタンを指定します。</summary>
	[SerializeField] private UIButton m_ButtonPurchase;
	/// <summary>「購入する」ボタン（利用不可の時）を指定します。</summary>
	[SerializeField] private UIButton m_ButtonPurchaseDisable;
	/// <summary>「戻る」ボタンを指定します。</summary>
	[SerializeField] private UIButton m_ButotnCancel;
	/// <summary>使用するアイテムのグリッドを指定します。</summary>
	[SerializeField] private UIGrid m_Grid;

	/// <summary>
	/// 楽曲情報を保持します。
	/// </summary>
	private JukeBoxMusicListModel.Music m_MusicInfo;

	/// <summary>
	/// 開きます。
	/// </summary>
	/// <param name="musicInfo">楽曲情報.</param>
	public void Open( JukeBoxMusicListModel.Music musicInfo ) {
		StartCoroutine( Open_Imp( musicInfo ) );
	}

	/// <summary>
	/// 初期化を行います。
	/// </summary>
	/// <returns>コルーチン.</returns>
	/// <param name="musicInfo">楽曲情報.</param>
	IEnumerator Open_Imp( JukeBoxMusicListModel.Music musicInfo) {
		// All three buttons are disabled while rows are built, so neither purchase nor return can
		// act on a half-filled screen; the disabled purchase button is the visible one meanwhile.
		m_ButtonPurchase.gameObject.SetActive( false );
		m_ButtonPurchaseDisable.gameObject.SetActive( true );
		m_ButtonPurchase.enabled = false;
		m_ButtonPurchaseDisable.enabled = false;
		m_ButotnCancel.enabled = false;

		// 子オブジェクトを削除
		for(var i = 0; i < m_Grid.transform.childCount; ++ i)
		{
			// Rows from an earlier opening are removed; Destroy takes effect at the end of the
			// frame, so child indexes stay valid during this loop.
			Destroy(m_Grid.transform.GetChild(i).gameObject);
		}

		// タイトル
		m_Title.text = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.JUKEBOX_MUSIC_BUY_TITLE );

		// 現在の楽曲情報を保持
		m_MusicInfo = musicInfo;

		// Without cost information only the title is set, and all three buttons stay disabled.
		if( musicInfo.cost != null ) {
			JukeBoxMusicListModel.Music.Cost costInfo = musicInfo.cost;

			// ○○を購入しますか？
			m_MusicTitle.text = string.Format( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.JUKEBOX_MUSIC_BUY_QUESTION ), musicInfo.name );

			// 必要な資材アイテムの数をカウント（0は無効な品物）
			int costItemNum = 0;
			// Counts entries with a positive iId; for ids 5, 8, 0 the count is 2.
			for (var costItemIndex = 0; costItemIndex < costInfo.itemList.Count; costItemIndex++) {
				if (costInfo.itemList[costItemIndex].iId > 0) {
					costItemNum++;
				}
			}

			// 必要な資材アイテムの画像を読み込む
			var imagePathList = new List<string>();
			// Uses the first costItemNum entries of the list; with ids 5, 8, 0 that is entries 0
			// and 1.
			for (var costItemIndex = 0; costItemIndex < costItemNum; costItemIndex++) {
				imagePathList.Add(ItemModel.GetImagePath(costInfo.itemList[costItemIndex].iId));
			}
			// All images are loaded under this owner before rows are built, so each row's Setup
			// can fetch its texture with a plain Load.
			yield return StartCoroutine(
				Singleton<ResourceManager>.I
				.LoadAsync (
					imagePathList
					, this			
					, null
				)
			);
			
			// Stays true only if every shown item has at least the required number in stock.
			bool isPurchasable = true;
			Vector3 pos = Vector3.zero;

			// 必要資材アイテムを生成
			for (var costItemIndex = 0; costItemIndex < costItemNum; costItemIndex++) {
				JukeBoxMusicListModel.Music.Cost.CostItem costItemInfo = costInfo.itemList[costItemIndex];

				GameObject go = Instantiate(m_ResourceItemPrefab) as GameObject;
				go.transform.SetParent(m_Grid.transform);
				go.transform.localScale = Vector3.one;
				go.transform.localPosition = Vector3.zero;
				go.transform.localRotation = Quaternion.identity;
				go.SetActive(true);

				// 資材アイテムパーツを取得
				UI_PurchaseWithResourcesItem item = go.GetComponent<UI_PurchaseWithResourcesItem> ();
	
				// 現在の在庫数を取得
				ItemModel.Param stockItem = Singleton<GlobalDataManager>.I.m_Player.stockItems.Find(o => o.iId == costItemInfo.iId);
				// An item absent from the stock list counts as 0 held.
				int stockItemNum = 0;
				if (stockItem != null) {
					stockItemNum = stockItem.num;
				}

				// 購入可能かどうかチェック
				if (costItemInfo.num > stockItemNum) {
					isPurchasable = false;
				}

				// 資材アイテムパーツ更新
				item.Setup (costInfo.itemList [costItemIndex], stockItemNum );


				// 位置調整（アイテム2つの時、中央よりにする）
				if (costItemIndex > 0) {
					// Each item after the first moves the grid left by half a cell; with two items
					// and a cell width of 100, pos.x ends at -50, centring the pair.
					pos.x -= m_Grid.cellWidth / 2f;
				}
			}

			// Reposition lays out the new children before the offset in pos is applied to the grid
			// itself.
			m_Grid.Reposition ();
			m_Grid.transform.localPosition = pos;

			// 購入ボタン更新
			m_ButtonPurchase.gameObject.SetActive( isPurchasable );
			m_ButtonPurchaseDisable.gameObject.SetActive( ! isPurchasable );
			// All buttons are enabled again, but only the purchase button matching isPurchasable
			// is visible.
			m_ButtonPurchase.enabled = true;
			m_ButtonPurchaseDisable.enabled = true;
			m_ButotnCancel.enabled = true;
			yield return 0;
		}
	}

	/// <summary>
	/// 「購入する」ボタン（利用不可の時）押下時の処理を行います。
	/// </summary>
	public void OnPurchaseDisable(){
		// ダイアログの表示
		// 交換に必要な資材が足りません。
		Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.JUKEBOX_ITEM_SHORT ), null );
	}

	/// <summary>
	/// 購入リクエストを送信します。
	/// </summary>
	public void OnPurchase() {
		RequestPurchase();
	}

	/// <summary>
	/// リクエストを行います。 
	/// </summary>
	private void RequestPurchase() {

		JukeBoxBuyMusicModel.SendParam sendParam = new JukeBoxBuyMusicModel.SendParam();
		sendParam.musicId = m_MusicInfo.musicId;
		// Blocks input until the response arrives; the callback lowers it first.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<JukeBoxBuyMusicModel.SendParam, JukeBoxBuyMusicModel>(
			"ajax/jukebox/buymusic",
			sendParam,
			delegate(JukeBoxBuyMusicModel ret) {
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				switch( ret.Error ) {
				// Success replaces the player's status and item list with the server's, updates
				// the advanced job items, refreshes the top menu and plays the preloaded purchase
				// SE.
				case App.Network.Error.None:
					// ステータスを更新
					Singleton<GlobalDataManager>.I.m_Player.status = ret.result.userStatus;

					// アイテムリストを更新
					Singleton<GlobalDataManager>.I.m_Player.stockItems = ret.result.itemList;

					// 昇進用アイテムも更新する
					Singleton<GlobalDataManager>.I.m_Player.SetAdvancedJobItem( ret.result.advancedJobItem );

					// トップメニューを更新
					Singleton<OutGameManager>.I.Menu.RefreshTopMenu();

					// SE
					// 音楽ライブラリを拡張する音
					Singleton<SoundManager>.I.PlaySplitSE( "dl_jukebox_buy" );

					// ダイアログの表示
					string dialogMessage = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.JUKEBOX_MUSIC_BAY_OPEN), m_MusicInfo.name);
					// The track is unlocked in the music list and the screen closed only after the
					// player dismisses this dialog.
					Singleton<UIManager>.I.CommonUI.OpenDialog(
						Dialog.Type.OK,
						dialogMessage,
						delegate(Dialog.Result ret1) {
							// ミュージックリストのボタンを有効化
							m_MusicList.BuyMusic(m_MusicInfo);
							// 終了
							Close();
						}
					);
					break;
				default:
					// Any error offers a retry, which sends the same request for m_MusicInfo
					// again; No changes to the Fatal out-game scene.
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, delegate(Dialog.Result s) {
						if( s == Dialog.Result.Yes ) {
							RequestPurchase();
						} else {
							SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
						}
					} );
					break;
				}
			},
			string.Empty
		);
	}

	/// <summary>
	/// 「戻る」ボタン押下時の処理を行います。
	/// </summary>
	public void OnReturn () {
		Close ();
	}

	/// <summary>
	/// 閉じる
	/// </summary>
	void Close() {
		// The music list is notified first, then resources loaded with this owner are released and
		// the object is hidden.
		m_MusicList.PurchaseClose();
		// 購入UIの閉じる
		Singleton<ResourceManager>.I.Unload( this );
		gameObject.SetActive( false );
	}
}
