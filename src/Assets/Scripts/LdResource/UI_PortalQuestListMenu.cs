/*
 * Builds a scrolling list of one mission's quests and drives what happens when one is tapped. Open
 * clears old rows and sets the title. It creates one prefab per matching quest, switches the
 * layout for auto matching, and plays an entry animation through the portal's m_LocationInfo
 * unless bAnim was cleared. Tapping a quest animates the list out and passes the quest to the
 * portal. Tapping a new talk item reports the read to the server, waits for a result, refetches
 * quest data and waits for the reward window. It then changes place without the entry animation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using App;
using App.Network;

/// <summary>
/// ポータルクエストリスト
/// </summary>
public class UI_PortalQuestListMenu : MonoBehaviour
{
	/// <summary>
	/// クエストアイテムの基本高さ
	/// </summary>
	[SerializeField] private float itemBaseHeight;

	/// <summary>
	/// クエストアイテムのルートコンポーネント
	/// </summary>
	[SerializeField] private GameObject itemRoot;

	/// <summary>
	/// メニューのタイトルラベル
	/// </summary>
	[SerializeField] private UILabel titleLabel;

	/// <summary>
	/// 自動マッチングボタン
	/// </summary>
	[SerializeField] private GameObject RandomMatchingButton;

	/// <summary>
	/// スクロールのコライダーOBJ
	/// </summary>
	[SerializeField] private GameObject ScrollCollider;

	/// <summary>
	/// ※暫定※スクロールのコライダーOBJ（縮小タイプ）
	/// </summary>
	[SerializeField] private GameObject ScrollColliderMini;

	/// <summary>
	/// クエストアイテムリスト
	/// </summary>
	private List<GameObject> itemList = new List<GameObject>();

	/// <summary>
	/// アニメーション実行
	/// </summary>
	private bool bAnim = true;

	// 並べる間隔
	private int merginY = 165;
	/// <summary>
	/// merginY (165) is the default vertical step between rows. merginY2 (18) is padding added to a
	/// quest row's own height.
	/// </summary>
	private int merginY2 = 18;

	/// <summary>
	/// 親
	/// </summary>
	public GameObject Owner { get; set; }
	/// <summary>
	/// Portal must be set before Open, since building rows, tap handlers and animations all read
	/// it.
	/// </summary>
	public UI_Portal_Old Portal { get; set; }

	/// <summary>
	/// 開く
	/// </summary>
	public void Open( CoopQuestModel.Mission mission )
	{
		// Existing rows are destroyed first, so reopening does not stack duplicates.
		Close();

		titleLabel.text = mission.name;

		CreateListItem( mission );

		// 自動マッチング可能状態の場合
		if ( Singleton<CoopManager>.I.isAutoMatchingOpen )
		{
			RandomMatchingButton.SetActive( true );
		}
		else
		{
			RandomMatchingButton.SetActive( false );
		}

		// アニメーション実行時
		if ( this.bAnim )
		{
			// The animation receives a copy of itemList and clears only that copy when finished,
			// leaving itemList intact for later taps.
			this.Portal.m_LocationInfo.m_ListItems = this.itemList.ToList();
			this.Portal.m_LocationInfo.AnimateFromBackWard(
				() =>
				{
					this.Portal.m_LocationInfo.m_ListItems.Clear();
				});
		}
		else
		{
			// A false bAnim skips the entry animation once and is reset here. RequestTalkRoutine
			// clears it just before changing place.
			this.bAnim = true;
		}
	}

	/// <summary>
	/// 閉じる
	/// </summary>
	public void Close()
	{
		DestroyListItem();
	}

	void OnDestroy()
	{
		// 念のためここでも削除しておく
		Close();
	}

	/// <summary>
	/// Hiding the menu restores the animation, so a pending skip does not carry over to a later
	/// open.
	/// </summary>
	void OnDisable()
	{
		this.bAnim = true;
	}

	private void Update()
	{
		// Every frame forces the portal panel to update, mark itself dirty and redraw.
		if ( ( this.Portal != null ) && ( this.Portal.PortalPanel != null ) )
		{
			this.Portal.PortalPanel.Update();
			this.Portal.PortalPanel.SetDirty();
			this.Portal.PortalPanel.Refresh();
		}
	}

	/// <summary>
	/// クエストリストアイテム生成
	/// </summary>
	/// <param name="mission">Mission.</param>
	private void CreateListItem( CoopQuestModel.Mission mission )
	{
		// Keeps quests whose listId equals the mission's locationId. A SelectDifficult of 0 then
		// keeps all of them; any other value keeps only that difficulty.
		List<CoopQuestModel.Quest> quests = this.Portal.CoopQuest.coopQuests.FindAll( o => o.listId == mission.locationId );

		// 難易度でのソートと絞込み
		var list = ( this.Portal.SelectDifficult == 0 ) ? quests : quests.Where( q => q.difficulty == this.Portal.SelectDifficult );

		// 位置計算
		float temppos = itemBaseHeight;
		// The step starts at 165 and only grows: a row of height 170 gives 170+18=188 > 165. From
		// then on every later row, including talk rows, moves down 188 even if it is short. Each
		// row is placed at temppos before the step is subtracted, so with base 0 the rows sit at
		// 0, -188 and so on.
		int itemMerginY = merginY;

		// クエストリスト
		foreach ( var item in list )
		{
			// プレファブ名取得
			string path = "UI/Prefabs/UI_QuestListItem";
			// Talk events use a different prefab and are wired to OnClickTalkItem instead of the
			// quest flow.
			if ( this.IsTalkEvent( item ) )
			{
				path = "UI/Prefabs/UI_QuestListTalkItem";
			}

			// プレファブ生成
			GameObject prefab = Instantiate( Resources.Load( path ) ) as GameObject;
			// After reparenting, the local position and scale are reset so the row sits at temppos
			// in itemRoot's space at normal size.
			prefab.transform.parent = itemRoot.transform;
			prefab.transform.localPosition = Vector3.up * temppos;
			prefab.transform.localScale = Vector3.one;

			if ( this.IsTalkEvent( item ) )
			{
				UI_QuestListTalkItem talkItem = prefab.GetComponent<UI_QuestListTalkItem>();
				talkItem.Open( item, ( id, talkName ) =>
				{
					this.OnClickTalkItem( id, talkName );
				} );
				this.itemList.Add( prefab );
			}
			else
			{
				// クエストアイテム初期化
				UI_QuestListItem questItem = prefab.GetComponent<UI_QuestListItem>();

				// キャンペーンアイコン設定
				if ( this.Portal.CoopQuest.campaignIconNames != null )
				{
					for ( int j = 0 ; j < this.Portal.CoopQuest.coopEventLists.Count ; ++j )
					{
						// A campaign icon is set only when coopEventLists is non-empty and
						// campaignIconId indexes into campaignIconNames; otherwise the row keeps
						// no campaign icon.
						if ( item.campaignIconId >= 0 && item.campaignIconId < this.Portal.CoopQuest.campaignIconNames.Count )
						{
							questItem.SetCampaignIconName( this.Portal.CoopQuest.campaignIconNames[ item.campaignIconId ] );
						}
					}
				}

				// On tap, the quest is stored globally and an invisible frontal collider blocks
				// input while the list animates out. The portal only moves on to OnSelectCoopQuest
				// once the animation completes.
				questItem.Open( item, delegate ( UI_QuestListItem _item  )
				{
					this.Portal.questDeckButton.enabled = false;
					this.Portal.select2DeckButton.enabled = true;

					// クエストデータ
					Singleton<GlobalDataManager>.I.m_CurrentQuest = _item.m_Quest;
					Singleton<GlobalDataManager>.I.SetQuestSpTipsGroups();
					Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
					Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = false;

					// アニメーションさせる
					this.Portal.m_LocationInfo.m_ListItems = this.itemList.ToList();
					this.Portal.m_LocationInfo.AnimateToForward( () =>
					{
						this.Portal.m_LocationInfo.m_ListItems.Clear();

						// 次へ
						this.Portal.OnSelectCoopQuest( _item.m_CoopQuest );
						// Input is released only after the portal has switched to the selected
						// quest.
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = false;
					} );
				}, true );

				// クエストアイテムリスト
				this.itemList.Add( prefab );

				// 文字数による高さ変更判定
				int itemHeight = questItem.GetHeight() + merginY2;
				// Only quest rows can enlarge the step, and only when their height plus padding
				// exceeds 165.
				if ( itemHeight > merginY )
				{
					itemMerginY = itemHeight;
				}
			}

			// 位置を移動
			temppos -= itemMerginY;
		}

		// トップに戻す
		Util.ClearPanelScroll( itemRoot.GetComponent<UIPanel>(), Vector3.zero  );

		{
			// 自動マッチング可能状態の場合
			if ( Singleton<CoopManager>.I.isAutoMatchingOpen )
			{
				// With auto matching open, the clip region is 600 high and the mini scroll
				// collider is used, leaving room for the random match button. Otherwise the region
				// is 780 high and the full collider is sized to 960x836.
				UIPanel panel = itemRoot.GetComponent<UIPanel>();
				panel.baseClipRegion = new Vector4( 0.0f, 90.0f, 960.0f, 600.0f );
				// Requires a child named "Collider Dummy Item" under itemRoot; FindChild returns
				// null without it.
				itemRoot.transform.FindChild( "Collider Dummy Item" ).transform.localPosition = new Vector2( 0.0f, 88.0f );
				ScrollCollider.SetActive( false );
				ScrollColliderMini.SetActive( true );
			}
			else
			{
				UIPanel panel = itemRoot.GetComponent<UIPanel>();
				panel.baseClipRegion = new Vector4( 0.0f, 90.0f, 960.0f, 780.0f );
				itemRoot.transform.FindChild( "Collider Dummy Item" ).transform.localPosition = new Vector2( 0.0f, 00.0f );
				ScrollCollider.GetComponent<BoxCollider>().size = new Vector3( 960.0f, 836.0f, 0.0f );
				ScrollCollider.SetActive( true );
				ScrollColliderMini.SetActive( false );
			}
		}
	}

	/// <summary>
	/// クエストリストアイテム削除
	/// </summary>
	private void DestroyListItem()
	{
		// アイテム破棄
		foreach( var item in itemList )
		{
			// Unity's Destroy takes effect at the end of the frame, but the list itself is emptied
			// immediately.
			Destroy( item );
		}

		// リストを初期化
		itemList.Clear();
	}

	/// <summary>
	/// Talkイベントかどうか
	/// </summary>
	/// <returns><c>true</c>, if event was talked, <c>false</c> otherwise.</returns>
	/// <param name="quest">Quest.</param>
	private bool IsTalkEvent( CoopQuestModel.Quest quest )
	{
		// A null quest counts as a normal quest.
		if ( quest == null )
		{
			return false;
		}

		// Both the IsTalk flag and a non-empty talkEventName are required; a talk quest with no
		// name gets the normal quest row.
		if ( quest.IsTalk && ! string.IsNullOrEmpty( quest.talkEventName ) )
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// トーク閲覧時にアクションを起こす
	/// </summary>
	/// <param name="item">Item.</param>
	/// <param name="talkName">Talk name.</param>
	private void OnClickTalkItem( UI_QuestListTalkItem item, string talkName )
	{
		// The server is told about a talk only when the row is marked new; talks seen before just
		// play.
		Singleton<UIManager>.I.CommonUI.OpenTalk( talkName, this.gameObject, delegate ( bool hasSkiped ) {

			if ( item.IsNew )
			{
				StartCoroutine( this.RequestTalkRoutine( item, hasSkiped ) );
			}
		} );
	}

	/// <summary>
	/// トーク閲覧をサーバへ通知
	/// </summary>
	/// <returns>The talk routine.</returns>
	/// <param name="talk">Talk.</param>
	/// <param name="hasSkiped">Has skiped.</param>
	IEnumerator RequestTalkRoutine( UI_QuestListTalkItem talk, bool hasSkiped )
	{
		// 形式作り
		CoopTalkReadModel.CoopTalkReadPostParameter post = new CoopTalkReadModel.CoopTalkReadPostParameter();
		// The read is reported by quest id.
		post.qid = talk.m_Quest.questId;

		// クローズスイッチ
		bool isRewardClose = false;
		// レスポンス完了
		bool gotResult = false;
		// 画面遷移モード
		int viewMode = 0;

		// 通信中
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = false;
		// The response callback only sets gotResult, isRewardClose and viewMode; the loops below
		// wait on those flags.
		StartCoroutine( Singleton<NetworkManager>.I.RequestCoroutine
											<CoopTalkReadModel.CoopTalkReadPostParameter,
											CoopTalkReadModel>( CoopTalkReadModel.URL, post, ( r ) =>
																			{
																				// 通信完了
																				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
																				Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = false;

																				// 確認レスポンス
																				if ( r != null && r.error == 0 )
																				{
																					// 完了成功
																					gotResult = true;

																					// nullチェック
																					if ( r.result != null )
																					{
																						// 画面遷移モード
																						viewMode = r.result.resultViewMode;

																						// タウンミッションクリアの場合
																						if ( r.result.missionStatus.hasTownMissionClear == 1 )
																						{
																							// アクセストークン更新
																							Singleton<GlobalDataManager>.I.m_Player.status.townMissionAccessToken
																								= r.result.missionStatus.townMissionAccessToken;
																							// A town mission clear copies the new token and both
																							// expiry dates into the player status, then saves
																							// the token to file.
																							Singleton<GlobalDataManager>.I.m_Player.status.townMissionClearExpire.date
																								= r.result.missionStatus.townMissionClearExpire.date;
																							Singleton<GlobalDataManager>.I.m_Player.status.townMissionNewExpire.date
																								= r.result.missionStatus.townMissionNewExpire.date;

																							// ファイル保存
																							Singleton<GlobalDataManager>.I.SaveTownMissionAccessToken();
																						}
																					}

																					// 報酬ウィンドウがある場合
																					if ( Singleton<OutGameManager>.IsValid() &&
																						Singleton<OutGameManager>.I.Menu.AreaTalkReadReward != null )
																					{
																						// SetupReward
																						if ( r.result != null )
																						{
																							// isRewardClose is set only when the reward window
																							// closes through this callback. If there is no
																							// window or no result, it is set at once.
																							Singleton<OutGameManager>.I.Menu.AreaTalkReadReward.SetupReward( r.result, () =>
																							{
																								// 画面遷移が発生
																								Singleton<OutGameManager>.I.Menu.AreaTalkReadReward.ResetDelegateFunc();
																								Singleton<OutGameManager>.I.Menu.AreaTalkReadReward.Close( false );
																								// 閉じた
																								isRewardClose = true;
																							} );
																						}
																						else
																						{
																							// 閉じた
																							isRewardClose = true;
																						}
																					}
																					else
																					{
																						// 報酬ウィンドウなし
																						isRewardClose = true;
																					}
																				}
																				else
																				{
																					// ConfirmDelegate
																					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ( r != null ) ? r.Error : App.Network.Error.None, ( ret ) =>
																					{
																						// Yes retries by starting a fresh RequestTalkRoutine
																						// with the same arguments; No sends the game to the
																						// Fatal scene.
																						if ( ret == Dialog.Result.Yes )
																						{
																							StartCoroutine( RequestTalkRoutine( talk, hasSkiped ) );
																						}
																						else
																						{
																							SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
																						}
																					});
																				}
																				
																			}, string.Empty ) );
		
		// 完了まで待機
		while ( gotResult != true )
		{
			// Polls once per frame until a successful response arrives.
			yield return 0;
		}

		// クエストリスト再取得
		yield return this.StartCoroutine( this.Portal.RequestQuestData( talk, hasSkiped ) );

		// 報酬ウィンドウクローズまで待機
		while ( ! isRewardClose )
		{
			// The place change waits until the reward window has been dismissed.
			yield return 0;
		}

		// アニメーションしない
		this.bAnim = false;

		// レスポンスを元に遷移
		this.Portal.ChangePlaceByMission( viewMode );
	}
}
