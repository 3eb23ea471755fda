/*
 * Responds to taps on locations of the area map and runs the chain of overlays shown after the
 * daily login bonus. OnLocation checks a tapped location against a fixed order of cases, and only
 * the first case that matches runs: warp, area change, mode change, scene change, lock, not
 * touchable, location dialog, event list, bid game, or else a plain move on the map. A location
 * dialog is built from cached parameters, fetched from the server first, or loaded straight from a
 * prefab. For the bonus, RequestDailyBonus fetches the data, StartDailyBonus prepares the
 * countdown and login event objects, and ShowDailyBobus plays the roulette and then runs
 * ExecDailyBonusSequence, where each overlay waits for the previous one to finish.
 * CloseDailyBonusObstacle and OpenDailyBonusObstacle hide and then restore the menus and switch
 * buttons around these overlays.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;


public partial class UI_Area : UIController
{
	private void OnLocation(LocationModel.Param item)
	{
		// Cleared on every tap, whatever branch runs below.
		Singleton<GlobalDataManager>.I.m_CommonSaveData.lastEventListLocationId = 0;

		// ワープポイント
		if (item.warpId > 0)
		{
			// The warp target is stored in save data before the Area scene reloads, so the
			// reloaded scene can pick it up.
			Singleton<GlobalDataManager>.I.m_CommonSaveData.lastWarpId = item.warpId;
			SceneManager.ChangeOutGame( OutGameManager.Scene.Area );
		}
        // エリア切替
        else if (item.IsAreaChange)
		{
			Singleton<GlobalDataManager>.I.m_ChangeAreaId = item.areaId;
			SceneManager.ChangeOutGame( OutGameManager.Scene.Area );
		}
        // ロケーション切替
        else if (item.IsModeChange)
		{
			Singleton<GlobalDataManager>.I.m_NeedReloadAreaList = true;
			// warpMode is cast to the difficulty enum and saved, and the reload flag makes the
			// area list rebuild for that difficulty.
			Singleton<GlobalDataManager>.I.m_CommonSaveData.LastQuestDifficulty = (AreaModel.Param.Difficulty)item.warpMode;
			SceneManager.ChangeOutGame( OutGameManager.Scene.Area );
		}
		// シーンチェンジ
		else if (item.IsChangeScene)
		{
			// sceneId is an int cast to the scene enum, so it must match an enum value.
			OutGameManager.Scene nextScene = (OutGameManager.Scene)item.moveInfo.sceneId;
			if (nextScene == OutGameManager.Scene.Portal)
			{
				// Only for the Portal: type 1 stores moveInfo.id as the coop quest to start and
				// type 2 as the coop location; any other type passes no id.
				switch (item.moveInfo.type)
				{
				case 1:
					Singleton<GlobalDataManager>.I.CoopStartQuestId = item.moveInfo.id;
					break;
				case 2:
					Singleton<GlobalDataManager>.I.CoopLocationId = item.moveInfo.id;
					break;
				}
			}

			Singleton<OutGameManager>.I.ChangeScene( nextScene, true );
		}
		else if (item.isLock)
		{
			Message.Common_msg message = Message.Common_msg.AREA_LOCATION_LOCK;
			// The lock message is a format string, and lockBpName fills its first placeholder.
			string text = string.Format( Singleton<MessageManager>.I.GetMessage(message), item.lockBpName );
			UI_Common commonUI = Singleton<UIManager>.I.CommonUI;
			int dialog = 1;
			string msg = text;
			// The int 1 is cast to Dialog.Type; a Yes answer goes to the Portal scene, and any
			// other result just closes the dialog.
			commonUI.OpenDialog((Dialog.Type)dialog, msg, delegate (Dialog.Result r)
			{ 
				if (r == Dialog.Result.Yes)
				{
					Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Portal, true);
				}
			}, false);
		}
		// タッチ不可地点
		else if (item.IsNotTouchable())
		{
			// メッセージがあればダイアログ表示
			if (!string.IsNullOrEmpty(item.notTouchableMsg))
			{
				// A message set on the location wins over the area-wide fallback; if both are
				// empty the tap does nothing.
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, item.notTouchableMsg, null, false);
			}
			else if (!string.IsNullOrEmpty(Singleton<GlobalDataManager>.I.m_CurrentArea.questList.notTouchableLocationMsg))
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<GlobalDataManager>.I.m_CurrentArea.questList.notTouchableLocationMsg, null, false);
			}
		}
		// ロケーションダイアログ
		else if (item.IsLocationDialog())
		{
			if (item.dialogInfo == null)
			{
				// Without dialogInfo, a cached and valid locationDialogParam is built locally;
				// otherwise the data is requested from the server.
				if (item.locationDialogParam != null && item.locationDialogParam.IsValid())
				{
					CreateLocationDialog(item);
				}
				else
				{
					RequestLocationDialog(item);
				}
			}
			else
			{
				// With dialogInfo the prefab is loaded synchronously by location id, and the close
				// callback destroys the dialog object.
				GameObject dialogObj = Instantiate(Singleton<ResourceManager>.I.Load(LocationDialogParam.GetAssetPath(item.locationId))) as GameObject;
				if (dialogObj != null)
				{
					dialogObj.transform.SetParentAndReset(Singleton<UIManager>.I.SystemGUIParent.transform);

					UI_LocationDialogController locDialog = dialogObj.GetComponent<UI_LocationDialogController>();
					if (locDialog != null)
					{
						locDialog.Open(item, () => Destroy(dialogObj));
					}
				}
			}
		}
		else if (item.eventListId > 0)
		{
			Singleton<GlobalDataManager>.I.m_CurrentLocation = item;
			// m_CurrentLocation was just set to item, so this saves item's own id.
			Singleton<GlobalDataManager>.I.m_CommonSaveData.lastLocationId = Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId;
			RequestLocationEventQuestList(item.eventListId, TryResumeEventQuestList);
		} 
		else if (item.IsBidGame)
		{
			Singleton<GlobalDataManager>.I.m_CurrentLocation = item;
			// Unlike the event list branch, the bid game saves 0 as the last location.
			Singleton<GlobalDataManager>.I.m_CommonSaveData.lastLocationId = 0;
			Singleton<GlobalDataManager>.I.m_CurrentQuest = BidGameHelper.GetQuest();
			Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.BidGame, true);
		}
		else
		{
			Singleton<GlobalDataManager>.I.m_CurrentLocation = item;
			// The quest list and place switch are skipped only while the gacha character tutorial
			// runs and its "goto_gacha_chara" step is unread; the character walk below runs in
			// both cases.
			if (!Singleton<GlobalDataManager>.I.m_Tutorial.IsGachaCharaExecTutorial() || Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("goto_gacha_chara"))
			{
				m_IsEventMode = false;
				m_LocationInfo.m_Quests = Singleton<GlobalDataManager>.I.m_CurrentArea.questList.quests;
				ChangePlace(Place.Location, null, false);
			}
			// Gets the index of the first map location whose param has the tapped id, skipping
			// entries with a null LocationParam; if none matches, lv is null and the character
			// stays put.
			var lv = m_AreaLocations.Select((a, i) => new {location = a, index = i}).FirstOrDefault(x => x.location.LocationParam != null && x.location.LocationParam.locationId == item.locationId);
			if (lv != null)
			{
				int index = lv.index;
				// WalkCharacter gets the old index before m_CurrentLocationNo changes; the
				// animation then moves from the old location to the new one.
				WalkCharacter(m_CurrentLocationNo, index);

				m_AreaLocations[m_CurrentLocationNo].StopAnimation();
				m_CurrentLocationNo = index;
				m_AreaLocations[m_CurrentLocationNo].PlayAnimation();
			}

			// 親のリフレッシュ処理呼び出し
			if (null != m_MapInfo && null != m_MapInfo.m_Reception)
			{
				m_MapInfo.m_Reception.OnSelectLocation(item);
			}
		}
	}

	private void CreateLocationDialog(LocationModel.Param item)
	{
		// An empty asset name returns at once, so no load starts and the screen is not blocked.
		string locationDialogAssetPath = item.locationDialogParam.baseInfo.TouchOpenAssetName;
		if (string.IsNullOrEmpty(locationDialogAssetPath))
		{
			return;
		}

		// Paired with SetOverAll(false) in the load callback.
		SetOverAll(true);

		StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(locationDialogAssetPath, this, delegate (AssetModel menu_asset)
		{
			SetOverAll(false);

			//小窓生成
			GameObject locationDialogObj = Instantiate(menu_asset.asset) as GameObject;

			if (locationDialogObj == null)
			{
				return;
			}

			// Parenting first and then resetting the local transform puts the dialog at the
			// parent's origin with unit scale and no rotation.
			locationDialogObj.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform;

			locationDialogObj.transform.localPosition = Vector3.zero;
			locationDialogObj.transform.localScale = Vector3.one;
			locationDialogObj.transform.localRotation = Quaternion.identity;

			UI_EventLocationObject eventLocationObj = locationDialogObj.GetComponent<UI_EventLocationObject>();

			if (eventLocationObj != null)
			{
				// The action callback passes the target location and its effects on to
				// AreaLocationEffectStart; the close callback does nothing.
				eventLocationObj.Open(item, m_AreaLocations, delegate (int targetLocationId, List<SpecialLocationActionParam> effects) 
				{
					// エリアマップ上のロケーションのON・OFF切り替え
					AreaLocationEffectStart(targetLocationId, effects);
				}, delegate
				{

				});
			}
		}, true, false, true, false));
	}

	private void AreaLocationEffectStart(int targetLocationId, List<SpecialLocationActionParam> specialLocationActs)
	{
		// Effects are appended to the area's list before loading, so they are recorded even while
		// their assets are still loading.
		Singleton<GlobalDataManager>.I.m_CurrentArea.questList.specialLocationActs.AddRange(specialLocationActs);
		List<string> assetPathList = new List<string>();

		foreach (SpecialLocationActionParam param in specialLocationActs)
		{
			// Two paths per effect, prefab then sound; for example 3 effects load 6 paths in one
			// batch.
			assetPathList.Add(param.GetActPrefabPath());
			assetPathList.Add(param.GetSePath());
		}

		SetOverAll(true);
		StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(assetPathList, this, delegate (AssetsModel assetModel)
		{
			SetOverAll(false);

			foreach (SpecialLocationActionParam param in specialLocationActs)
			{
				GameObject actOwnerLocationObject = FindLocationObject(targetLocationId);
				Debug.Assert(actOwnerLocationObject != null);
				// Each effect gets the prefab loaded for its own path; the sound path is loaded
				// but not passed here.
				param.DoEffect(actOwnerLocationObject, Singleton<ResourceManager>.I.GetAssetModel(param.GetActPrefabPath()).asset as GameObject);
			}

		}, true, false, true, false));
	}

	private void RequestLocationDialog(LocationModel.Param item)
	{
		// The front collider stays on while the request runs and while the error dialog is open;
		// only a success turns it off.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		var param = new LocationDialogSendParam();
		param.locationId = item.locationId;
		// Event mode sends the current quest's hard value; otherwise the last saved difficulty
		// value is sent.
		param.hard = m_IsEventMode ? Singleton<GlobalDataManager>.I.m_CurrentQuest.hard : Singleton<GlobalDataManager>.I.m_CommonSaveData.lastQuestDifficultyValue;
		Singleton<NetworkManager>.I.Request(LocationDialogParam.URL, param, (LocationDialogParam ret) => {
			var err = ret.Error;
			if (err != App.Network.Error.None)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate (Dialog.Result sel)
				{
					if (sel == Dialog.Result.Yes) 
					{
						// Yes retries with the same item, and No goes to the Fatal scene.
						RequestLocationDialog(item);
					}
					else
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				return;
			}
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			GameObject dialogObj = Instantiate(Singleton<ResourceManager>.I.Load(LocationDialogParam.GetAssetPath(item.locationId))) as GameObject;
			if (dialogObj != null)
			{
				dialogObj.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform;
				dialogObj.transform.localPosition = Vector3.zero;
				dialogObj.transform.localScale = Vector3.one;
				dialogObj.transform.localRotation = Quaternion.identity;

				UI_LocationDialog locDialog = dialogObj.GetComponent<UI_LocationDialog>();
				if (locDialog != null)
				{
					locDialog.Open(ret.result.locationDialog, () => Destroy(dialogObj));
				}
			}
		}, string.Empty);
	}

	IEnumerator RequestDailyBonus(Action<DailyBonusModel.Param> onComplete)
	{
		// During a tutorial, or when the login bonus clock check fails, an empty Param with a null
		// rouletteReward is returned with no network call.
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial() || !Singleton<GlobalDataManager>.I.m_CommonSaveData.IsCheckLoginBonusClock())
		{
			DailyBonusModel.Param noBonus = new DailyBonusModel.Param();
			noBonus.rouletteReward = null;
			onComplete(noBonus);
			yield break;
		}

		// The check clock is updated before the request is sent.
		Singleton<GlobalDataManager>.I.m_CommonSaveData.UpdateCheckLoginBonusClock();

		DailyBonusModel ret = null;
		// Waits for the request coroutine; ret is filled in by its callback.
		yield return StartCoroutine(Singleton<NetworkManager>.I.RequestCoroutine(DailyBonusModel.URL,
			delegate(DailyBonusModel r)
			{
				ret = r;
			}, string.Empty));

		var err = ret.Error;
		if (err != App.Network.Error.None)
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate (Dialog.Result sel)
			{
				if (sel == Dialog.Result.Yes) 
				{
					// Yes restarts the whole coroutine with the same onComplete, clock check
					// included; No goes to the Fatal scene.
					StartCoroutine(RequestDailyBonus(onComplete));
				}
				else
				{
					SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
				}
			});
			yield break;
		}

		Singleton<GlobalDataManager>.I.SetEventLevelUpBonusInfo(ret.result.eventLevelUpBonusInfo);
		isOpenComicGuidanceDialog = ret.result.comicFlag;

		// コイン報酬表示内容変更
		if (ret.result.footerData != null)
		{
			// The footer is replaced and the bottom menu reopened only when the response has
			// footer data.
			Singleton<GlobalDataManager>.I.m_FooterData = ret.result.footerData;
			Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
		}
		
		if (onComplete != null)
		{
			onComplete(ret.result);
		}
	}

	private void StartDailyBonus(Action onComplete)
	{
		// Any countdown and login event UI left from an earlier run is destroyed first, so each
		// run starts fresh.
		if (null != m_CountdownController)
		{
			Destroy(m_CountdownController.gameObject);
			m_CountdownController = null;
		}

		DestroyLoginEventUI();
		IsRouletteReserve = false;
		if (null != m_DailyBonus)
		{
			// True exactly when rouletteReward is set; it is written before onComplete so the
			// callback can read it.
			IsRouletteReserve = (null == m_DailyBonus.rouletteReward) ? false : true;
			// onComplete runs before the countdown and login event objects below are created.
			Util.SafeInvoke(onComplete);
			// ログインボーナス抽選演出がNULLなものについて演出を生成しない
			if (m_DailyBonus.rouletteReward != null && m_DailyBonus.countdownBonus != null)
			{
				GameObject countdownObj = Instantiate(Resources.Load("UI/Prefabs/UI_Countdown")) as GameObject;
				countdownObj.transform.parent = Singleton<OutGameManager>.I.transform;
				countdownObj.transform.localPosition = Vector3.zero;
				countdownObj.transform.localScale = Vector3.one;
				countdownObj.transform.localRotation = Quaternion.identity;
				m_CountdownController = countdownObj.GetComponent<UI_CountdownController>();
			}
            if (m_DailyBonus.HasLoginEventData)
			{
				GameObject loginEventUIObj = Instantiate(Resources.Load("UI/Prefabs/UI_LoginEvent")) as GameObject;
				loginEventUIObj.transform.SetParent(Singleton<UIManager>.I.transform);

				loginEventUIObj.transform.localPosition = Vector3.zero;
				loginEventUIObj.transform.localScale = Vector3.one;
				loginEventUIObj.transform.localRotation = Quaternion.identity;
				m_LoginEventUI = loginEventUIObj.GetComponent<UI_LoginEvent>();
				// Created hidden; ShowLoginEventImpl activates it when it is needed.
				m_LoginEventUI.gameObject.SetActive(false);
			}
		}
		else if (onComplete != null)
		{
			onComplete();
		}
	}

	private void ShowLoginEvent(bool isDuringDailyBonusSequence, Action onCompleteLoginEvent)
	{
		if (m_LoginEventUI == null)
		{
			Util.SafeInvoke(onCompleteLoginEvent);
			return;
		}

		if (isDuringDailyBonusSequence)
		{
			// Inside the bonus sequence the regular loginEvents list is shown.
			ShowLoginEventImpl(m_DailyBonus.loginEvents, onCompleteLoginEvent);
		}
		else
		{
            if (m_DailyBonus.loginEventsNoRoulette == null)
            {
                Util.SafeInvoke(onCompleteLoginEvent);
				return;
            }

			// Outside the sequence the menus are hidden around the no-roulette events, and the
			// list is cleared afterwards, so a second call completes at once.
			CloseDailyBonusObstacle();
			ShowLoginEventImpl(m_DailyBonus.loginEventsNoRoulette, delegate()
			{
				Util.SafeInvoke(onCompleteLoginEvent);
				OpenDailyBonusObstacle();
				m_DailyBonus.loginEventsNoRoulette = null;
			});
		}
	}

	private void ShowLoginEventImpl(List<DailyBonusModel.LoginEvent> eventDataList, Action onCompleteLoginEvent)
	{
		// The object is reactivated for each showing and hidden again on close, and it is kept
		// until DestroyLoginEventUI.
		m_LoginEventUI.gameObject.SetActive(true);
		m_LoginEventUI.Open(eventDataList, delegate
		{
			m_LoginEventUI.gameObject.SetActive(false);
			Util.SafeInvoke(onCompleteLoginEvent);
		});
	}

	private void DestroyLoginEventUI()
	{
		if (m_LoginEventUI != null)
		{
			Destroy(m_LoginEventUI.gameObject);
			m_LoginEventUI = null;
		}
	}

	private void ShowCampaignLoginBonus(Action onComplete)
	{
		var bonusList = m_DailyBonus.campaignBonusList;
		// With an empty bonus list the step completes at once and no controller is made.
		if (Util.Empty(bonusList))
		{
			Util.SafeInvoke(onComplete);
			return;
		}

		GameObject controllerObj = Instantiate(Resources.Load("UI/Prefabs/CampaignLoginBonus/UI_CampaignLoginBonusController")) as GameObject;
		// Passing false keeps the prefab's local layout under the UI parent.
		controllerObj.transform.SetParent(Singleton<UIManager>.I.UIParent.transform, false);

		UI_CampaignLoginBonusController controller = controllerObj.GetComponent<UI_CampaignLoginBonusController>();
		controller.Open(bonusList, delegate()
		{
			// The controller is destroyed before onComplete runs.
			Destroy(controller.gameObject);
			Util.SafeInvoke(onComplete);
		});
	}

	private void ShowCountdownBonus(Action onCompleteCountdown)
	{
		if (m_CountdownController != null)
		{
			m_CountdownController.gameObject.SetActive(true);
			m_CountdownController.Open(m_DailyBonus.countdownBonus, delegate ()
			{
				// The controller is destroyed and cleared on close; with no controller the step
				// completes at once.
				Destroy(m_CountdownController.gameObject);
				m_CountdownController = null;
				if (onCompleteCountdown != null)
				{
					onCompleteCountdown();
				}
			});
		}
		else if (onCompleteCountdown != null)
		{
			onCompleteCountdown();
		}
	}

	private void ShowDailyBobus(Action onComplete)
	{
		StartDailyBonus(delegate () {
			// The roulette runs only when bonus data, a reward and the reserve flag are all
			// present; otherwise the flow ends here.
			if (m_DailyBonus == null || m_DailyBonus.rouletteReward == null || IsRouletteReserve == false)
			{
				if (onComplete != null)
				{
					onComplete();
				}
				return;
			}

			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
			Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = false;
			// Fading is used only when map info exists and shows the 2D location view.
			var enableFade = (m_MapInfo != null) && m_MapInfo.IsLocationView2d;

			Singleton<OutGameManager>.I.CreateRoulette(m_DailyBonus, enableFade, delegate (UI_Roulette ret) {
					IsRouletteReserve = false;
					if(ret != null)
					{
						ret.Open(enableFade, delegate ()
						{
							if (m_DailyBonus != null)
							{
								// The reward is cleared before the rest of the sequence, which
								// then calls onComplete when it ends.
								m_DailyBonus.rouletteReward = null;
							}
							ExecDailyBonusSequence(onComplete);
						});
					}});
		});
	}

	private void ShowLimitItemList(Action onComplete)
	{
		// The alert is shown only when there is at least one group; it is not given a parent.
		if (m_DailyBonus.limitItemGroups.Count > 0)
		{
			GameObject limitItemListDialog = Instantiate(Resources.Load("UI/Prefabs/UI_LimitItemAlert")) as GameObject;
			limitItemListDialog.GetComponent<UI_LimitItemAlert>().Open(m_DailyBonus.limitItemGroups, delegate ()
			{
				if (limitItemListDialog != null)
				{
					// onComplete runs before the dialog is destroyed, and the null check makes the
					// close handler act once.
					onComplete();
					Destroy(limitItemListDialog.gameObject);
					limitItemListDialog = null;
				}
			});
		}
		else if (onComplete != null)
		{
			onComplete();
		}
		return;
	}

	private void ShowCompensationInfo(Action onComplete)
	{
		StartCoroutine(ShowCompensationInfoCoroutine(onComplete));
	}

	private IEnumerator ShowCompensationInfoCoroutine(Action onComplete)
	{
		// Shown at most once per instance, and only when there is compensation text.
		if (m_IsShowedCompensationInfo == false && !string.IsNullOrEmpty(Singleton<GlobalDataManager>.I.m_CurrentArea.questList.compensationInfo))
		{
			// The present count is copied from the quest list and the top menu refreshed before
			// the dialog opens.
			Singleton<GlobalDataManager>.I.m_Player.status.presentNum = Singleton<GlobalDataManager>.I.m_CurrentArea.questList.presentNum;
			Singleton<OutGameManager>.I.Menu.RefreshTopMenu();

			bool isEnd = false;
			Action<Dialog.Result> onEnd =
				delegate (Dialog.Result result)
				{
					isEnd = true;
				};

			// Literal backslash-n sequences in the server text become real line breaks.
			string message = Singleton<GlobalDataManager>.I.m_CurrentArea.questList.compensationInfo.Replace(@"\n", Environment.NewLine);
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, onEnd, false);

			// Polls once per frame until the OK dialog's callback sets isEnd.
			while (false == isEnd)
			{
				yield return null;
			}

			m_IsShowedCompensationInfo = true;
		}

		Util.SafeInvoke(onComplete);
	}

	private void ExecDailyBonusSequence(Action onComplete)
	{
		// The advanced job item is applied before any overlay is shown.
		Singleton<GlobalDataManager>.I.m_Player.SetAdvancedJobItem(m_DailyBonus.advancedJobItemInfo);

		StartCoroutine(ExecDailyBonusSequenceImpl(onComplete));
	}

	private IEnumerator ExecDailyBonusSequenceImpl(Action onComplete)
	{
		bool isEnd = false;
		Action waitForEnd = delegate ()
		{
			 isEnd = true;
		};


		// Every step gets the same callback; isEnd is reset after each wait so the next WaitUntil
		// blocks until that step calls back. A step that never calls back halts the steps after
		// it.
		ShowCountdownBonus(waitForEnd);
		yield return new WaitUntil(() => isEnd == true);
		isEnd = false;

		ShowCampaignLoginBonus(waitForEnd);
		yield return new WaitUntil(() => isEnd == true);
		isEnd = false;

		ShowLoginEvent(true, waitForEnd);
		yield return new WaitUntil(() => isEnd == true);
		isEnd = false;

		ShowNotificationAfterDailyBonus(waitForEnd);
		yield return new WaitUntil(() => isEnd == true);
		isEnd = false;

		ShowLimitItemList(waitForEnd);
		yield return new WaitUntil(() => isEnd == true);
		isEnd = false;

		Util.SafeInvoke(onComplete);
	}


	public void CloseDailyBonusObstacle()
	{
		if (Singleton<OutGameManager>.IsValid())
		{
			// A duration of 0 moves the menus out at once.
			Singleton<OutGameManager>.I.Menu.ScreenOutTopMenu(0f);
			Singleton<OutGameManager>.I.Menu.ScreenOutBottomMenu(0f);
		}

		// The map widgets are hidden only while the Location place is shown.
		if (CurrentPlace == UI_Area.Place.Location)
		{
			if( null != m_MapInfo.m_EventBanner )
			{
				m_MapInfo.m_EventBanner.SetEnable( false );
			}

			if( null != m_MapInfo.m_AreaMenu )
			{
				m_MapInfo.m_AreaMenu.Hide( 0f );
			}

			if (difficultButton != null)
			{
				difficultButton.gameObject.SetActive(false);
			}
			if (difficultBundleButton != null)
			{

				difficultBundleButton.gameObject.SetActive(false);
			}
			if (areaChangeButton != null)
			{

				areaChangeButton.gameObject.SetActive(false);
			}
			if (warpChangeButton != null)
			{

				warpChangeButton.gameObject.SetActive(false);
			}
			if (handicapMapButtonUIInst != null)
			{
				handicapMapButtonUIInst.SetActive(false);
			}
		}
		
	}

	public void OpenDailyBonusObstacle()
	{
		// The menus slide in over 1 second, and only when the top menu is not already in.
		if (Singleton<OutGameManager>.I.Menu.isInScreenTopMenu == false)
		{
			Singleton<OutGameManager>.I.Menu.ScreenInTopMenu(1f);
			Singleton<OutGameManager>.I.Menu.ScreenInBottomMenu(1f);
		}

		if (CurrentPlace == UI_Area.Place.Location)
		{
			if( null != m_MapInfo.m_EventBanner )
			{
				m_MapInfo.m_EventBanner.SetEnable( true );
			}

			if( null != m_MapInfo.m_AreaMenu )
			{
				m_MapInfo.m_AreaMenu.Show( 1f, 0f );
			}

			// Only one kind of switch button is shown, chosen in order: multi-area after the first
			// area is cleared, the bundle when the flag is set and the area cleared, multi-warp,
			// else the difficulty button.
			bool hasSwitchBtn = false;

			// 複数エリア
			if (Singleton<GlobalDataManager>.I.m_CurrentArea.IsMultiAreaEvent && Singleton<GlobalDataManager>.I.m_CurrentArea.GetFirstArea().hasAreaCleard)
			{
				if (areaChangeButton != null)
				{
					areaChangeButton.gameObject.SetActive(true);
					hasSwitchBtn = true;
				}
			}
			// エリア切り替えボタンバンドル
			else if (Singleton<GlobalDataManager>.I.IsSwitchBtnFlag)
			{
				if (difficultBundleButton != null && Singleton<GlobalDataManager>.I.m_CurrentArea.hasAreaCleard)
				{
					difficultBundleButton.gameObject.SetActive(true);
					hasSwitchBtn = difficultBundleButton.IsShowUI();
				}
			}
			// 複数ワープイベント
			else if(Singleton<GlobalDataManager>.I.m_CurrentArea.IsMultiWarpAreaEvent)
			{
				if (warpChangeButton != null)
				{
					warpChangeButton.gameObject.SetActive(true);
					hasSwitchBtn = true;
				}
			}
			else
			{
				if (difficultButton != null)
				{
					// The difficulty button shows only when the area is cleared and has a mode
					// change.
					bool isVisible = (!Singleton<GlobalDataManager>.I.m_CurrentArea.hasAreaCleard) ? false : Singleton<GlobalDataManager>.I.m_CurrentArea.IsHaveModeChange;
					difficultButton.gameObject.SetActive(isVisible);
					hasSwitchBtn = isVisible;
				}
			}

			if (handicapMapButtonUIInst != null)
			{
				if (hasSwitchBtn == false)
				{
					// With no switch button showing, the handicap button is raised from its base
					// position by HandicapMapButtonMoveUpOffset.
					handicapMapButtonUIInst.transform.localPosition = handicapMapButtonUIBasePos + (Vector3.up * HandicapMapButtonMoveUpOffset);
				}
				handicapMapButtonUIInst.SetActive(true);
			}
		}
	}

	private void MutualFollow(Action onComplete)
	{
		// Goes on only when the name was re-entered, the friend link key exists and a follow code
		// is saved; each failed check calls onComplete at once.
		if (!Singleton<GlobalDataManager>.I.m_Player.info.IsModiedName)
		{
			// 名前の再入力をしていない
			if (onComplete != null)
			{
				onComplete();
			}
			return;
		}

		if (!Singleton<GlobalDataManager>.I.m_AppArgKeys.ContainsKey(GlobalDataManager.APPARGKEY_FRIENDLINK))
		{
			// フレンドリンク未配布
			if (onComplete != null)
			{
				onComplete();
			}
			return;
		}

		var key = Singleton<GlobalDataManager>.I.m_AppArgKeys[GlobalDataManager.APPARGKEY_FRIENDLINK];
		var followCode = PlayerPrefs.GetString(key);

		if (string.IsNullOrEmpty(followCode))
		{
			// フォローコードを保存していない
			if (onComplete != null)
			{
				onComplete();
			}
			return;
		}
		// The code is deleted before any request, so it is used at most once.
		PlayerPrefs.DeleteKey(key); // 削除
		if (Singleton<OutGameManager>.IsValid())
		{
			Singleton<OutGameManager>.I.Menu.RefreshBottomMenuNotificationIcons();
		}

		// The info request decides whether the follow request is sent; either way onComplete runs
		// once at the end.
		RequestInfoMutualFollow(followCode, (isRequest) =>
		{
			if (!isRequest)
			{
				// APIリクエストなし
				if (onComplete != null)
				{
					onComplete();
				}
				return;
			}
			RequestMutualFollow(followCode, () =>
			{
				if (onComplete != null)
				{
					onComplete();
				}
			});
		});
	}
}
