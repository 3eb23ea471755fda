/*
 * Runs the area screen's chain of pop-ups and effects, and rebuilds its location icons. Most show
 * methods take an onComplete continuation and call it when their dialog closes or when there is
 * nothing to show, so callers can run them one after another. Flags kept in save data or
 * PlayerPrefs (last news id, last recommended version, spawn and tutorial keys) make many displays
 * one-time only. The mutual follow flow sends the same request twice: first as a dry run that only
 * asks for confirmation, then for real. AreaLocationEventUpdate rebuilds m_AreaLocations and fills
 * m_MapInfo.m_Events with the appear and special effects to play.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public partial class UI_Area : UIController
{
	/// <summary>
	/// 相互フォロー情報取得
	/// </summary>
	/// <param name="followCode">フォロー毎の識別コード.</param>
	private void RequestInfoMutualFollow( string followCode ,Action<bool> onComplete)
	{
		// The onComplete bool is true only when the server reports no error and the player answers
		// Yes; every listed follow error reports false after an OK dialog.
		MutualFollowModel.Request req = new MutualFollowModel.Request();
		req.targetCode = followCode;
		req.dryRun = 1;				//DryRun実行

		Singleton<NetworkManager>.I.Request<MutualFollowModel.Request, MutualFollowModel>(
			MutualFollowModel.Request.path,
			req,
			(MutualFollowModel ret) => {
				// Known follow errors get an OK dialog. NONE gets a Yes/No confirmation that names
				// the target user. Any other error offers a retry or a move to the Fatal scene.
				switch(ret.Error)
				{
				case App.Network.Error.ERR_FRIEND_FOLLOW_ME:
				case App.Network.Error.ERR_FRIEND_MUTUAL_FOLLOW_MAX:
				case App.Network.Error.ERR_FRIEND_MUTUAL_FOLLOWER_MAX:
				case App.Network.Error.ERR_FRIEND_MUTUAL_FOLLOW_MAX_FOR_TARGET:
				case App.Network.Error.ERR_FRIEND_MUTUAL_FOLLOWER_MAX_FOR_TARGET:
				case App.Network.Error.ERR_FRIEND_FOLLOW_ALREADY:
				case App.Network.Error.ERR_FRIEND_MUTUAL_FOLLOW_LOCK:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, (sel) => {
						if( onComplete != null )
						{
							onComplete(false);

						}
					});
					break;
				case App.Network.Error.NONE:
					{
						string message = string.Format( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.MUTUALFOLLOW_CONFIRM),ret.result.targetUserName);

						// 確認ダイアログ表示
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message, (sel) => {
							if( onComplete != null )
							{
								onComplete(Dialog.Result.Yes == sel);
							}
						},false);
					}

					break;
				default:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) => {
						if( sel == Dialog.Result.Yes ){
							// The retry repeats the whole dry run with the same arguments, so
							// onComplete is still called once, from whichever attempt finally
							// ends.
							this.RequestInfoMutualFollow(followCode,onComplete);
						}
						else{
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
					break;
				}
			},
			string.Empty
		);
	}
	/// <summary>
	/// 相互フォロー
	/// </summary>
	/// <param name="followCode">フォロー毎の識別コード.</param>
	private void RequestMutualFollow( string followCode ,Action onComplete )
	{
		MutualFollowModel.Request req = new MutualFollowModel.Request();
		req.targetCode = followCode;
		// dryRun 0 makes the request take effect, unlike the confirmation request above.
		req.dryRun = 0;

		Singleton<NetworkManager>.I.Request<MutualFollowModel.Request, MutualFollowModel>(
			MutualFollowModel.Request.path,
			req,
			(MutualFollowModel ret) => {
				// Here ERR_FRIEND_FOLLOW_ME completes without any dialog.
				// ERR_FRIEND_MUTUAL_FOLLOW_LOCK is not listed, so it falls to the retry branch.
				// onComplete takes no argument, so the caller cannot tell success from a handled
				// error.
				switch(ret.Error)
				{
				case App.Network.Error.ERR_FRIEND_FOLLOW_ME:
					if( onComplete != null ){
						onComplete();
						}
					break;
				case App.Network.Error.ERR_FRIEND_MUTUAL_FOLLOW_MAX:
				case App.Network.Error.ERR_FRIEND_MUTUAL_FOLLOWER_MAX:
				case App.Network.Error.ERR_FRIEND_MUTUAL_FOLLOW_MAX_FOR_TARGET:
				case App.Network.Error.ERR_FRIEND_MUTUAL_FOLLOWER_MAX_FOR_TARGET:
				case App.Network.Error.ERR_FRIEND_FOLLOW_ALREADY:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, (sel) => {
						if( onComplete != null ){
							onComplete();
						}
						}
					);
					break;
				case App.Network.Error.NONE:
					{
						string info = string.Format( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.MUTUALFOLLOW_COMPLETE),ret.result.targetUserName);
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, info, (sel) => {
							if( onComplete != null )
							{
								onComplete();
							}
						},false);
					}
					break;
				default:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) => {
						if( sel == Dialog.Result.Yes ){
							this.RequestMutualFollow(followCode, onComplete);
						}
						else{
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
					break;
				}
			},
			string.Empty
		);
	}

	/// <summary>
	/// コミック演出ガイダンスを表示
	/// </summary>
	private void ShowComicGuidanceDialog(Action onComplete)
	{
		// The flag makes the guidance one-shot: it is cleared once the prefab is opened, so later
		// calls only invoke onComplete. The dialog itself calls onComplete when it closes.
		if (isOpenComicGuidanceDialog) {
			GameObject dialogObject = Instantiate(Resources.Load("UI/Prefabs/UI_TutorialComicGuidance")) as GameObject;
			dialogObject.transform.SetParentAndReset(Singleton<UIManager>.I.SystemGUIParent.transform);
			UI_ComicGuidanceDialog dialog = dialogObject.GetComponent<UI_ComicGuidanceDialog>();
			dialog.Open(onComplete);
			isOpenComicGuidanceDialog = false;
		} else {
			Util.SafeInvoke(onComplete);
		}
	}

	/// <summary>
	/// お知らせを表示できるかどうか取得する
	/// </summary>
	/// <returns>お知らせを表示できるかどうか</returns>
	private bool IsShowNotification()
	{
		if( Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial() ){
			return false;
		}

		// An id of 0 means there is no news. An id equal to the saved lastNewsId has already been
		// shown.
		if( Singleton<GlobalDataManager>.I.m_CommonSaveData.read.lastNewsId == m_NewsId ||
			m_NewsId == 0 ){
			return false;
		}

		// With no daily bonus data the noNewsFlag check is skipped, so news can still show.
		if( m_DailyBonus != null && m_DailyBonus.noNewsFlag ){
			return false;
		}

		return true;
	}

	/// <summary>
	/// お知らせを表示する
	/// </summary>
	private void ShowNotification(Action onComplete)
	{
		// Compensation info follows whether or not the news opens, so the chain always moves on.
		Action nextProc = () => {
			ShowCompensationInfo( onComplete );
		};
	
		if( IsShowNotification() == false ){
			nextProc();
			return;
		}

		Singleton<NotificationManager>.I.SetupNotification( m_NewsId );
		Singleton<NotificationManager>.I.Open( GlobalDataManager.NotificationUrl_News, (string msg) => {
			// The id is saved only after the notification reports back, which makes
			// IsShowNotification return false for this id from then on.
			Singleton<GlobalDataManager>.I.m_CommonSaveData.read.lastNewsId = m_NewsId;

			nextProc();
		});
	}

	/// <summary>
	/// ログインボーナス表示していたらお知らせ表示する
	/// </summary>
	private void ShowNotificationAfterDailyBonus(Action onComplete)
	{
		// Runs after the news and compensation chain, then syncs the present count from the daily
		// bonus into player status so the refreshed top menu shows it.
		ShowNotification(() => {
			// デイリーボーナスのロケーション削除
			OpenDailyBonusObstacle();

			Singleton<GlobalDataManager>.I.m_Player.status.presentNum = m_DailyBonus.presentNum;
			Singleton<OutGameManager>.I.Menu.RefreshTopMenu();

			Util.SafeInvoke( onComplete );
		});
	}

	/// <summary>
	/// 端末スペック推奨度合い判別 
	/// </summary>
	/// <param name="onComplete">On complete.</param>
	private void ShowRecommendGraphicsSetting(Action onComplete)
	{
		// The flag is set after either answer, so the recommendation dialog appears at most once
		// per save.
		if( Singleton<GlobalDataManager>.I.m_CommonSaveData.isGraphicsRecommended){
			onComplete();
			return;
		}

		Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo,Singleton<MessageManager>.I.GetMessage( Message.Common_msg.RECOMMEND_SETTING ),(sel)=>{
			// 推奨設定を適用する
			if( sel == Dialog.Result.Yes ){
				Singleton<GraphicsManager>.I.RecommendSetting();
			}

			Singleton<GlobalDataManager>.I.m_CommonSaveData.isGraphicsRecommended = true;
			onComplete();
		},false);
	}

	/// <summary>
	/// アップデートを促すダイアログを表示できるかどうか
	/// </summary>
	private bool IsShowRecommendUpdateVersion()
	{
		// チュートリアル中は表示しない
		if (GlobalDataManager.I.m_Tutorial.IsTutorial()) {
			return false;
		}

		// 推奨バージョンが設定されていない
		if( string.IsNullOrEmpty(m_RecommendUpdateVersionName)){
			return false;
		}

		// 現在のバージョンが推奨バージョンと同じであればダイアログ表示しない
		if( m_RecommendUpdateVersionName == NetworkNative.getNativeVersionName() ){
			return false;
		}

		// すでにアップデートを促すダイアログを表示したことのあるバージョンかどうか
		if( m_RecommendUpdateVersionName == GlobalDataManager.I.m_CommonSaveData.read.lastRecommendUpdateVersionName ){
			return false;
		}

		// Example: recommended "2.1.0", native "2.0.0", saved "" gives true; once the dialog saves
		// "2.1.0", the same call gives false.
		return true;
	}

	/// <summary>
	/// アップデートを促すダイアログを表示する
	/// </summary>
	private void ShowRecommendUpdateVersion( Action onComplete )
	{
		// 次処理に移動する
		Action nextProc = () => {
			Util.SafeInvoke(onComplete);
		};

		// ダイアログ表示の必要がなければ次処理に移動する
		if( IsShowRecommendUpdateVersion() == false ){
			nextProc();
			return;
		}

		// ダイアログを表示する
		Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.SYS_RECOMEND_VERSION_UP ), (sel) => {
			// ストアを起動する
			if( sel == Dialog.Result.Yes ) {
				Native.launchMyselfMarket();
			}
			
			// ダイアログを表示したバージョンを保存
			GlobalDataManager.I.m_CommonSaveData.read.lastRecommendUpdateVersionName = m_RecommendUpdateVersionName;

			nextProc();
		}, false);
	}

	/// <summary>
	/// 決済情報入力誘導ダイアログの表示
	/// </summary>
	/// <param name="onComplete"></param>
	private void ShowRecommendAdvancedRegister(Action onComplete)
	{
		// onComplete is called on every path. The dialog appears only with daily bonus data, a
		// roulette reward, no tutorial, IsAdvanced false, a birthday set and the one-time flag
		// still true.
		if( m_DailyBonus != null){	// ログインボーナス初期化中に表示する
			if( m_DailyBonus.rouletteReward != null ){	// ルーレット設定されている場合で
				if (Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial() == false) { // チュートリアル中ではない
					if (Singleton<GlobalDataManager>.I.m_Player.info.IsAdvanced == false) {	// 会員データダウンロードが出来ている
						if (string.IsNullOrEmpty(Singleton<GlobalDataManager>.I.m_Player.info.birthday) == false) {
							if (m_IsCheckRecommendRegistOnetime) {
								GameObject rouletteDialogObject = Instantiate(Resources.Load("UI/Prefabs/UI_AdvancedRecommend")) as GameObject;
								rouletteDialogObject.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform;
								rouletteDialogObject.transform.localScale = Vector3.one;
								rouletteDialogObject.transform.position = Vector3.zero;
								m_AdcancedRecommend = rouletteDialogObject.GetComponent<UI_AdvancedRecommend>();
								m_AdcancedRecommend.Open(() =>
								{
									// The dialog object and its field are released before
									// onComplete runs. The cleared flag makes later calls skip
									// straight to onComplete.
									Destroy(m_AdcancedRecommend.gameObject);
									m_AdcancedRecommend = null;
									m_IsCheckRecommendRegistOnetime = false;      //クリアされたら出ないようにする

									if (onComplete != null) {
										onComplete();
									}
								});
							}else{
								if (onComplete != null) {
									onComplete();
								}
							}
						}else{
							if (onComplete != null) {
								onComplete();
							}
						}
					} else {
						if (onComplete != null) {
							onComplete();
						}
					}
				} else {
					if (onComplete != null) {
						onComplete();
					}
				}
			}else{
				if (onComplete != null) {
					onComplete();
				}
			}
		} else {
			if (onComplete != null) {
				onComplete();
			}
		}
	}

	/// <summary>
	/// 超高難易度解禁表示
	/// </summary>
	/// <param name="onComplete"></param>
	private void ShowOpenNightmareMode(Action onComplete)
	{

		if (Singleton<GlobalDataManager>.I.m_CommonSaveData.LastQuestDifficulty == AreaModel.Param.Difficulty.Hard) {
			//クリアしたのが高難易度の場合
			string messages = string.Empty;
			// Each message is followed by a newline, trailing one included: ["A","B"] becomes
			// "A\nB\n". An empty list leaves the string empty, so no dialog opens.
			foreach (string message in Singleton<GlobalDataManager>.I.m_nightmareModeOpenMsg) {
				messages += message;
				messages += "\n";
			}
			if (!string.IsNullOrEmpty(messages)) {
				//メッセージが存在する場合
				string str = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.AREA_NIGHTMARE_OPEN), messages);
				// A front collider with a hidden sprite blocks input behind the dialog. The
				// callback restores it and clears the list so the messages are not shown again.
				Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
				Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = false;
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, str, (sel) =>
					{
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = true;
						Singleton<GlobalDataManager>.I.m_nightmareModeOpenMsg.Clear();
						if (onComplete != null) {
							onComplete();
						}
					}, false);
			} else {
				if (onComplete != null) {
					onComplete();
				}
			}
		} else {
			if (onComplete != null) {
				onComplete();
			}
		}
	}

	/// <summary>
	/// エリアクリアに付随するトーク演出を表示する
	/// </summary>
	private void ShowAreaTalkEvent(Action onComplete)
	{
		// Reset before queueing. The indexed overload sets it again only if the clear talk is
		// actually played.
		m_isClearActing = false;

			// In this case the method leaves for the Town scene and returns without calling
			// onComplete.
			if(Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaClear != null &&  //areaClearデータがあって
			   Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaClear.areaTalkEventName == "talk_area_01_clear" &&//トークイベント名がtalk_area_01_clearであるとき
			   Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsLeaveKyle() && 	// ケイルが脱退している
			   Singleton<GlobalDataManager>.I.m_Tutorial.IsTownAppear()	// タウンがアペックされている エリア開放チュートリアルが終了している
			)
			{
				SceneManager.ChangeOutGame(OutGameManager.Scene.Town);
				return;
			}
			//複数クリアイベントが発生したらキューに積む
			List<QuestModel.Param> locQuestList = m_LocationInfo.m_Quests;
			// Only a location quest flagged AreaEndFlag lets talk events play. Without one,
			// onComplete runs at once and queued events are not walked.
			QuestModel.Param locationQuest = locQuestList.Find(q => q.AreaEndFlag);

			if (locationQuest == null) {
				onComplete();
				return;
			}
		//クリアしたときにトーク演出があれば割り込む
		if(Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaClear != null && locationQuest.IsComplete && !string.IsNullOrEmpty(Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaClear.areaTalkEventName))
			{
				// The clear talk is appended after any names already in m_AreaTalkEvents, so it
				// plays last.
				m_AreaTalkEvents.Add(Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaClear.areaTalkEventName);
			}
		// Starts the recursive walk at the first queued event.
		ShowAreaTalkEvent(0, onComplete);
	}
	
	/// <summary>
	/// Walks m_AreaTalkEvents one by one through OpenTalk callbacks, skipping names already marked
	/// seen. Example: ["a","b"] with "a" seen skips index 0, opens "b", then index 2 reaches the
	/// end branch. At the end, a played clear talk opens the area clear effect; otherwise
	/// onComplete runs.
	/// </summary>
	private void ShowAreaTalkEvent(int no, Action onComplete)
	{
		if (m_AreaTalkEvents.Count <= 0) {
			Util.SafeInvoke(onComplete);
			return;
		}
		if (no < m_AreaTalkEvents.Count) {
			//残ってるトーク演出を一個づつ実行
			string talkEventName = m_AreaTalkEvents[no];
			if (Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsLocationTalk(talkEventName) == false) {
				
				//クリア時トークならクリア演出フラグ立てる
				if (Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaClear != null && String.Compare(Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaClear.areaTalkEventName,talkEventName) ==0)
				{
					m_isClearActing = true;
				}
				Singleton<UIManager>.I.CommonUI.OpenTalk(talkEventName, this.gameObject, (closeType) => {
					Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetLocationTalk(talkEventName);	// 見たトーク演出は次から出さない（上の IsLocationTalk）
					ShowAreaTalkEvent(++no, onComplete);
				});
			} else {
				ShowAreaTalkEvent(++no, onComplete);
			}
		} else if (Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaClear != null) {
			//クリアフラグ立っててクリア演出表示
			if(m_isClearActing)
			{
				UnityEngine.GameObject obj = Instantiate(UnityEngine.Resources.Load("UI/Prefabs/UI_AreaClear")) as UnityEngine.GameObject;
				obj.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform;
				obj.transform.localPosition = Vector3.zero;
				obj.transform.localScale = Vector3.one;
				obj.transform.localRotation = Quaternion.identity;
				var areaClear = obj.GetComponent<UI_AreaClear>();
				// In this branch onComplete is never called: the close callback ends in a scene
				// change, either directly or after the function-unlock dialog.
				areaClear.Open(Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaClear, () => 
				{
					GameObject.Destroy(obj);
					// The next normal area is taken as the current area id plus one.
					Singleton<GlobalDataManager>.I.nextNormalAreaId = Singleton<GlobalDataManager>.I.m_CurrentArea.areaId + 1;
					if(Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaClearMsg.Length > 0)
					{
						// The unlock message is shown for area 5 when IsOpenExBoard is set, or for
						// area 6 the first time, when isWeaponCombineOpen is still false. Every
						// other case goes straight to RuneDriver.
						if(Singleton<GlobalDataManager>.I.m_Player.info.IsOpenExBoard && Singleton<GlobalDataManager>.I.m_CurrentArea.areaId == 5)
						{
							OpenAreaClearOpenFunctionDialog();
						}else if(Singleton<GlobalDataManager>.I.isWeaponCombineOpen == false && Singleton<GlobalDataManager>.I.m_CurrentArea.areaId == 6)
						{
							Singleton<GlobalDataManager>.I.isWeaponCombineOpen = true;
							OpenAreaClearOpenFunctionDialog();
						}else{
							Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.RuneDriver, true);
						}
					}else
					{
						Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.RuneDriver, true);
					}
				});
			} else {
				Util.SafeInvoke(onComplete);
			}
		} else {
			Util.SafeInvoke(onComplete);
		}
	}
	
	/// <summary>
	/// Shows the area clear message behind a front collider, then changes to the RuneDriver scene
	/// once it is closed.
	/// </summary>
	private void OpenAreaClearOpenFunctionDialog()
	{
		string message = Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaClearMsg;
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, message, (sel) => {
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.RuneDriver, true);
		},false);
	}

	/// <summary>
	/// 白玉スタート演出を表示する
	/// </summary>
	private void ShowShiratamaStartUp(Action onComplete)
	{
		// The showing flag makes sure onComplete runs exactly once: either from the dialog's close
		// callback or from the check at the end.
		bool showing = false;
		EventLevelUpBonusInfo eventLevelUp = Singleton<GlobalDataManager>.I.m_CurrentEventLevelUpBonus;
		
		if (eventLevelUp != null && !string.IsNullOrEmpty(eventLevelUp.startAsset)) {
			// Example: bonusId 12 gives key "shiratama_12". The key is saved before the dialog
			// opens, so each bonus id shows at most once, even if the app stops during the dialog.
			string prefsKey = "shiratama_" + eventLevelUp.bonusId;
			if (PlayerPrefs.HasKey(prefsKey)) {  // 一回表示した処理を通らない
				onComplete();
				return;
			}
			PlayerPrefs.SetInt(prefsKey, 1);
			PlayerPrefs.Save();

			UI_TextureDialog textureDialog = UI_Util.CreateUI<UI_TextureDialog>(
				Singleton<UIManager>.I.SystemGUICamera.transform);
			textureDialog.SetCaption(string.Empty, UI_TextureDialog.CaptionBgType.None);
			showing = true;
			textureDialog.Open(eventLevelUp.startAsset,
				() => {
					// The dialog object is destroyed before continuing, so nothing stays on the
					// system camera.
					Destroy(((Component)textureDialog).gameObject);
					onComplete(); },
				null);
		}

		if (!showing) {
			onComplete();
		}
	}

	/// <summary>
	/// 白玉レベルアップ演出を表示する
	/// </summary>
	private void ShowShiratamaLevelUp(Action onComplete)
	{
		bool showing = false;
		EventLevelUpBonusInfo eventLevelUp = Singleton<GlobalDataManager>.I.m_CurrentEventLevelUpBonus;
		List<UI_AreaShiratamaLevelUpDialog.Info> rewardList = Singleton<GlobalDataManager>.I.m_CurrentEventLevelUpBonusRewardList;
		// If a level-up dialog is already open, showing stays false and onComplete runs at once.
		// Clearing the reward list on close makes later calls skip.
		if (!nowShiratamaDialogVisible && eventLevelUp != null && rewardList != null && rewardList.Count > 0) { // 表示中だったらshowしない
			nowShiratamaDialogVisible = true;

			GameObject dialogObject = Instantiate(Resources.Load("UI/Prefabs/Area/Shiratama/UI_AreaShiratamaLevelUpDialog")) as GameObject;
			dialogObject.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform;
			dialogObject.transform.localPosition = Vector3.zero;
			dialogObject.transform.localScale = Vector3.one;
			dialogObject.transform.localRotation = Quaternion.identity;
			UI_AreaShiratamaLevelUpDialog dialog = dialogObject.GetComponent<UI_AreaShiratamaLevelUpDialog>();
			showing = true;
			dialog.Open(rewardList, () => {
				Destroy(dialogObject);
				Singleton<GlobalDataManager>.I.m_CurrentEventLevelUpBonusRewardList.Clear();
				if (onComplete != null) {
					onComplete();
				}
				// The flag resets after onComplete, so a call to this method made inside
				// onComplete still sees the dialog as visible and completes immediately.
				nowShiratamaDialogVisible = false;
			});
		}
		
		if (!showing && onComplete != null) {
			onComplete();
		}
	}

	/// <summary>
	/// ロケーション情報更新
	/// </summary>
	private void AreaLocationEventUpdate()
	{
		AreaModel.Param area = Singleton<GlobalDataManager>.I.m_CurrentArea;
		int areaId = area.areaId;

		// アイコンのテクスチャを返す
		Func<string /* iconName */, UnityEngine.Texture2D /* テクスチャ */> getIconTexture = (iconName) => {
			if (!string.IsNullOrEmpty(iconName)) {
				string addPath = AreaModel.GetImageIconPath(areaId, m_areaFolderSuffix, iconName);
				if (m_Resources.results.ContainsKey(addPath)) {
					return m_Resources.results[addPath].asset as Texture2D;
				}
			}
			return null;
		};

		// Only non-event location objects are destroyed, but the whole list is cleared, so event
		// locations stay in the scene untracked.
		m_AreaLocations.ForEach(location => {
			if (!location.IsEventLocation) {
				GameObject.Destroy(location.gameObject);
			}
		});
		m_AreaLocations.Clear();

		if (m_MapInfo != null) {
			// Effects are rebuilt from scratch below, so earlier queued events are dropped.
			m_MapInfo.m_Events.Clear();
		}

		for (int i = 0; i < area.questList.locations.Count; ++i)
		{
			LocationModel.Param location = area.questList.locations[i];

			Texture2D iconTexture = getIconTexture(location.IconName);

			// This is the index the new location takes in m_AreaLocations; MapEvent uses it as its
			// target.
			int locationIndex = m_AreaLocations.Count;

			//ロケーションアイコンの状態を決定
			List<QuestModel.Param> locQuestList = area.questList.quests.FindAll(q => q.locationId == location.locationId);
			List<QuestModel.Param> newQuests = locQuestList.FindAll(q => q.QuestStatus == QuestModel.Param.Status.New);
			List<QuestModel.Param> clearQuests = locQuestList.FindAll(q => q.IsCleared);
			List<QuestModel.Param> halfQuests = locQuestList.FindAll(q => q.QuestStatus == QuestModel.Param.Status.ClearedHalfway);
			List<QuestModel.Param> notCompQuests = locQuestList.FindAll(q => !q.IsComplete);

			// Any New quest gives New. Otherwise, if all quests are cleared and complete, any
			// halfway quest gives ClearedHalfway and none gives ClearedComplete. Anything else
			// gives Normal. Example: 3 quests, 0 new, 3 cleared, 1 halfway gives ClearedHalfway. A
			// location with no quests gives ClearedComplete.
			QuestModel.Param.Status status =
				locQuestList.Count >= 0
				? newQuests.Count > 0
				? QuestModel.Param.Status.New
					: clearQuests.Count >= locQuestList.Count && notCompQuests.Count <= 0
					? halfQuests.Count > 0
					? QuestModel.Param.Status.ClearedHalfway
						: QuestModel.Param.Status.ClearedComplete
						: QuestModel.Param.Status.Normal
					: QuestModel.Param.Status.Normal;

			//狭間,課題表示ロケーションは常にopen
			if (location.eventListId > 0 || location.eventType > 0 || location.IsBoardQuest || location.IsEventTower) {
				status = QuestModel.Param.Status.Normal;
			}

			// This is also true when the location has no quests, since 0 equals 0.
			bool hasSubMissionComplete = locQuestList.FindAll(q => q.IsSubMissionComplete).Count == locQuestList.Count;

			// バトルボタン表示
			UI_AreaLocation areaLocation = CreateAreaLocation(location.Pos, locationIndex, location, status, hasSubMissionComplete,
			                                                  location.IsSecret(),
			                                                  iconTexture,
			                                                  location.iconScale);
			m_AreaLocations.Add(areaLocation);

			if (m_MapInfo.IsHideQuestOnLocationBtnX) {
				// バトルボタン.マップX座標にアジャスト

				var anchor = areaLocation.GetComponent<UIAnchor>();
				// Ignoring the anchor's X keeps the anchor update from overwriting the X position
				// set just below.
				if (anchor != null) {
					anchor.SetIgnoreAnchorX(true);
					anchor.ManualUpdate();
				}
				areaLocation.transform.localPosition = new Vector3(m_MapInfo.HideQuestOnLocationBtnXEnd, 0, 0);
			}
			bool locationHide = false;
			// Reads the spawn flag for the last played difficulty. Any other difficulty leaves
			// locationHide false.
			switch (Singleton<GlobalDataManager>.I.m_CommonSaveData.LastQuestDifficulty)
			{
			case AreaModel.Param.Difficulty.Normal: locationHide = !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsLocationSpawn(location.locationId); break;
			case AreaModel.Param.Difficulty.Hard: locationHide = !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsLocationSpawnHard(location.locationId); break;
			case AreaModel.Param.Difficulty.Nightmare: locationHide = !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsLocationSpawnNightMare(location.locationId); break;
			}
			int appearEffectId = -1;
			bool isAppearFlag = true;
			if(m_MapInfo != null && m_MapInfo.ReceptionOption != null && m_MapInfo.ReceptionOption.isAppearDirect == false) {
				isAppearFlag = false;
			}
			// ロケーションエフェクトを表示するかどうか判定する
			if( i > 0 && newQuests.Count > 0 && newQuests.Count == locQuestList.Count ) {
				if(locationHide && !location.IsBoardQuest) {
					if(isAppearFlag) {
						var appearQuest = locQuestList.Select(q => area.questList.quests.FirstOrDefault(aq => aq.questId == q.appear));
						// The condition is met when any quest's appear target is missing from the
						// area list or already complete.
						bool hasComplete = appearQuest.Any(p => p == null || p.IsComplete);
						// 最初は非表示だが、出現条件を満たしている → 表示させる
						if(hasComplete) {
							switch (Singleton<GlobalDataManager>.I.m_CommonSaveData.LastQuestDifficulty)
							{
							case AreaModel.Param.Difficulty.Normal: Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetLocationSpawn(location.locationId); break;
							case AreaModel.Param.Difficulty.Hard: Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetLocationSpawnHard(location.locationId); break;
							case AreaModel.Param.Difficulty.Nightmare: Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetLocationSpawnNightMare(location.locationId); break;
							}
							// The spawn flag is saved so the next rebuild shows the location
							// normally. The object starts inactive so the queued appear effect can
							// reveal it.
							appearEffectId = locationIndex;
							// 初期化時は非表示に
							areaLocation.gameObject.SetActive(false);
						}
						else {
							// A hidden location whose conditions are unmet is dropped from both
							// the list and the scene.
							m_AreaLocations.Remove(areaLocation);
							Destroy(areaLocation.gameObject);
						}
					}
				}
			}

			// エリア演出を見た後、見えるようになるロケーション
			if (areaLocation.LocationParam != null) {
				// Warp or mode-change locations stay inactive until the per-area tutorial key is
				// set. It is set when the previous location is complete, and an appear effect is
				// queued at the same time.
				if (areaLocation.LocationParam.warpId > 0 || areaLocation.LocationParam.IsModeChange) {
					var key = GlobalDataManager.LOCATION_WARP_TUTORIAL + "_" + areaId;

					if (!Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial(key)) {
						// まだ表示されていない
						areaLocation.gameObject.SetActive(false);

						if (IsLocationCompleted(areaLocation.LocationParam.prevLocationId)) {
							appearEffectId = locationIndex;
							Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial(key);
						}
					}
				}
			}

			// アイコン切り替え連動のエフェクト出現演出
			if (location.additionalInfo != null && location.additionalInfo.IsEffect()) {
				// The key is per area and location, so this effect is queued once. The list index
				// is searched again because earlier locations may have been removed.
				var key = GlobalDataManager.LOCATION_SPECIAL_ACTION + "_" + areaId + "_" + location.locationId;
				var isPlay = false;

				if ( !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial(key) || isPlay)
				{
					Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial(key);
					var index = m_AreaLocations.FindIndex(a => a.LocationParam.locationId == location.locationId);

					if( index != -1 ) m_MapInfo.m_Events.Add( new UI_Area.MapInfo.MapEvent( index, true ) );
				}
			}

			// A hidden location gets no appear event. Otherwise appear events use the flag false,
			// and special effects use true.
			if( m_MapInfo.IsHideLocation || location.hideLocationFlag > 0) {
				areaLocation.gameObject.SetActive(false);
			}
			else if( appearEffectId >= 0 ) {
				m_MapInfo.m_Events.Add( new UI_Area.MapInfo.MapEvent( appearEffectId, false ) );
			}
		}

		//クエスト報酬でアイテムがもらえた場合は、掲示板を再設置するための処理です。
		for( int i = 0; i < area.questList.specialLocationActs.Count; ++i )
		{
			SpecialLocationActionParam actData = area.questList.specialLocationActs[i];

			if( actData == null )
			{
				continue;
			}
			
			var key = GlobalDataManager.LOCATION_SPECIAL_ACTION + "_" + areaId + "_" + actData.locationId;
			var isPlay = false;

			if ( !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial(key) || isPlay)
			{
				var index = m_AreaLocations.FindIndex(o => o.LocationParam.locationId == actData.locationId);

				if(index != -1)
				{
					var locArea = m_AreaLocations[index];

					// An inactive location is skipped without setting its key, so its effect is
					// tried again on the next rebuild.
					if(locArea.gameObject.activeSelf)
					{
						if(!string.IsNullOrEmpty(actData.prevLocationIconName)) 
						{
							// Shows the previous icon first, so the queued special effect can play
							// the change to the current icon.
							UnityEngine.Texture2D iconTexture = getIconTexture(actData.prevLocationIconName);
							locArea.SetSpecialActionTexture( iconTexture );
						}
						m_MapInfo.m_Events.Add( new UI_Area.MapInfo.MapEvent(index, true) );
						Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial(key);
					}
				}
			}
		}
	}
}
