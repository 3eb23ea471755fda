/*
 * Runs the startup handshake before the title screen: it asks the server for the account state and
 * copies the reply into GlobalDataManager. It then fetches the asset bundle version and, when
 * needed, downloads startup bundles before caching extend atlases and switching to the Title
 * scene. Control moves only through network and dialog callbacks: RequestCheckRegister, then
 * RequestAssetVersion, then CancelPromoItemIfTutorial, then either ChachExtendAtlas directly or
 * StartupDownloadBeforeRegister first. The m_AlreadyRegistered flag, set while handling the server
 * reply, picks that branch. Error replies retry the same request after a dialog or end in
 * OpenFaital.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using Network = App.Network;
using UnityEngine;

public class RegisterManager : Singleton<RegisterManager> {
	/** BAN通知 */
	public UI_BAN m_BAN;
	
	/// <summary>
	/// The startup chain begins as soon as this component wakes; nothing else has to call it.
	/// </summary>
	public void Awake() {
		// サーバー接続確認
		SetupServerConnection();
	}
	
	/** サーバーへの事前アクセス情報の作成 */
	private void SetupServerConnection() {
		// 最初の1回は通信に行く
		RequestCheckRegister();
	}

	/** サーバー情報取得 */
	private void RequestCheckRegister() {
		// 諸設定初期化（起動時の初期化処理。通信エラー系で戻ってきた時用）
		if(Singleton<TimeManager>.IsValid()) Singleton<TimeManager>.I.StartMeasurement(TimeMeasurementLogModel.TypeId.Register);
		ShopReceiver.Reset();
		
		string host = NetworkManager.APP_HOST;
		// Only one trailing '/' is removed, so a host ending in "//" keeps one slash.
		if(host.EndsWith("/"))
		{
			host = host.Substring(0, host.Length-1);
		}
		
		// ネットワーク初期化
		NetworkNative.setHost(host);
		Native.InitPurchase(host, Singleton<NetworkManager>.I.m_Token);
		
		// 新型サーバー
		Singleton<NetworkManager>.I.Request<CheckRegisterModel>(CheckRegisterModel.URL, (modelRegister) => {
			// Every case ends in a dialog, a retry, the next step or the BAN screen, so each
			// server reply leads somewhere.
			switch(modelRegister.Error)
			{
			// 認証失敗
			case Network.Error.ERR_AUTH_FAILED:
				// An auth failure with no stored token is treated as a new user who continues with
				// m_AlreadyRegistered false. With a token, the error is shown and the same request
				// is sent again.
				if(string.IsNullOrEmpty(Singleton<GlobalDataManager>.I.m_Account.token)) {
					// 未登録ユーザー
					if (modelRegister.result.recommendUpdate)
					{
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_RECOMEND_VERSION_UP)
							  , (result) => {
								if(result == Dialog.Result.Yes) {
									Native.launchMyselfMarket();
								}
								// The flag must be set before RequestAssetVersion, because that
								// method reads it to decide whether startup bundles are
								// downloaded.
								Singleton<GlobalDataManager>.I.m_AlreadyRegistered = false;
								
								// アセットバンドルバージョン取得へ
								RequestAssetVersion();
							});
					}else{
						Singleton<GlobalDataManager>.I.m_AlreadyRegistered = false;
						
						// アセットバンドルバージョン取得へ
						RequestAssetVersion();
					}
				}else{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, modelRegister.Error, (result) => {
						RequestCheckRegister();
					});
				}
				
				// 音楽リスト更新
				Singleton<GlobalDataManager>.I.titleBgm = modelRegister.result.titleBgm;
				// リヴァイアモード用
				Singleton<GlobalDataManager>.I.monsterMultiInfo = modelRegister.result.monsterMultiInfo;
				break;
			// エラーなし
			case Network.Error.None:
				// On success the whole reply is copied into GlobalDataManager before the next step
				// starts, so later steps and scenes read these values from there.
				Singleton<GlobalDataManager>.I.m_tipsToken = modelRegister.result.ustkn;
				Singleton<GlobalDataManager>.I.m_tipsGroups = modelRegister.result.adventureHint;
				// ユーザー情報
				Singleton<GlobalDataManager>.I.m_Player.info = modelRegister.result.userInfo;
				Singleton<GlobalDataManager>.I.m_Player.status = modelRegister.result.userStatus;
				Singleton<GlobalDataManager>.I.m_Player.addParameter = modelRegister.result.addParameter;
				Singleton<GlobalDataManager>.I.m_Player.SetStockCards(modelRegister.result.cards);
				Singleton<GlobalDataManager>.I.m_Player.stockWeapons = modelRegister.result.weapons;
				Singleton<GlobalDataManager>.I.m_Player.stockAccessories = modelRegister.result.accessories;
				Singleton<GlobalDataManager>.I.m_Player.stockItems = modelRegister.result.items;
				Singleton<GlobalDataManager>.I.m_Player.SetAdvancedJobItem(modelRegister.result.advancedJobItemInfo);
				Singleton<GlobalDataManager>.I.m_Player.stockFragments = modelRegister.result.fragments;
				Singleton<GlobalDataManager>.I.m_Player.SetDecks(modelRegister.result.decks);
				
				// ゲーム管理用
				Singleton<GlobalDataManager>.I.m_IsResetUser = modelRegister.result.IsResetUser;
				Singleton<GlobalDataManager>.I.isExploreOpen = modelRegister.result.isExploreOpen;
				Singleton<GlobalDataManager>.I.exploreTutorial = modelRegister.result.exploreTutorial;
				Singleton<GlobalDataManager>.I.dammyOpen = true;
				Singleton<GlobalDataManager>.I.dummyOpen = modelRegister.result.dummyOpen;
				Singleton<GlobalDataManager>.I.m_Config.SE_VOICES = modelRegister.result.SE_VOICES;
				Singleton<GlobalDataManager>.I.isEnableFollowMatch = modelRegister.result.IsEnableFollowMatch;
				
				// The server sends these as integers; only 1 counts as true, and 0, 2 or any other
				// value gives false.
				Singleton<GlobalDataManager>.I.IsDownloadMovieFromServer = modelRegister.result.isTutorialStream == 1;
				Singleton<GlobalDataManager>.I.IsDownloadMovieFromServer2 = modelRegister.result.isTutorialStreamNew == 1;
				Singleton<GlobalDataManager>.I.m_Account.userIdHash = modelRegister.result.userIdHash;
				
				Singleton<GlobalDataManager>.I.isWeaponCombineOpen = modelRegister.result.isWeaponCombineOpen;
				// デイリーミッション
				if (Singleton<GlobalDataManager>.I.isDailyMissionNew <= 0) {
					Singleton<GlobalDataManager>.I.isDailyMissionNew = modelRegister.result.isDailyMissionNew;
				}
				
				// MAフラグ更新
				Singleton<GlobalDataManager>.I.isMA = modelRegister.result.userInfo.isMA;
				
				// リヴァイアモード用
				Singleton<GlobalDataManager>.I.monsterMultiInfo = modelRegister.result.monsterMultiInfo;
				
				// モンスター図鑑用
				Singleton<GlobalDataManager>.I.monsterBookData = modelRegister.result.monsterBook;
				
				// フッターの即巻き数
				Singleton<GlobalDataManager>.I.m_FooterData = modelRegister.result.footerData;
				
				// アイテムショップバナー
				Singleton<GlobalDataManager>.I.SetItemShopBannerData(modelRegister.result.itemShopBannerData);
				
				// 新利用規約
				UpdateTosVersionModel.TermsOfService terms = modelRegister.result.tos;
				Singleton<GlobalDataManager>.I.UpdateTermsOfService(terms);
				
				// reset launch keys
				Singleton<GlobalDataManager>.I.m_AppArgKeys.Clear();
				// Each entry is split on ':'. "a:b" adds a with value b, "a:b:c" adds a with value
				// b and drops c, and an entry without ':' is skipped.
				if(modelRegister.result.lKeys != null) {
					foreach(var keyValue in modelRegister.result.lKeys)
					{
						string[] splited = keyValue.Split(new char[] {':'});
						if(2 > splited.Length) continue;
						Singleton<GlobalDataManager>.I.m_AppArgKeys.Add(splited[0], splited[1]);
					}
				}
				
				// ゲーム管理用データ保存 2015/08/27推奨アプデに変更
				if (modelRegister.result.recommendUpdate)
				{
					// A recommended update only offers the store; either answer still marks the
					// user registered and continues.
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_RECOMEND_VERSION_UP)
						  , (result) => {
							if(result == Dialog.Result.Yes) {
								Native.launchMyselfMarket();
							}
							Singleton<GlobalDataManager>.I.m_AlreadyRegistered = true;
							
							// アセットバンドルバージョン取得へ
							RequestAssetVersion();
						});
				}else{
					Singleton<GlobalDataManager>.I.m_AlreadyRegistered = true;
					
					// アセットバンドルバージョン取得へ
					RequestAssetVersion();
				}
				
				// 実績解除
				NetworkNative.unlockAchievements(modelRegister.result.achievements);

				// グラフィック設定ログ(一度送られたことがあれば送らない)
				if (!Singleton<GlobalDataManager>.I.m_CommonSaveData.isSentGraphicOptionLog) {
					var logModel = new GraphicOptionLogModel();
					var sendParam = logModel.MakeSendParam();
					Singleton<NetworkManager>.I.Request<GraphicOptionLogSendParam, GraphicOptionLogModel>(logModel.URL, sendParam, 
					retGraphic => {
						if (retGraphic.Error == Network.Error.None) {
							Singleton<GlobalDataManager>.I.m_CommonSaveData.isSentGraphicOptionLog = true;
						}
					});
				}
				
				// QRコード取得
				if(Singleton<GlobalDataManager>.I.m_AppArgKeys.ContainsKey(GlobalDataManager.APPARGKEY_QRCORE) && !Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial()) {
					var model = new ReadQRCordModel();
					model.RequestQRCodeReward();
				}

				// 音楽リスト更新
				Singleton<GlobalDataManager>.I.titleBgm = modelRegister.result.titleBgm;

				// ランダムドロップ情報をもらっておく
				Singleton<GlobalDataManager>.I.randomDropRewards = modelRegister.result.randomDropRewards;

				// 武器強化イベント起動中なら取得
				Singleton<GlobalDataManager>.I.weaponEnhanceData = modelRegister.result.weaponEnhance;
				// A reply that includes weapon enhance data clears isLastQuestEvent; a null value
				// leaves it unchanged.
				if (Singleton<GlobalDataManager>.I.weaponEnhanceData != null) Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastQuestEvent = false;
				
				break;
			// メンテナンス中エラー
			case Network.Error.ERR_MAINTENANCE:
				// Maintenance first shows the error, then the news page, and retries the check
				// only after that page's callback.
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, modelRegister.Error, (result) => {
					Singleton<NotificationManager>.I.Open(GlobalDataManager.NotificationUrl_News, (result2) => {
						RequestCheckRegister();
					});
				}
				);
				break;
			// アップデートエラー
			case Network.Error.ERR_UPDATE_FORCE:
				// After opening the store, the check is sent again, so the app asks the server
				// once more instead of stopping.
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, modelRegister.Error, (result) => {
					Native.launchMyselfMarket();
					RequestCheckRegister();
				});
				break;
			// A banned user gets no retry: any previous BAN screen is destroyed and a new one is
			// built under the overlay layer with the user id.
			case Network.Error.ERR_BAN_USER: {
				// ユーザー情報
				Singleton<GlobalDataManager>.I.m_Player.info = modelRegister.result.userInfo;
				Singleton<GlobalDataManager>.I.m_Player.status = modelRegister.result.userStatus;
				if(m_BAN != null) {
					GameObject.Destroy(m_BAN.gameObject);
					m_BAN = null;
				}
				GameObject ban = GameObject.Instantiate(Resources.Load("UI/Prefabs/BuiltIn/UI_BAN")) as GameObject;
				// Reparenting keeps world values, so scale and position are reset afterwards to
				// place the screen at the overlay's origin at unit size.
				ban.transform.parent = Singleton<UIManager>.I.CommonUI.m_ObjectLayer[(int)UI_Common.Layer.Overlay].transform;
				ban.transform.localScale = Vector3.one;
				ban.transform.localPosition = Vector3.zero;
				m_BAN = ban.GetComponent<UI_BAN>();
				m_BAN.m_UserId = modelRegister.result.userId;
			 	}break;
            // RESIGNED
            case Network.Error.ERR_RESIGNED_USER:
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, modelRegister.Error, (result) => {
                    RequestCheckRegister();
                });
                break;
			// それ以外(通信失敗)
			default:
				// Yes retries the check; any other answer ends in OpenFaital.
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, modelRegister.Error, (result) => {
					if (result == Dialog.Result.Yes) {
						RequestCheckRegister();
					}
					else {
						OpenFaital();
					}
				});
				break;
			}
		});
	}

	private void RequestAssetVersion() {
		/** アセットバンドルバージョン取得 */
		Singleton<NetworkManager>.I.Request<AssetBundleVersionModel>(AssetBundleVersionModel.URL, model => {
			// Both success branches refresh the bundle version first. Only a user who is
			// registered and has cleared the first quest skips the startup download.
			if(model.Error == Network.Error.None) {
				CancelPromoItemIfTutorial(() => {
					if(Singleton<GlobalDataManager>.I.m_AlreadyRegistered && Singleton<GlobalDataManager>.I.m_Tutorial.IsQuest1stCleared()) {
						// アセットバンドル取得不要なので次の処理へ
						Singleton<GlobalDataManager>.I.UpdateAssetBundleVersionRequest(() => {
							ChachExtendAtlas();
						});
					}else{
                        // 起動時取得アセットバンドルDL
						Singleton<GlobalDataManager>.I.UpdateAssetBundleVersionRequest(() => {
							StartupDownloadBeforeRegister();
						});
					}
				} );
			}else{
				// Yes retries only the version request, not the register check.
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, model.Error, (result) => {
					if(result == Dialog.Result.Yes) {
						RequestAssetVersion();
					}else{
						OpenFaital();
					}
				} );
			}
		});
	}
	/** 拡張アトラスキャッシュ */
	private void ChachExtendAtlas() {
		// The atlas version is loaded before caching, and the Title scene opens only after caching
		// reports completion.
		Singleton<ExtendAtlasManager>.I.LoadAtlasVersion();
		Singleton<ExtendAtlasManager>.I.ChachAtlasRequest(() => {
			SceneManager.ChangeOutGame(OutGameManager.Scene.Title);
		});
	}
	/** チュートリアル中であればプロモコード解除 */
	private void CancelPromoItemIfTutorial(Action onComplete) {
		// onComplete is called exactly once on every path, at once when the tutorial is finished,
		// or after the dialog when a promo item is waiting.
		if(!Singleton<GlobalDataManager>.I.m_Tutorial.IsNotCompleted()) {
            onComplete();
            return;
        }
		
		// 未消費があるのであれば確認
		var targetSku  = Native.checkPromoItem();
        if (!string.IsNullOrEmpty(targetSku)) {
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PROMO_ITEM_ERR_BEFORE_TUTORIAL), (s) => {
				// The pending promo item is removed before continuing, so it cannot be used before
				// the tutorial is done.
				PurchaseUtil.RemovePromoItem();
				onComplete();
			});
		} else {
			onComplete();
		}
	}
	/** 登録前起動時取得アセットバンドルDL */
	private void StartupDownloadBeforeRegister() {
		// 起動時取得アセットバンドルDL
		if(IsSkipStartupDownloadBeforeRegister()) {
			ChachExtendAtlas();
			return;
		}
		
		// 時間計測を終了する
		if(Singleton<TimeManager>.IsValid()) Singleton<TimeManager>.I.ResetMeasurement(TimeMeasurementLogModel.TypeId.Register);

		// The flag is fixed at true, so all uncached extend atlas paths are always added to the
		// download list.
		bool isPreDLCachedAtlas	= true; // すでにDL済みのものが含まれているかどうか

		// ダウンロード情報追加
		List<string> pathList = new List<string>();
		if(isPreDLCachedAtlas) {
			Singleton<ExtendAtlasManager>.I.LoadAtlasVersion();
			List<string> allExtendAtlas = Singleton<ExtendAtlasManager>.I.GetAllUnchachedExtendAtlasPaths();
			pathList.AddRange(allExtendAtlas);
		}
		// スキル/オートスキル
		pathList.Add( PassiveSkillModel.path );
		// 種族名マスタデータ
		pathList.Add( RaceNameMasterModel.AssetPath );
		// タイトル音楽
		if(!string.IsNullOrEmpty(Singleton<GlobalDataManager>.I.titleBgm))
		{
			pathList.Add(SoundManager.GetAssetPathBGM(Singleton<GlobalDataManager>.I.titleBgm));
		}
		// 起動時取得アセットバンドル
		pathList.AddRange(GetFirstDownloadPathList());
		
		// ダウンロードサイズ検査
		int downloadSize = Singleton<ResourceManager>.I.GetDownloadSize(pathList);
		
		// タイトルBGMはリストから除外しておく
		if(!string.IsNullOrEmpty(Singleton<GlobalDataManager>.I.titleBgm))
		{
			// The title BGM's size is counted in the total shown to the user, but it is removed
			// before the list is downloaded and unloaded. Remove deletes only its first matching
			// entry.
			pathList.Remove(SoundManager.GetAssetPathBGM(Singleton<GlobalDataManager>.I.titleBgm));
		}
		
		// By now the threshold is above zero. With a threshold of 1000 and a size of 1500, the
		// size dialog comes first; with a size of 800, the download starts with no prompt.
		if(Singleton<GlobalDataManager>.I.m_byteShowPopup <= downloadSize)
		{
			// ダウンロードサイズテキスト
			DownloadProgress(pathList,downloadSize, () => {
				ChachExtendAtlas();
			});
		}else{
            // バンドルDL
			StartCoroutine(DownloadBundlesRoutine(pathList, () => {
				ChachExtendAtlas();
			}));
		}
	}
	/** 登録前起動時取得DLスキップ設定かどうか */
	private bool IsSkipStartupDownloadBeforeRegister() {
		// A threshold of zero or below turns off the startup download completely and goes straight
		// to atlas caching.
		if(0 >= Singleton<GlobalDataManager>.I.m_byteShowPopup) {
			return true;
		}
		return false;
	}
	/** 起動時取得アセットバンドルパスリスト */
	private List<string> GetFirstDownloadPathList() {
		List<string> retList = new List<string>();
		var txt = Resources.Load( AssetModel.Register.GetFirstDownloadListPath() );
		TextAsset tAsset = txt as TextAsset;
		// Empty lines, including the one after a final line break, are dropped and every other
		// line becomes one path.
		string[] pathList = tAsset.text.Split('\n');
		for(int i = 0; i < pathList.Length; ++i) {
			if(string.IsNullOrEmpty(pathList[i])) continue;
			retList.Add(pathList[i]);
		}
		return retList;
	}

	/** バンドルダウンロードプログレス */
	private void DownloadProgress(List<string> paths, int downloadSize, System.Action onComplete) {
		string description = string.Format( Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_DL_DIALOG_DESC), Util.ByteSizeToMBSize(downloadSize) );
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, description, (sel) => {
			// The waiting indicator and the total size display stay on for the whole download and
			// are turned off before onComplete.
			Singleton<UIManager>.I.CommonUI.IsShowWaiting = true;
			
			Singleton<NetworkManager>.I.StartShowTotalDownloadSize(downloadSize);
			
			StartCoroutine(DownloadBundlesRoutine(paths, () => {
				Singleton<NetworkManager>.I.FinishShowTotalDownloadSize();
				
				Singleton<UIManager>.I.CommonUI.IsShowWaiting = false;
				Util.SafeInvoke(onComplete);
			}));
		});
	}
	private IEnumerator DownloadBundlesRoutine(List<string> paths, System.Action onComplete) {
		
		// Without a server-chosen title track, the default title BGM plays during the download.
		if(string.IsNullOrEmpty(Singleton<GlobalDataManager>.I.titleBgm))
		{
			Singleton<SoundManager>.I.Play(SoundManager.BGM.Title, isLoop:true);
		}
		else
		{
			Singleton<SoundManager>.I.PlayWithoutCheck(Singleton<GlobalDataManager>.I.titleBgm);
		}
		
		// バンドルダウンロード
		yield return StartCoroutine(
				Singleton<ResourceManager>.I.DownloadBundles(paths.Distinct().ToArray(), this, Singleton<GlobalDataManager>.I.m_loadStartupParallelNum)
				);
		
		// バンドル解放
		Singleton<ResourceManager>.I.Unload(paths, this);
		
		onComplete();
	}

	/** 致命的エラー */
	public void OpenFaital() {
		// Open dialogs are closed and the current world, area, location and quest selections are
		// replaced with empty ones before the fatal message.
		Singleton<UIManager>.I.CommonUI.CloseAll();

		// 選択状態リセット
		Singleton<GlobalDataManager>.I.m_CurrentWorld = new WorldModel.Param();
		Singleton<GlobalDataManager>.I.m_CurrentArea = new AreaModel.Param();
		Singleton<GlobalDataManager>.I.m_CurrentLocation = new LocationModel.Param();
		Singleton<GlobalDataManager>.I.m_CurrentQuest = new QuestModel.Param();
		Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest = new QuestGenerateModel.Param();
		// プッシュ通知用のパラメータをクリアする.
		if (Singleton<NotificationManager>.IsValid())
		{
		    Singleton<NotificationManager>.I.Cleanup();
		}

		// The fatal dialog waits one second, and on OK the game data is soft-reset through
		// GlobalDataManager.
		StartCoroutine(ShowDialog(1f));		
	}
	private IEnumerator ShowDialog(float delaySec) {
		yield return new WaitForSeconds(delaySec);
		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_FATAL_ERROR), (sel) => {

			// ゲーム情報初期化
			Singleton<GlobalDataManager>.I.SoftReset();
			
		});
	}
}
